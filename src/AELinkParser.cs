/*
 * Reads little-endian integers of 1, 2 or 4 bytes from a received frame. GetValueU zero-extends
 * the narrow sizes and GetValueS sign-extends them. Both methods turn a null buffer, an
 * unsupported size or an offset that runs past the buffer into a plain Exception.
 */
using System;

namespace StepGo
{
    public class AELinkParser
    {
        public static int GetValueU(byte[] cmd, int offset, uint size)
        {
            if (cmd == null) throw new Exception();
            try
            {
                // A size of 2 with bytes 0x34,0x12 gives 0x1234 = 4660. Any other size leaves the
                // switch and reaches the throw below.
                switch (size)
                {
                    case 1:
                        return cmd[offset + 0];
                    case 2:
                        return cmd[offset + 0] + (cmd[offset + 1] << 8);
                    case 4:
                        return cmd[offset + 0] + (cmd[offset + 1] << 8) + (cmd[offset + 2] << 16) + (cmd[offset + 3] << 24);
                }
            }
            catch { }
            throw new Exception();
        }

        public static int GetValueS(byte[] cmd, int offset, uint size)
        {
            if (cmd == null) throw new Exception();
            try
            {
                switch (size)
                {
                    case 1:
                        return (sbyte)cmd[offset + 0];
                    case 2:
                        // The short cast sign-extends, so 0xFF,0xFF gives -1 here, where GetValueU
                        // gives 65535.
                        return (short)(cmd[offset + 0] + (cmd[offset + 1] << 8));
                    case 4:
                        // At size 4 no cast is needed because the shift into bit 31 already sets
                        // the int's sign, so this case matches GetValueU.
                        return cmd[offset + 0] + (cmd[offset + 1] << 8) + (cmd[offset + 2] << 16) + (cmd[offset + 3] << 24);
                }
            }
            catch { }
            throw new Exception();
        }
    }
}
