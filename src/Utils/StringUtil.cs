/*
 * Parses numbers from text, using a prefix to pick the base. It also formats numbers as
 * hexadecimal, binary, octal and grouped decimal text, and counts hexadecimal digits. The integer
 * parsers share GetBase, which maps "0x" to base 16, "o" to 8, "%" to 2 and anything else to 10.
 * ToHexString, ToBitString and ToOctString write those same prefixes. On failure, each parser
 * returns false with a zero result instead of throwing.
 */
namespace Vector.Conversions.Utils
{
    using System;
    using System.Globalization;

    using ByteStreams;

    public static class StringUtil
    {
        #region Conversion String2Num
        /// <summary>
        /// Example: "0x1F" gives 31, "o17" gives 15 and "%101" gives 5. A null string fails in
        /// GetBase. Text that Convert rejects, or that overflows UInt32, raises an exception that
        /// is caught and turned into false.
        /// </summary>
        public static bool Convert(String valueStr, out UInt32 resValue)
        {
            resValue = 0;

            int numberBase;
            if (!GetBase(valueStr, out numberBase, out valueStr))
            {
                return false;
            }

            try
            {
                resValue = System.Convert.ToUInt32(valueStr, numberBase);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// In base 16, 8 or 2, Convert.ToInt32 reads the digits as two's complement, so
        /// "0xFFFFFFFF" gives -1. A minus sign is accepted only in base 10.
        /// </summary>
        public static bool Convert(String valueStr, out Int32 resValue)
        {
            resValue = 0;

            int numberBase;
            if (!GetBase(valueStr, out numberBase, out valueStr))
            {
                return false;
            }

            try
            {
                resValue = System.Convert.ToInt32(valueStr, numberBase);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static bool Convert(String valueStr, out UInt64 resValue)
        {
            resValue = 0;

            int numberBase;
            if (!GetBase(valueStr, out numberBase, out valueStr))
            {
                return false;
            }

            try
            {
                resValue = System.Convert.ToUInt64(valueStr, numberBase);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Follows the same rules as the Int32 overload at 64-bit width; for example,
        /// "0xFFFFFFFFFFFFFFFF" gives -1.
        /// </summary>
        public static bool Convert(String valueStr, out Int64 resValue)
        {
            resValue = 0;

            int numberBase;
            if (!GetBase(valueStr, out numberBase, out valueStr))
            {
                return false;
            }

            try
            {
                resValue = System.Convert.ToInt64(valueStr, numberBase);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Parses with the invariant culture, so '.' is the decimal separator. A null string yields
        /// 0 and true, because Convert.ToSingle returns 0 for null.
        /// </summary>
        public static bool Convert(String valueStr, out float resValue)
        {
            try
            {
                resValue = System.Convert.ToSingle(valueStr, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                resValue = 0;
                return false;
            }
            return true;
        }

        public static bool Convert(String valueStr, out double resValue)
        {
            try
            {
                resValue = System.Convert.ToDouble(valueStr, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                resValue = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the "N" format with the invariant culture, so the output has ',' group separators.
        /// Precision -1 keeps the default of 2 decimals: 1234.56f gives "1,234.56", while precision
        /// 0 gives "1,235".
        /// </summary>
        public static void ToFloatString(float value, out String retString, int precision = -1)
        {
            String format = GetFloatStringFormat(precision);
            retString = value.ToString(format, CultureInfo.InvariantCulture);
        }
        public static void ToDoubleString(double value, out String retString, int precision = -1)
        {
            String format = GetFloatStringFormat(precision);
            retString = value.ToString(format, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Writes uppercase digits, and the even-length padding is applied before the prefix. For
        /// example, 0xABC gives "ABC", then "0ABC", then "0x0ABC".
        /// </summary>
        public static void ToHexString(uint value, out String retString, 
            bool hasPrefix, bool evenNumberOfChars)
        {
            retString = value.ToString("X");
            if (evenNumberOfChars)
            {
                if ((retString.Length % 2) != 0)
                {
                    retString = "0" + retString;
                }
            }
            if (hasPrefix)
            {
                retString = "0x" + retString;
            }
        }
        public static void ToHexString(ulong value, out String retString,
            bool hasPrefix, bool evenNumberOfChars)
        {
            retString = value.ToString("X");
            if (evenNumberOfChars)
            {
                if ((retString.Length % 2) != 0)
                {
                    retString = "0" + retString;
                }
            }
            if (hasPrefix)
            {
                retString = "0x" + retString;
            }
        }

        public static void ToBitString(uint value, out String retString,
            bool hasPrefix)
        {
            retString = System.Convert.ToString((long)value, 2);
            if (hasPrefix)
            {
                retString = "%" + retString;
            }
        }
        /// <summary>
        /// Values above Int64.MaxValue become negative longs. Convert.ToString writes these in base
        /// 2 as their 64-bit two's-complement pattern, which equals the unsigned bits.
        /// </summary>
        public static void ToBitString(ulong value, out String retString,
            bool hasPrefix)
        {
            retString = System.Convert.ToString((long)value, 2);
            if (hasPrefix)
            {
                retString = "%" + retString;
            }
        }

        public static void ToOctString(uint value, out String retString,
            bool hasPrefix)
        {
            retString = System.Convert.ToString((long)value, 8);
            if (hasPrefix)
            {
                retString = "o" + retString;
            }
        }
        /// <summary>
        /// The same holds in base 8: a value with the top bit set comes out as the 22-digit octal
        /// form of its 64-bit pattern.
        /// </summary>
        public static void ToOctString(ulong value, out String retString,
            bool hasPrefix)
        {
            retString = System.Convert.ToString((long)value, 8);
            if (hasPrefix)
            {
                retString = "o" + retString;
            }
        }

        /// <summary>
        /// Counts hex digits by shifting one nibble at a time. The do-while counts at least one
        /// digit, so 0 gives 1 and 0x1FF gives 3.
        /// </summary>
        public static uint GetNumberOfNibbles(ulong value)
        {
            uint numberOfNibbles = 0;
            do
            {
                value = value >> 4;
                numberOfNibbles++;
            }
            while (value > 0);
            return numberOfNibbles;
        }
        #endregion

        #region Member Functions
        /// <summary>
        /// Returns false only for null. The prefix is removed before parsing, and the test is
        /// case-sensitive, so "0X1F" falls through to base 10 and then fails in Convert.
        /// </summary>
        private static bool GetBase(String numberStr, out int numberBase, out string subNumberString)
        {
            if (numberStr == null)
            {
                numberBase = 0;
                subNumberString = null;
                return false;
            }

            if (numberStr.StartsWith("0x"))
            {
                numberBase = 16;
                subNumberString = numberStr.Substring("0x".Length);
                return true;
            }

            if (numberStr.StartsWith("o"))
            {
                numberBase = 8;
                subNumberString = numberStr.Substring("o".Length);
                return true;
            }

            if (numberStr.StartsWith("%"))
            {
                numberBase = 2;
                subNumberString = numberStr.Substring("%".Length);
                return true;
            }

            numberBase = 10;
            subNumberString = numberStr;
            return true;
        }
        /// <summary>
        /// Builds "N" when precision is negative, or "N" followed by the precision when it is 0 or
        /// more.
        /// </summary>
        private static string GetFloatStringFormat(int precision = -1)
        {
            String format = "N";
            if (precision >= 0)
            {
                format = String.Format("N{0}", precision);
            }
            return format;
        }
        #endregion
    }
}
