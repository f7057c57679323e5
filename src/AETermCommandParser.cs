/*
 * Turns a terminal command line into a byte array to send. An optional "send " prefix is removed,
 * and the remaining text is split on commas into blocks. Each block is encoded by its first
 * character: "b" selects a fixed-size decimal, "&" selects a hex run, and anything else is a
 * decimal that picks its own width. The bytes of all blocks are concatenated in order, and
 * multi-byte numbers are written least significant byte first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StepGo
{
    public class AETermCommandParser
    {
        public static bool IsExecCommand(string src)
        {
            // A line counts as executable when its trimmed text begins with one of these words.
            string[] reservedWords = { "time", "send" };
            string cmd = src.Trim();
            foreach (string rw in reservedWords)
            {
                if (cmd.IndexOf(rw) == 0) return true;
            }
            return false;
        }

        public static byte[] Parser(string cmd)
        {
            cmd = cmd.Trim();
            string inCmd;
            if (cmd.IndexOf("send") == 0)
            {
                // "send" must be followed by exactly one space-separated argument, so any space
                // inside the payload is rejected.
                string[] blks = cmd.Split(' ');
                if (blks.Length != 2) throw new Exception();
                inCmd = blks[1];
            }
            else
            {
                inCmd = cmd;
            }
            // Example: "send &h0102,b2(5),300" yields 01 02, then 05 00, then 2C 01.
            string[] repCmd = inCmd.Split(',');
            List<byte> list = new List<byte>();
            foreach (string block in repCmd)
            {
                // Empty blocks, such as the one from a trailing comma, are skipped.
                if (block.Length == 0) continue;
                // A single character is treated as a decimal here, because the prefixed forms need
                // at least two characters.
                if (block.Length <= 1) { ChgDec(block, list, int.MaxValue); continue; }
                switch (block.Substring(0, 1))
                {
                    case "b":
                        ChgDec(block, list);
                        break;
                    case "&":
                        ChgHex(block, list);
                        break;
                    default:
                        ChgDec(block, list, int.MaxValue);
                        break;
                }
            }
            return list.ToArray();
        }

	/// <summary>
	/// b$$(@@)
	/// $$ = 1-8(size)
	/// @@ = 64bit value
	/// </summary>
	private static void ChgDec(string blk, List<byte> list)
        {
            // The number is taken between the first '(' and the last character, which is dropped
            // as the closing bracket.
            blk = blk.Trim();
            UInt32 size;
            Int64 num;
            string val = blk.Substring(blk.IndexOf('(') + 1);
            val = val.Substring(0, val.Length - 1);
            val = val.Trim();

            /* $$ */
            try
            {
                // Only the one character after 'b' is read as the size, so "b12(...)" reads size
                // 1.
                size = Convert.ToUInt32(blk.Substring(1, 1));
            }
            catch
            {
                throw new Exception("Syntax error b$$(@@) $$ =1-8 @@ =64bit value size");
            }

            /* @@ */
            try
            {
                num = Convert.ToInt64(val);
            }
            catch
            {
                throw new Exception("Syntax error b$$(@@) $$ =1-8 @@ =64bit value size");
            }

            // The value is emitted low byte first for the chosen size. b2(-2) gives FE FF.
            for (int i = 0; i < size; i++)
            {
                list.Add((byte)(num & 0xff));
                num >>= 8;
            }
        }

        private static void ChgHex(string blk, List<byte> list)
        {
            // Hex blocks must begin with "&h" or "&H"; the rest is passed to StringToHex.
            if (blk[0] != '&') throw new Exception(string.Format("Syntax error invalid character detect [{0}]", blk[0]));
            if (blk[1] != 'h' && blk[1] != 'H') throw new Exception(string.Format("Syntax error invalid character detect [{0}]", blk[1]));
            list.AddRange(AETermCommandParser.StringToHex(blk.Substring(2)));
        }

        public static byte[] StringToHex(string src)
        {
            // An odd length gets a leading zero, so "abc" becomes "0abc" and decodes to 0A BC.
            if ((src.Length % 2) == 1) src = "0" + src;
            int i, dByteLen = src.Length / 2;
            // An empty string gives zero bytes and is rejected. Anything over 255 bytes (510 hex
            // digits) is rejected too.
            if (dByteLen == 0) throw new Exception("[ &h" + src + " ] This is no data");
            byte[] hexLine = new byte[dByteLen];
            if (dByteLen > 255) throw new Exception("[ &h" + src + " ] This is big data");
            try
            {
                for (i = 0; i < dByteLen; i++)
                {
                    // Each pair of characters is parsed as base 16, and any non-hex pair fails
                    // into the catch below.
                    hexLine[i] = Convert.ToByte(src.Substring(i * 2, 2), 16);
                }
            }
            catch
            {
                throw new Exception("[ &h" + src + " ] Illegal character encountered");
            }
            return hexLine;
        }

        private static void ChgDec(string blk, List<byte> list, int size)
        {
            // A non-numeric block throws from Convert here with its own message.
            Int32 val = Convert.ToInt32(blk);
            if (size == int.MaxValue)
            {
                /*
                 int32.Max                       too big
                 int24.Max = (2^23)-1=8388607  size 4 bytes
                 int16.Max = 32767             size 3 bytes
                 int8.Max  = 127/int 16.Max    size 2 bytes
                 上記以下                       size 1 byte                              
                 */
                Int32 aval = Math.Abs(val);

                int cal_size = 0;
                // The comparisons are strict, so 126 takes 1 byte, 127 takes 2, and 300 takes 2.
                // int.MaxValue itself leaves cal_size at 0, which the zero check below rejects.
                if (aval < int.MaxValue) cal_size = 4;
                if (aval < 8388607) cal_size = 3;
                if (aval < 32767) cal_size = 2;
                if (aval < 127) cal_size = 1;
                size = cal_size;
            }
            // An explicit size above 4 is refused because an Int32 holds only four bytes.
            if (size > 4) throw new Exception("Size error The block should not exceed 4 bytes");
            if (size == 0) throw new Exception("Size error The block can not be 0 bytes");
            for (int i = 0; i < size; i++)
            {
                list.Add((byte)(val & 0xff));
                val >>= 8;
            }
        }
    }


}
