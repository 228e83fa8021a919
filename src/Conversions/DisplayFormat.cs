using System;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// How a value is shown as text; the single letters follow the usual printf-style format
    /// letters.
    /// </summary>
    public enum DisplayFormat
    {
        /// <summary>
        /// No format
        /// </summary>
        n = 0,

        /// <summary>
        /// Hexadecimal
        /// </summary>
        x = 1,

        /// <summary>
        /// Decimal
        /// </summary>
        d = 2,

        /// <summary>
        /// Octal
        /// </summary>
        o = 3,

        /// <summary>
        /// Binary
        /// </summary>
        b = 4,

        /// <summary>
        /// Formatted point float
        /// </summary>
        f = 5,

        /// <summary>
        /// string
        /// </summary>
        s = 6,

        /// <summary>
        /// Hexadecimal without prefix
        /// </summary>
        HexNoPrefix = 7,
    }
}
