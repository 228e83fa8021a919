/*
 * Converts packed diagnostic trouble code numbers. DTC2SPN regroups the bit fields of a 32-bit
 * code into a 19-bit number. DTC2SAEString turns a code of a given bit width into a group letter
 * followed by a fixed-width hex number. Both are static functions with no shared state.
 */
using System;

namespace Vector.Conversions.Utils
{
    internal static class DTCAndSPNConversionHelper
    {
        // convert internal DTC representation to SAE SPN
        internal static UInt32 DTC2SPN(UInt32 dtcCode)
        {
            // Bits 5 to 7 of the code move up to bits 16 to 18, while bits 0 to 4 and bits 24 to
            // 31 are dropped.
            UInt32 r1 = (dtcCode & 0xE0) << (19 - 8);
            UInt32 r2 = (dtcCode & 0xFF00);
            // Byte 2 moves down to byte 0 and byte 1 stays in place. Example: 0x00ABCDE0 gives
            // 0x70000 | 0xCD00 | 0xAB = 0x7CDAB.
            UInt32 r3 = (dtcCode & 0xFF0000) >> 16;

            UInt32 r = r1 | r2 | r3;
            return r;
        }

        // convert DTC internal code into specific SAE code
        internal static String DTC2SAEString(uint dtcCode, int bitLen)
        {
            // Only widths 16, 19, 24, 27 and 32 are accepted. Any other width returns an empty
            // string, and so does a code above the width's maximum.
            switch (bitLen)
            {
                case 16:
                case 24:
                case 32:
                case 19:
                case 27:
                    break;

                default:
                    {
                        return String.Empty;
                    }
            }

            // Default: 16-bit
            uint maxRange= 0xFFFF;
            uint rngU = 0xC000;
            uint rngB = 0x8000;
            uint rngC = 0x4000;
            string idString = "X4";
            uint mask = 0x3FFF;

            // adjust if desired
            switch (bitLen)
            {
                case 24:
                    {
                        maxRange = 0xFFFFFF;
                        rngU = 0xC00000;
                        rngB = 0x800000;
                        rngC = 0x400000;
                        idString = "X6";
                        mask = 0x3FFFFF;
                        break;
                    }

                // For the odd widths 19 and 27, the group sits in the two bits just below the
                // width. The thresholds and the id mask are therefore scaled to that width rather
                // than to a byte boundary.
                case 27:
                    {
                        maxRange = 0x7FFFFFF;
                        rngU = 0x6000000;
                        rngB = 0x4000000;
                        rngC = 0x2000000;
                        idString = "X7";
                        mask = 0x1FFFFFF;
                        break;
                    }

                case 32:
                    {
                        maxRange = 0xFFFFFFFF;
                        rngU = 0xC0000000;
                        rngB = 0x80000000;
                        rngC = 0x40000000;
                        idString = "X8";
                        mask = 0x3FFFFFFF;
                        break;
                    }

                case 19:
                    {
                        maxRange = 0x7FFFF;
                        rngU = 0x60000;
                        rngB = 0x40000;
                        rngC = 0x20000;
                        idString = "X5";
                        mask = 0x1FFFF;
                        break;
                    }
            }


            string group;
            // The letter comes from the top two bits of the width: 11 gives U, 10 gives B, 01
            // gives C and 00 gives P. With 16 bits, 0xC123 gives "U0123" and 0x4ABC gives "C0ABC",
            // with the id zero-padded to the digit count of the format.
            if (dtcCode <= maxRange)
            {
                if (dtcCode >= rngU)
                {
                    group = "U";
                }
                else
                {
                    if (dtcCode >= rngB)
                    {
                        group = "B";
                    }
                    else
                    {
                        if (dtcCode >= rngC)
                        {
                            group = "C";
                        }
                        else
                        {
                            group = "P";
                        }
                    }
                }

                uint id = dtcCode & mask;
                string idStr = id.ToString(idString);
                return group + idStr;
            }

            return string.Empty;
        }
    }
}
