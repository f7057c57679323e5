/*
 * Checks two steps of turning a command script into frame bytes: Parser reads one comma-separated
 * line of sized blocks, &h hex blocks and bare decimals, and Pretreatment puts the address before
 * plain lines of a multi-line script. Bad input must throw exactly Exception, since xUnit's
 * Assert.Throws fails on a derived type.
 */
using System;
using Xunit;

namespace StepGo.Tests
{
    // Command scripts of the profile (WriteCommand, InitCommand, ReadCommand) turned into frames.
    public class CommandScriptTests
    {
        [Fact]
        public void SizedBlockIsLittleEndian()
        {
            // 300 is 0x012C, so b3 gives three bytes, lowest first.
            Assert.Equal(new byte[] { 0x2c, 0x01, 0x00 }, AETermCommandParser.Parser("b3(300)"));
        }

        [Fact]
        public void HexBlockTakesPairsAndPadsAnOddLength()
        {
            Assert.Equal(new byte[] { 0x0a, 0x1b }, AETermCommandParser.Parser("&h0A1b"));
            // An odd digit count reads as if led by a zero, so ABC gives 0a bc; the prefix and the
            // digits ignore case.
            Assert.Equal(new byte[] { 0x0a, 0xbc }, AETermCommandParser.Parser("&HABC"));
        }

        [Fact]
        public void BareDecimalsAreSizedByMagnitude()
        {
            // The empty field adds nothing; 200 takes two bytes, 40000 (0x9C40) three and 9000000
            // (0x895440) four, all lowest first.
            Assert.Equal(new byte[] { 7, 100, 0xc8, 0x00, 0x40, 0x9c, 0x00, 0x40, 0x54, 0x89, 0x00 },
                AETermCommandParser.Parser("7,100,,200,40000,9000000"));
        }

        [Fact]
        public void SendPrefixIsDroppedAndMustHoldOneBody()
        {
            Assert.Equal(new byte[] { 1, 4 }, AETermCommandParser.Parser("send b1(1),&h04"));
            // A space in place of the comma leaves two bodies after send.
            Assert.Throws<Exception>(() => AETermCommandParser.Parser("send b1(1) &h04"));
        }

        [Theory]
        [InlineData("bx(1)")]
        [InlineData("b1(zz)")]
        [InlineData("&x12")]
        [InlineData("&hZZ")]
        [InlineData("&h")]
        [InlineData("2147483647")]
        public void MalformedBlocksThrow(string cmd)
        {
            Assert.Throws<Exception>(() => AETermCommandParser.Parser(cmd));
        }

        [Fact]
        public void HexBlockOver255BytesThrows()
        {
            // 512 digits make 256 bytes, one past the 255 limit.
            Assert.Throws<Exception>(() => AETermCommandParser.Parser("&h" + new string('1', 512)));
        }

        [Fact]
        public void PretreatmentPutsTheAddressBeforeEachPlainLine()
        {
            string nl = Environment.NewLine;
            // Lines split on both \n and \r; only the bare &h04 line gets send b1(3), in front,
            // the time and send lines stay as written, and every line ends in Environment.NewLine.
            Assert.Equal(
                "send b1(3),&h04" + nl + "time 10" + nl + "send b1(9),&h05" + nl,
                CommandProcedure.Pretreatment(3, "&h04\ntime 10\rsend b1(9),&h05"));
        }

        [Fact]
        public void PretreatmentOfAnEmptyScriptThrows()
        {
            Assert.Throws<Exception>(() => CommandProcedure.Pretreatment(0, " "));
        }
    }
}
