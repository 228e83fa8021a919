using System;
using System.Text;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// The raw coded representation of a value. ValidValueFinder handles ucs2 and utf8 only for
    /// field conversions.
    /// </summary>
    public enum Encoding
    {
        /// <summary>
        /// Not defined
        /// </summary>
        none = 0,

        /// <summary>
        /// Unsigned integer
        /// </summary>
        uns,

        /// <summary>
        /// Signed integer
        /// </summary>
        sgn,

        /// <summary>
        /// Signed integer: One's complement
        /// </summary>
        sgn1c,

        /// <summary>
        /// Signed integer: Sign and magnitude
        /// </summary>
        sgnSm,

        /// <summary>
        /// Binary coded decimal (0-9)
        /// </summary>
        bcd,

        /// <summary>
        /// Binary coded decimal (0-15)
        /// </summary>
        bcdu,

        /// <summary>
        /// Floating point number
        /// </summary>
        fp,

        /// <summary>
        /// Double precision floating point number
        /// </summary>
        dbl,

        /// <summary>
        /// Ascii
        /// </summary>
        asc,

        /// <summary>
        /// Unicode
        /// </summary>
        ucs2,

        /// <summary>
        /// Utf8
        /// </summary>
        utf8,

        /// <summary>
        /// Unsigned integer of 64 bits.
        /// </summary>
        uns64,

        /// <summary>
        /// Signed integer of 64 bits.
        /// </summary>
        sgn64,

        /// <summary>
        /// Binary coded decimal, converted through 64-bit integers.
        /// </summary>
        bcd64,
    }
}
