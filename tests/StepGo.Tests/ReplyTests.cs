/*
 * Checks GetValueU and GetValueS, which read a little-endian value of a given byte size at an
 * offset of a reply.
 */
using System;
using Xunit;

namespace StepGo.Tests
{
    // Values read out of a driver's reply frame.
    public class ReplyTests
    {
        private static readonly byte[] Reply = { 0x09, 0x00, 0x00, 0xfe, 0xff, 0x34, 0x12, 0x80, 0x00 };

        [Fact]
        public void UnsignedValuesByOffsetAndSize()
        {
            Assert.Equal(0xfe, AELinkParser.GetValueU(Reply, 3, 1));
            Assert.Equal(0xfffe, AELinkParser.GetValueU(Reply, 3, 2));
            // From offset 3 the bytes are fe ff 34 12, read lowest first.
            Assert.Equal(0x1234fffe, AELinkParser.GetValueU(Reply, 3, 4));
        }

        [Fact]
        public void SignedValuesKeepTheSignOfTheirSize()
        {
            Assert.Equal(-2, AELinkParser.GetValueS(Reply, 3, 1));
            Assert.Equal(-2, AELinkParser.GetValueS(Reply, 3, 2));
            Assert.Equal(0x1234, AELinkParser.GetValueS(Reply, 5, 2));
        }

        [Fact]
        public void BadSizeShortReplyOrNoReplyThrows()
        {
            Assert.Throws<Exception>(() => AELinkParser.GetValueU(Reply, 3, 3));
            // Size 3 is refused, offset 7 plus 4 bytes runs past the 9-byte reply, and a null
            // reply throws too.
            Assert.Throws<Exception>(() => AELinkParser.GetValueS(Reply, 7, 4));
            Assert.Throws<Exception>(() => AELinkParser.GetValueU(null, 0, 1));
        }
    }
}
