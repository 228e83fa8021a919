/*
 * Holds one converted result, either an atom or a field, and converts it between C# number types,
 * strings and byte streams according to the Encoding fixed at construction. Numbers live in the
 * overlapping Values union. Text encodings keep their text in mString, and byte-backed fields keep
 * their bytes in mUints. Each typed Set writes one of these stores and the matching Get reads it
 * back, with range checks that report failure through a ConvResult. The string entry points branch
 * on IsField to the atom or field handlers, and those branch again on Encoding and DisplayFormat.
 * Which store is meaningful depends entirely on Encoding, so values must be read back under the
 * same Encoding they were written with.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Vector.Conversions.Utils;
using Vector.Conversions.ByteStreams;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// Carries no numeric type of its own: Encoding decides which union member, mString or mUints
    /// each Get and Set uses, and encodings outside a method's switch fall through to an error
    /// result.
    /// </summary>
    public class Value : IValue
    {
        /// <summary>
        /// The base struct to store the computation result.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct Values
        {
            /// <summary>
            /// All six members share offset 0, so a write to one overwrites the leading bytes of
            /// the others and a read of a different member reinterprets those bits. For example,
            /// storing mInt = -1 and then reading mUnsignedInt gives 4294967295. The Get and Set
            /// switches keep each encoding tied to one member so this reinterpretation does not
            /// happen across them.
            /// </summary>
            [FieldOffset(0)] internal UInt64 mUint64;
            [FieldOffset(0)] internal Int64 mInt64;
            [FieldOffset(0)] internal UInt32 mUnsignedInt;
            [FieldOffset(0)] internal Int32 mInt;
            [FieldOffset(0)] internal float mFloat;
            [FieldOffset(0)] internal double mDouble;
        }

        // Tolerance value for double to zero-comparison only.
        private const double DOUBLE_NEAR_NULL = -1.0e-10;
        private const string FMT_FLT = "R";

        /// <summary>
        /// Direct string computation is performed only in case of ASCII, UTF-8 or UCS2 encoding.
        /// </summary>
        protected string mString = null;
        /// <summary>
        /// A struct, so it starts zeroed and is copied by value. Until some Set runs, the numeric
        /// Gets return 0 for every numeric encoding.
        /// </summary>
        protected Values mValues;
        /// <summary>
        /// Read only by Set(float) and Set(double), and only in the uns, uns64 and float bcd64
        /// branches, to choose between Math.Round and a truncating cast.
        /// </summary>
        protected RoundBehavior RoundBehavior { get; private set; }
        /// <summary>
        /// Chooses the text layout in GetAtomSigned, GetAtomUnsigned and their 64-bit forms, and in
        /// GetField for uns. It also chooses how SetUintsFromValue parses its input; the numeric
        /// Get and Set overloads ignore it.
        /// </summary>
        protected DisplayFormat DisplayFormat { get; private set; }

        /// <summary>
        /// Each object of this class needs a encoding information, isField and roundBehavior
        /// The display format is optional, since it's only needed for atoms
        /// precision is set initially to -1, which enables Get*(out string) to use the default value 6
        /// </summary>
        /// <param name="encoding"></param>
        /// <param name="isField"></param>
        /// <param name="roundBehavior"></param>
        /// <param name="displayFormat"></param>
        internal Value(Encoding encoding, bool isField, RoundBehavior roundBehavior, DisplayFormat displayFormat = DisplayFormat.n)
        {
            // Only the descriptive properties are set here; mValues stays zeroed and mString and
            // mUints stay null until a Set call fills the store that belongs to the encoding.
            this.Encoding = encoding;
            this.IsField = isField;
            this.Precision = -1;
            this.RoundBehavior = roundBehavior;
            this.DisplayFormat = displayFormat;
        }

        /// <summary>
        /// Copies every piece of state. mValues is a struct and is duplicated, and strings are
        /// immutable. mUints is a reference, so both Values share the same ByteStream object until
        /// one of them assigns a new one, for example through SetField.
        /// </summary>
        internal Value(Value value)
        {
            this.Encoding = value.Encoding;
            this.IsField = value.IsField;
            this.Precision = value.Precision;
            this.RoundBehavior = value.RoundBehavior;
            this.DisplayFormat = value.DisplayFormat;

            this.mValues = value.mValues;
            this.mString = value.mString;
            this.mUints = value.mUints;
        }


        /// <summary>
        /// The Encoding of the current atom/field
        /// </summary>
        public Encoding Encoding { get; private set; }
        /// <summary>
        /// Atom / field?
        /// </summary>
        public bool IsField { get; private set; }
        /// <summary>
        /// Precision only has an impact on Get(out string)
        /// </summary>
        public int Precision { get; set; }


        #region ulong Get and Set
        /// <summary>
        /// This Get Method returns an ulong value,
        /// Encoding dependent conversion is also performed and checked for overflow errors
        /// (or "encoding type conversion errors" ;-)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="convResult"></param>
        /// <returns></returns>
        public bool Get(out ulong value, out ConvResult convResult)
        {
            // The out values are cleared first so every failing path hands back 0 and a
            // ConvResult. Success paths leave convResult null.
            value = 0;
            convResult = null;
            // Stays IncorrectOutputFormat for encodings with no case here, such as asc, utf8 and
            // ucs2, whose content is in mString rather than the union. The numeric branches switch
            // it to OverFlow when their range check fails.
            Validity validity = Validity.IncorrectOutputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // A 32-bit unsigned value always widens into ulong without loss, so no check
                    // is needed.
                    value = mValues.mUnsignedInt;
                    return true;
                case Encoding.uns64:
                case Encoding.bcd64:
                    value = mValues.mUint64;
                    return true;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // Negative values have no ulong form; for example mInt = -5 skips this branch
                    // and reports OverFlow.
                    if (mValues.mInt >= 0)
                    {
                        value = (ulong)mValues.mInt;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    if (mValues.mInt64 >= 0)
                    {
                        value = (ulong)mValues.mInt64;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    // Both comparisons are false for NaN, so a NaN float also ends in the OverFlow
                    // error. The cast truncates the fraction, so 3.9f yields 3.
                    if (mValues.mFloat >= 0 && mValues.mFloat <= UInt64.MaxValue)
                    {
                        value = (ulong)mValues.mFloat;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    // Same rule as the float case: NaN and negative doubles fail, and the cast
                    // drops any fraction.
                    if (mValues.mDouble >= 0 && mValues.mDouble <= UInt64.MaxValue)
                    {
                        value = (ulong)mValues.mDouble;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.ComputationFailed);
        }
        /// <summary>
        /// Shorter version of the above method without returning the ConvResult
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Get(out ulong value)
        {
            // Convenience form for callers that only need the success flag; the detailed
            // ConvResult is discarded.
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        /// <summary>
        /// convResult is written only on the error exit. A successful store returns true and leaves
        /// the caller's ConvResult as it was.
        /// </summary>
        public bool Set(ulong value, ref ConvResult convResult)
        {
            // Kept as IncorrectInputFormat for the text encodings when the byte-stream conversion
            // fails, and for encodings not handled at all; numeric branches replace it with
            // OverFlow.
            Validity validity = Validity.IncorrectInputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Example: 5000000000 exceeds 4294967295 and is refused with OverFlow instead
                    // of being truncated to 32 bits.
                    if (value <= UInt32.MaxValue)  // 0 <= ulong <= max(unit32)
                    {
                        mValues.mUnsignedInt = (UInt32)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    if (value <= Int32.MaxValue)  // 0 <= ulong <=  max(int32)
                    {
                        mValues.mInt = (Int32)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    // Every ulong converts to a finite float, so this branch is taken for any
                    // input. Values above 2^24 can lose low digits; for example 16777217 is stored
                    // as 16777216.
                    if ((float)value <= float.MaxValue)  
                    {
                        mValues.mFloat = (float)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    // As with float, every ulong fits in the double range; above 2^53 the stored
                    // value is the nearest representable double.
                    if (value <= double.MaxValue)
                    {
                        mValues.mDouble = (double)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                // The number is first turned into a CodedByteStream and then into mString by
                // ConvertW. The && short-circuits, so ConvertW runs only if the first step
                // succeeded. Either failure breaks out with IncorrectInputFormat.
                case Encoding.ucs2:
                    CodedByteStream cbs;
                    ConvDetail detail;
                    if (ByteStreamUtil.Convert(value, out cbs) && ByteStreamUtil.ConvertW(cbs, out mString, out detail))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                // Same two-step path as ucs2, but the second step is Convert rather than ConvertW,
                // so mString receives the form used for asc and utf8.
                case Encoding.asc:
                case Encoding.utf8:
                    CodedByteStream cbs2;
                    ConvDetail detail2;
                    if (ByteStreamUtil.Convert(value, out cbs2) && ByteStreamUtil.Convert(cbs2, out mString, out detail2))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    // ulong is the native type of this member, so any value is stored unchanged.
                    mValues.mUint64 = value;
                    return true;
                case Encoding.sgn64:
                    // Values above 9223372036854775807 would turn negative in a cast to long, so
                    // they are refused with OverFlow.
                    if (value <= Int64.MaxValue)  // 0 <= ulong <=  max(int64)
                    {
                        mValues.mInt64 = (Int64)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;


            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.NoDetail);
        }

        /// <summary>
        /// ResultValid gives convResult a definite value before it is passed by ref. The resulting
        /// ConvResult is dropped and only the flag reaches the caller.
        /// </summary>
        public bool Set(ulong value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion
        #region long Get and Set

        /// <summary>
        /// This Get Method returns an long value,
        /// Encoding dependent conversion is also performed and checked for overflow errors
        /// (or "encoding type conversion errors" ;-)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="convResult"></param>
        /// <returns></returns>
        public bool Get(out long value, out ConvResult convResult)
        {
            // Mirrors the ulong getter: the outputs are cleared, text encodings fall to the
            // IncorrectOutputFormat error, and range failures report OverFlow.
            value = 0;
            convResult = null;
            Validity validity = Validity.IncorrectOutputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Every uint and every int lies inside the long range, so these two groups are
                    // returned without checks.
                    value = mValues.mUnsignedInt; // 0 <= uint32.value <= max(int64)
                    return true;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    value = mValues.mInt; // min(int32) <= int32.value <= max(int32) 
                    return true;
                case Encoding.uns64:
                case Encoding.bcd64:
                    // max of int64 is smaller than max of uint64, so nedd to check for overflow
                    if (mValues.mUint64 <= long.MaxValue)  // 0 <= uint64 <= max(int64)
                    {
                        // The check has just proven the value is at most long.MaxValue, so this
                        // cast keeps the sign. 9223372036854775808 or more is refused.
                        value = (long)(mValues.mUint64);
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64: // min(int64) <= int64.value <= max(int64) 
                    value = mValues.mInt64;
                    return true;
                case Encoding.fp:
                    // long.MinValue and long.MaxValue are compared as floats, and NaN fails both
                    // tests. A passing value is truncated toward zero, so -2.7f gives -2.
                    if (mValues.mFloat >= long.MinValue && mValues.mFloat <= long.MaxValue)
                    {
                        value = (long)mValues.mFloat;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    // Same range test as the float case, done in double precision. The fraction is
                    // dropped by the cast.
                    if (mValues.mDouble >= long.MinValue && mValues.mDouble <= long.MaxValue)
                    {
                        value = (long)mValues.mDouble;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
            }

            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.ComputationFailed);
        }

        public bool Get(out long value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        public bool Set(long value, ref ConvResult convResult)
        {
            // convResult is touched only on failure. A value that fits the target is written into
            // the union member for the current encoding.
            Validity validity = Validity.IncorrectInputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Negative longs and longs above 4294967295 are refused; for example -1
                    // reports OverFlow rather than wrapping to 4294967295.
                    if (value >= uint.MinValue && value <= uint.MaxValue)  // 0 <= long <= max(unit32)
                    {
                        mValues.mUnsignedInt = (uint)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // Keeps the cast to int from wrapping. 3000000000 is refused here, while
                    // -2147483648 is accepted.
                    if (value >= int.MinValue && value <= int.MaxValue)  // cast to int32 without overflow
                    {
                        mValues.mInt = (int)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    // Every long lies well inside the float range, so the store always happens.
                    // Magnitudes above 2^24 are rounded to the nearest float.
                    if (value >= float.MinValue && value <= float.MaxValue)  // cast to float without overflow
                    {
                        mValues.mFloat = value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    if (value >= double.MinValue && value <= double.MaxValue)  // cast to double without overflow
                    {
                        mValues.mDouble = value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.ucs2:
                    CodedByteStream cbs;
                    ConvDetail detail;
                    // The integer is wrapped in a CodedByteStream with the extra argument 64,
                    // where Set(int) passes 32, and the stream is then turned into mString by
                    // ConvertW.
                    if (ByteStreamUtil.Convert(value, out cbs, 64) && ByteStreamUtil.ConvertW(cbs, out mString, out detail))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.asc:
                case Encoding.utf8:
                    CodedByteStream cbs2;
                    ConvDetail detail2;
                    // The asc and utf8 route differs from ucs2 only in the final Convert call that
                    // produces mString.
                    if (ByteStreamUtil.Convert(value, out cbs2, 64) && ByteStreamUtil.Convert(cbs2, out mString, out detail2))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    // A negative long has no unsigned 64-bit form, so it is refused; every
                    // non-negative long fits.
                    if (value >= 0) // 0 <= long <= max(int64)
                    {
                        mValues.mUint64 = (ulong)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    // long is this member's own type, so no check is needed.
                    mValues.mInt64 = value;
                    return true;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.NoDetail);
        }

        public bool Set(long value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion
        #region uint Get and Set

        /// <summary>
        /// This Get Method returns an uint value,
        /// Encoding dependent conversion is also performed and checked for overflow errors
        /// (or "encoding type conversion errors" ;-)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="convResult"></param>
        /// <returns></returns>
        public bool Get(out uint value, out ConvResult convResult)
        {
            // Same structure as the other getters. Only the union member that matches Encoding is
            // read, then range-checked against 0..4294967295.
            value = 0;
            convResult = null;
            Validity validity = Validity.IncorrectOutputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    value = mValues.mUnsignedInt; // 0 <= uint32.value <= max(int64)
                    return true;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // uint32 does not overlap with int32, so need to check for overflow
                    if (mValues.mInt >= uint.MinValue)  // 0 <= int.value <= max(uint32)
                    {
                        value = (uint)(mValues.mInt);
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.uns64:
                    // uint64.max is greater than uint32.max so need to check for overflow
                    if (mValues.mUint64 <= uint.MaxValue)  // 0 <= uint64 <= max(uint32)
                    {
                        value = (uint)mValues.mUint64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.bcd64:
                    // bcd64 shares mUint64 with uns64 and applies the identical range check.
                    if (mValues.mUint64  <= uint.MaxValue)  // 0 <= uint64 <= max(uint32)
                    {
                        value = (uint)mValues.mUint64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    // Both bounds are needed because a signed 64-bit value can fall below 0 or
                    // above 4294967295.
                    if (mValues.mInt64 >= uint.MinValue && mValues.mInt64 <= uint.MaxValue)
                    {
                        value = (uint)mValues.mInt64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    // Range-checked in float; NaN fails and a passing value is truncated, so 7.8f
                    // gives 7.
                    if (mValues.mFloat >= uint.MinValue && mValues.mFloat <= uint.MaxValue)
                    {
                        value = (uint)mValues.mFloat;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    // Double variant of the same test; -0.5 passes because it is not below 0, and
                    // the cast gives 0.
                    if (mValues.mDouble >= uint.MinValue && mValues.mDouble <= uint.MaxValue)
                    {
                        value = (uint)mValues.mDouble;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
            }

            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.ComputationFailed);
        }

        public bool Get(out uint value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        public bool Set(uint value, ref ConvResult convResult)
        {
            // Starts at IncorrectInputFormat so that a failed text conversion or an unhandled
            // encoding reports that validity.
            Validity validity = Validity.IncorrectInputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // uint is this member's own type and every value is accepted.
                    mValues.mUnsignedInt = value;
                    return true;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // Example: 3000000000 exceeds 2147483647 and reports OverFlow instead of being
                    // stored as a negative int.
                    if (value <= Int32.MaxValue)
                    {
                        mValues.mInt = (Int32)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    // Every uint converts to a finite float, so the store always happens. Values
                    // above 2^24 may be rounded, as with 4294967295.
                    if ((float)value <= float.MaxValue)  // cast to float without overflow
                    {
                        mValues.mFloat = (float)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    // Every uint is exactly representable as a double, so the stored value equals
                    // the input.
                    if (value <= double.MaxValue)
                    {
                        mValues.mDouble = (double)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.ucs2:
                    CodedByteStream cbs;
                    ConvDetail detail;
                    // Same CodedByteStream-then-ConvertW path used by the other integer setters
                    // for ucs2.
                    if (ByteStreamUtil.Convert(value, out cbs) && ByteStreamUtil.ConvertW(cbs, out mString, out detail))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.asc:
                case Encoding.utf8:
                    CodedByteStream cbs2;
                    ConvDetail detail2;
                    // Same two-step path, ending in Convert for asc and utf8.
                    if (ByteStreamUtil.Convert(value, out cbs2) && ByteStreamUtil.Convert(cbs2, out mString, out detail2))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    // Widening a uint into either 64-bit member cannot lose information.
                    mValues.mUint64 = value;
                    return true;
                case Encoding.sgn64:
                    // Every uint fits in a long, so sgn64 takes it directly.
                    mValues.mInt64 = value;
                    return true;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.NoDetail);
        }

        public bool Set(uint value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion
        #region int Get and Set

        /// <summary>
        /// This Get Method returns an int value,
        /// Encoding dependent conversion is also performed and checked for overflow errors
        /// (or "encoding type conversion errors" ;-)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="convResult"></param>
        /// <returns></returns>
        public bool Get(out int value, out ConvResult convResult)
        {
            // Signed encodings return mInt directly. Every other numeric member is checked against
            // the int range before it is narrowed.
            value = 0;
            convResult = null;
            Validity validity = Validity.IncorrectOutputFormat;
            switch (Encoding)
            {
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    value = mValues.mInt;
                    return true;
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Example: mUnsignedInt = 3000000000 is above 2147483647 and reports OverFlow.
                    if (mValues.mUnsignedInt <= Int32.MaxValue)   // 0 <= uint32 <= max(int32)
                    {
                        value = (int)(mValues.mUnsignedInt);
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.uns64:
                    // The upper bound alone suffices because a ulong is never negative.
                    if (mValues.mUint64 <= Int32.MaxValue)  // 0 <= uint64 <= max(int32)
                    {
                        value = (int)(mValues.mUint64);
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.bcd64:
                    if (mValues.mUint64 <= Int32.MaxValue)  // 0 <= uint64 <= max(int32)
                    {
                        value = (int)(mValues.mUnsignedInt);
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    // Both ends are checked since mInt64 can lie outside the int range on either
                    // side.
                    if (mValues.mInt64 >= int.MinValue && mValues.mInt64 <= Int32.MaxValue)
                    {
                        value = (int)mValues.mInt64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    // NaN fails both comparisons. A passing value is truncated toward zero, so
                    // -3.9f yields -3.
                    if (mValues.mFloat >= int.MinValue && mValues.mFloat <= Int32.MaxValue)
                    {
                        value = (int)mValues.mFloat;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    // Double version of the float check, with the same truncation when the value
                    // is narrowed to int.
                    if (mValues.mDouble >= int.MinValue && mValues.mDouble <= Int32.MaxValue)
                    {
                        value = (int)mValues.mDouble;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
            }

            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.ComputationFailed);
        }

        public bool Get(out int value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        public bool Set(int value, ref ConvResult convResult)
        {
            // Values that fit are stored in the member for the current encoding; convResult is
            // written only when the final error path runs.
            Validity validity = Validity.IncorrectInputFormat;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Negative ints are refused for unsigned targets; for example -7 reports
                    // OverFlow.
                    if (value >= 0)  // 0 <= int <= max(unit32)
                    {
                        mValues.mUnsignedInt = (uint)value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // int is this member's own type and every value is accepted.
                    mValues.mInt = value;
                    return true;
                case Encoding.fp:
                    // Every int is inside the float range. Magnitudes above 2^24 are rounded to
                    // the nearest float, so 16777217 becomes 16777216.
                    if (value >= float.MinValue && value <= float.MaxValue)  
                    {
                        mValues.mFloat = value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.dbl:
                    if (value >= double.MinValue && value <= double.MaxValue)
                    {
                        // Every int is exactly representable as a double.
                        mValues.mDouble = value;
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.ucs2:
                    CodedByteStream cbs;
                    ConvDetail detail;
                    // The integer is wrapped with width argument 32, compared with 64 in
                    // Set(long), then turned into mString by ConvertW.
                    if (ByteStreamUtil.Convert(value, out cbs, 32) && ByteStreamUtil.ConvertW(cbs, out mString, out detail))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.asc:
                case Encoding.utf8:
                    CodedByteStream cbs2;
                    ConvDetail detail2;
                    // The same conversion as ucs2, finished with Convert for the asc and utf8
                    // forms.
                    if (ByteStreamUtil.Convert(value, out cbs2, 32) && ByteStreamUtil.Convert(cbs2, out mString, out detail2))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    mValues.mUint64 = (ulong)value;
                    return true;
                case Encoding.sgn64:
                    // Widening an int to long keeps the value and its sign.
                    mValues.mInt64 = value;
                    return true;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.NoDetail);
        }

        public bool Set(int value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion
        #region float Get and Set

        /// <summary>
        /// This Get Method returns an float value,
        /// Encoding dependent conversion is also performed and checked for overflow errors
        /// (or "encoding type conversion errors" ;-)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="convResult"></param>
        /// <returns></returns>
        public bool Get(out float value, out ConvResult convResult)
        {
            // Returns the stored number as float. Integer sources pass through an implicit
            // conversion that may round large values.
            value = 0;
            convResult = null;
            Validity validity = Validity.IncorrectOutputFormat;
            switch (Encoding)
            {
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // The implicit int-to-float conversion rounds above 2^24; mInt = 16777217
                    // comes back as 16777216.
                    value = mValues.mInt;
                    return true;
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    value = mValues.mUnsignedInt;
                    return true;
                case Encoding.fp:
                    // fp stores a float already, so it is returned bit for bit.
                    value = mValues.mFloat;
                    return true;
                case Encoding.dbl:
                    // A double outside the float range, such as 1e39, fails this test and leaves
                    // validity at IncorrectOutputFormat.
                    if (mValues.mDouble >= float.MinValue && mValues.mDouble <= float.MaxValue)
                    {
                        value = (float)mValues.mDouble;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    // The lower bound is negative, so only the upper bound can fail for a ulong.
                    // Any ulong is within float range, and large values come back rounded.
                    if (mValues.mUint64 >= float.MinValue && mValues.mUint64 <= float.MaxValue)
                    {
                        value = (float)mValues.mUint64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    if (mValues.mInt64 >= float.MinValue && mValues.mInt64 <= float.MaxValue)
                    {
                        value = mValues.mInt64;
                        return true;
                    }
                    return true;
            }

            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.ComputationFailed);
        }

        public bool Get(out float value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        public bool Set(float value, ref ConvResult convResult)
        {
            // Integer targets get a range check, an optional or mandatory rounding step, and a
            // tolerance check that records whether rounding changed the number.
            Validity validity = Validity.IncorrectInputFormat;

            // Round the value before writing to any fieldtype except fp/dbl
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Checked in float, so NaN fails and reports OverFlow.
                    if (value >= uint.MinValue && value <= uint.MaxValue)  // 0 <= float<= max(unit32)
                    {
                        // CODECHANGE if switch enabled, then round like in all other encodings,
                        // else don't round only for signed integers, normal round up unsigned ints
                        bool alwaysRoundingForUnsignedInts = RoundBehavior == RoundBehavior.AlwaysRoundUnsignedInts;
                        // Math.Round here uses round-half-to-even on the value widened to double.
                        // Under AlwaysRoundUnsignedInts, 2.7f gives 3 and 2.5f gives 2; otherwise
                        // the cast truncates, so 2.7f gives 2.
                        mValues.mUnsignedInt = (uint)(alwaysRoundingForUnsignedInts ? Math.Round(value) : value);
                        // Replaces convResult with a fresh valid result, adding ResultWasRounded
                        // when the stored integer differs from the input. With 2.7f stored as 2
                        // the flag is set.
                        IsInTolerance(value, (float)mValues.mUnsignedInt, out convResult);
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    if (value >= int.MinValue && value <= int.MaxValue)  // min(int32) <= float <= max(int32)
                    {
                        // Signed targets are always rounded half-to-even, so -2.5f becomes -2 and
                        // 3.5f becomes 4.
                        mValues.mInt = (int)(Math.Round(value));
                        IsInTolerance(value, (float)mValues.mInt, out convResult);
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.fp:
                    mValues.mFloat = value;
                    return true;
                case Encoding.dbl:
                    // Widening through the float's round-trip text keeps the short decimal form.
                    // For example, 0.1f becomes 0.1 rather than 0.100000001490116, which a direct
                    // cast would give. ToString and Parse both use the current culture, so the
                    // decimal separator matches.
                    mValues.mDouble = double.Parse(value.ToString("R"));
                    return true;
                case Encoding.ucs2:
                    CodedByteStream cbs;
                    ConvDetail detail;
                    // Same two-step CodedByteStream conversion into mString as in the integer
                    // setters.
                    if (ByteStreamUtil.Convert(value, out cbs) && ByteStreamUtil.ConvertW(cbs, out mString, out detail))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.asc:
                case Encoding.utf8:
                    CodedByteStream cbs2;
                    ConvDetail detail2;
                    if (ByteStreamUtil.Convert(value, out cbs2) && ByteStreamUtil.Convert(cbs2, out mString, out detail2))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    // ulong.MinValue and ulong.MaxValue are compared after conversion to float,
                    // and NaN fails both tests.
                    if (value >= ulong.MinValue && value <= ulong.MaxValue)  // 0 <= float <= max(uint64)
                    {
                        // CODECHANGE if switch enabled, then round like in other encodings,
                        // else don't round only for signed integers, normal round up unsigned ints
                        bool alwaysRoundingForUnsignedInts = RoundBehavior == RoundBehavior.AlwaysRoundUnsignedInts;
                        // The range test runs first, as for 32-bit unsigned. The RoundBehavior
                        // choice and the tolerance flag work the same way too.
                        mValues.mUint64 = (ulong)(alwaysRoundingForUnsignedInts ? Math.Round(value) : value);
                        // Records ResultWasRounded whenever the stored ulong, converted back to
                        // float, differs from the input.
                        IsInTolerance(value, (float)mValues.mUint64, out convResult);
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    if (value >= long.MinValue && value <= long.MaxValue)  // min(int64) <= float <= max(int64)
                    {
                        // Signed 64-bit targets are always rounded half-to-even before the cast.
                        mValues.mInt64 = (long)(Math.Round(value));
                        // The result is compared in float precision, so for large magnitudes a
                        // difference smaller than the float spacing goes unnoticed.
                        IsInTolerance(value, (float)mValues.mInt64, out convResult);
                        return true;
                    }
                    // else falls through
                    validity = Validity.OverFlow;
                    break;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.NoDetail);
        }

        public bool Set(float value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion
        #region double Get and Set

        /// <summary>
        /// This Get Method returns a double value,
        /// Encoding dependent conversion is also performed and checked for overflow errors
        /// (or "encoding type conversion errors" ;-)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="convResult"></param>
        /// <returns></returns>
        public bool Get(out double value, out ConvResult convResult)
        {
            value = 0;
            convResult = null;
            Validity validity = Validity.IncorrectOutputFormat;
            switch (Encoding)
            {
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    value = mValues.mInt;
                    return true;
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    value = mValues.mUnsignedInt;
                    return true;
                case Encoding.fp:
                    value = double.Parse(mValues.mFloat.ToString("R"));
                    return true;
                case Encoding.dbl:
                    value = mValues.mDouble;
                    return true;
                case Encoding.uns64:
                case Encoding.bcd64:
                    if (mValues.mUint64 >= double.MinValue && mValues.mUint64 <= double.MaxValue)
                    {
                        value = mValues.mUint64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
                case Encoding.sgn64:
                    if (mValues.mInt64 >= double.MinValue && mValues.mInt64 <= double.MaxValue)
                    {
                        value = mValues.mInt64;
                        return true;
                    }
                    // else falls through to exit and signal conversion error
                    validity = Validity.OverFlow;
                    break;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, validity, ValidityDetail.ComputationFailed);
        }

        public bool Get(out double value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        public bool Set(double value, ref ConvResult convResult)
        {
            // Unlike the other setters there is no validity variable. The range helpers write
            // OverFlow or UnderFlow into convResult themselves, and those branches return false
            // directly without calling InternalUtils.Error.
            switch (Encoding)
            {
                case Encoding.bcdu:
                    // The lower bound is the small negative DOUBLE_NEAR_NULL, so a tiny negative
                    // value such as -1e-12 passes and Math.Round turns it into 0. Values above
                    // 9999 are refused; 9999 itself passes because the test is strict.
                    if (!IsUnderflow(value, DOUBLE_NEAR_NULL, ref convResult) &&
                        !IsOverflow(value, 9999, ref convResult))
                    {
                        // Rounds half-to-even, so 12.5 becomes 12 and 13.5 becomes 14.
                        // IsInTolerance then replaces convResult and marks ResultWasRounded
                        // whenever the fraction was not zero.
                        mValues.mUnsignedInt = (uint)Math.Round(value);
                        IsInTolerance(value, (double)mValues.mUnsignedInt, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.bcd:
                    // Same pattern as bcdu with an upper limit of 99999999; for example 123456789
                    // sets OverFlow and returns false.
                    if (!IsUnderflow(value, DOUBLE_NEAR_NULL, ref convResult) &&
                        !IsOverflow(value, 99999999, ref convResult))
                    {
                        mValues.mUnsignedInt = (uint)Math.Round(value);
                        IsInTolerance(value, (double)mValues.mUnsignedInt, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.uns:
                    // Accepts values from just below 0 up to 4294967295. 4294967295.5 is refused
                    // because it compares greater than the bound.
                    if (!IsUnderflow(value, DOUBLE_NEAR_NULL, ref convResult) &&
                        !IsOverflow(value, 4294967295, ref convResult))
                    {
                        // CODECHANGE if switch enabled, then round like in all other encodings,
                        // else don't round only for signed integers, normal round up unsigned ints
                        bool alwaysRoundingForUnsignedInts = RoundBehavior == RoundBehavior.AlwaysRoundUnsignedInts;
                        // With AlwaysRoundUnsignedInts, 7.6 becomes 8; without it the cast
                        // truncates to 7. In both cases the tolerance check then reports
                        // ResultWasRounded.
                        mValues.mUnsignedInt = (uint)(alwaysRoundingForUnsignedInts ? Math.Round(value) : value);
                        IsInTolerance(value, (double)mValues.mUnsignedInt, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // The upper bound is tested first, so a value that is too large reports
                    // OverFlow without running the underflow test.
                    if (!IsOverflow(value, 2147483647, ref convResult) &&
                        !IsUnderflow(value, -2147483648, ref convResult))
                    {
                        // Rounds half-to-even, so -2.5 becomes -2; the tolerance check records any
                        // change.
                        mValues.mInt = (int)Math.Round(value);
                        IsInTolerance(value, (double)mValues.mInt, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.fp:
                    // The bounds are float.MaxValue, so 1e39 reports OverFlow. Double.CompareTo
                    // orders NaN below every number, so NaN reports UnderFlow. Smaller values are
                    // cast, which can lose digits without a ResultWasRounded flag.
                    if (!IsOverflow(value, 3.4028234663852885981170418348452E+38, ref convResult) &&
                        !IsUnderflow(value, -3.4028234663852885981170418348452E+38, ref convResult))
                    {
                        mValues.mFloat = (float)value;
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.dbl:
                    // The value is stored unchanged, with no range or NaN test.
                    mValues.mDouble = value;
                    return true;
                case Encoding.ucs2:
                    CodedByteStream cbs;
                    ConvDetail detail;
                    // Same CodedByteStream route into mString as the other setters.
                    if (ByteStreamUtil.Convert(value, out cbs) && ByteStreamUtil.ConvertW(cbs, out mString, out detail))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.asc:
                case Encoding.utf8:
                    CodedByteStream cbs2;
                    ConvDetail detail2;
                    if (ByteStreamUtil.Convert(value, out cbs2) && ByteStreamUtil.Convert(cbs2, out mString, out detail2))
                    {
                        return true;
                    }
                    // else falls through
                    break;
                case Encoding.uns64:
                    // The lower bound here is exactly 0.0, so -1e-12 is refused with UnderFlow,
                    // whereas bcd64 below tolerates it.
                    if (!IsUnderflow(value, 0.0, ref convResult) &&
                        !IsOverflow(value, (double)ulong.MaxValue, ref convResult))  // 0 <= double <= max(ulong)
                    {
                        // CODECHANGE if switch enabled, then round like in other encodings,
                        // else don't round only for signed integers, normal round up unsigned ints
                        bool alwaysRoundingForUnsignedInts = RoundBehavior == RoundBehavior.AlwaysRoundUnsignedInts;
                        // Same RoundBehavior choice as the 32-bit uns branch, applied to the
                        // 64-bit member.
                        mValues.mUint64 = (ulong)(alwaysRoundingForUnsignedInts ? Math.Round(value) : value);
                        IsInTolerance(value, (double)mValues.mUint64, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.sgn64:
                    // Overflow is tested before underflow, as for the 32-bit signed encodings.
                    if (!IsOverflow(value, (double)Int64.MaxValue, ref convResult) &&
                        !IsUnderflow(value, (double)Int64.MinValue, ref convResult))
                    {
                        // Rounds half-to-even before narrowing to long, and the tolerance check
                        // records any change.
                        mValues.mInt64 = (long)(Math.Round(value));
                        IsInTolerance(value, (double)mValues.mInt64, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
                case Encoding.bcd64:
                    // Both bounds are checked before rounding, the upper one as for uns64.
                    if (!IsUnderflow(value, DOUBLE_NEAR_NULL, ref convResult) &&
                        !IsOverflow(value, (double)ulong.MaxValue, ref convResult))
                    {
                        // bcd64 always rounds half-to-even, independent of RoundBehavior.
                        mValues.mUint64 = (ulong)(Math.Round(value));
                        IsInTolerance(value, (double)mValues.mUint64, out convResult);
                        return true;
                    }
                    // else falls through
                    return false;
            }
            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        public bool Set(double value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion

        #region ByteStream Get and Set

        /// <summary>
        /// The byte-level content of a field. It is filled by Set(ByteStream), SetField or
        /// SetFieldW for uns, sgn, sgn1c, sgnSm, bcd and bcdu, and is null before that.
        /// </summary>
        protected ByteStream mUints = null;

        /// <summary>
        /// This Get method only works for fields, hence a field has to be created when The Instance is constructed.
        /// (Please see ConversionsInterface.CreateConverter(...).] The method then returns the ByteStream data member.
        /// </summary>
        /// <param name="value">ByteStream</param>
        /// <param name="convResult">ConvResult</param>
        /// <returns></returns>
        public bool Get(out ByteStream value, out ConvResult convResult)
        {
            // Requires a field whose bytes have already been set; atoms and empty fields fall to
            // the error path. The Encoding is not consulted here.
            if (IsField && mUints != null)
            {
                // The stored reference itself is returned, so changes the caller makes to it are
                // visible through this Value and through any copy sharing it.
                value = mUints;
                convResult = null;
                return true;
            }
            // else falls through
            value = null;

            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.ComputationFailed);
        }

        public bool Get(out ByteStream value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        public bool Set(ByteStream uintField, ref ConvResult convResult)
        {
            // Only the 32-bit integer and BCD encodings accept raw bytes. IsField is not checked,
            // and a null argument is stored as given, which makes later Get(out ByteStream) fail.
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                case Encoding.bcd:
                case Encoding.bcdu:
                    convResult = null;
                    // The caller's ByteStream is kept by reference, not copied.
                    mUints = uintField;
                    return true;
            }

            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        public bool Set(ByteStream uintField)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(uintField, ref convResult);
        }

        #endregion

        #region Atom/Field String Handling

        /// <summary>
        /// Atoms format the union member or mString according to Encoding and DisplayFormat. Fields
        /// format mUints or mString.
        /// </summary>
        public bool Get(out string value, out ConvResult convResult)
        {
            if (!IsField)
            {
                return GetAtom(out value, out convResult);
            }
            else
            {
                return GetField(out value, out convResult);
            }
        }

        public bool Get(out string value)
        {
            ConvResult ignoredResult;
            return Get(out value, out ignoredResult);
        }

        /// <summary>
        /// The W family mirrors the plain family and differs only in which TextConverter routine
        /// handles the text encodings.
        /// </summary>
        public bool GetW(out string value, out ConvResult convResult)
        {
            if (!IsField)
            {
                return GetAtomW(out value, out convResult);
            }
            else
            {
                return GetFieldW(out value, out convResult);
            }
        }

        public bool GetW(out string value)
        {
            ConvResult ignoredResult;
            return GetW(out value, out ignoredResult);
        }

        /// <summary>
        /// The result of the chosen handler is returned, and its ConvResult replaces the caller's
        /// value.
        /// </summary>
        public bool SetW(string value, ref ConvResult convResult)
        {
            if (!IsField)
            {
                return SetAtomW(value, out convResult);
            }
            else
            {
                return SetFieldW(value, out convResult);
            }
        }
        /// <summary>
        /// Passes a valid initial ConvResult and discards the final one, so only the flag reaches
        /// the caller.
        /// </summary>
        public bool SetW(string value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return SetW(value, ref convResult);
        }

        /// <summary>
        /// Routes by IsField. Atoms parse into the union or mString, and fields build mUints or
        /// mString.
        /// </summary>
        public bool Set(string value, ref ConvResult convResult)
        {
            if (!IsField)
            {
                return SetAtom(value, out convResult);
            }
            else
            {
                return SetField(value, out convResult);
            }
        }

        public bool Set(string value)
        {
            ConvResult convResult;
            InternalUtils.ResultValid(out convResult);
            return Set(value, ref convResult);
        }
        #endregion
        #region private String Atom/Field Set methods

        protected bool SetAtom(string value, out ConvResult convResult)
        {
            // convResult is set to null up front. A failed StringUtil.Convert returns false while
            // leaving it null; only an unhandled Encoding produces an error object.
            convResult = null;
            switch (Encoding)
            {

                case Encoding.uns:
                    // Parses straight into the union member for the encoding, so a failed parse
                    // may already have changed that member, depending on StringUtil.Convert.
                    return StringUtil.Convert(value, out mValues.mUnsignedInt);
                case Encoding.sgn:
                    return StringUtil.Convert(value, out mValues.mInt);
                case Encoding.sgn1c:
                    return StringUtil.Convert(value, out mValues.mInt);
                case Encoding.sgnSm:
                    return StringUtil.Convert(value, out mValues.mInt);
                case Encoding.uns64:
                    return StringUtil.Convert(value, out mValues.mUint64);
                case Encoding.sgn64:
                    return StringUtil.Convert(value, out mValues.mInt64);
                case Encoding.bcd:
                    return StringUtil.Convert(value, out mValues.mUnsignedInt);
                case Encoding.bcdu:
                    return StringUtil.Convert(value, out mValues.mUnsignedInt);
                case Encoding.bcd64:
                    return StringUtil.Convert(value, out mValues.mUint64);
                case Encoding.fp:
                    return StringUtil.Convert(value, out mValues.mFloat);
                case Encoding.dbl:
                    return StringUtil.Convert(value, out mValues.mDouble);
                case Encoding.ucs2:
                    // mString keeps the W form for ucs2: SetAtom converts its input with
                    // ConvertU2W, SetAtomW stores its input as is, and the getters convert back on
                    // the way out.
                    mString = TextConverter.ConvertU2W(value);
                    return true;
                case Encoding.asc:
                case Encoding.utf8:
                    // For asc and utf8, the plain setter stores the text unchanged; SetAtomW
                    // instead converts with ConvertW2A or ConvertW2U.
                    mString = value;
                    return true;
            }

            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        protected bool SetAtomW(string value, out ConvResult convResult)
        {
            // Numeric parsing is identical to SetAtom; only the three text encodings differ,
            // because the input arrives in W form.
            convResult = null;
            switch (Encoding)
            {
                case Encoding.uns:
                    return StringUtil.Convert(value, out mValues.mUnsignedInt);
                case Encoding.sgn:
                    return StringUtil.Convert(value, out mValues.mInt);
                case Encoding.sgn1c:
                    return StringUtil.Convert(value, out mValues.mInt);
                case Encoding.sgnSm:
                    return StringUtil.Convert(value, out mValues.mInt);
                case Encoding.uns64:
                    return StringUtil.Convert(value, out mValues.mUint64);
                case Encoding.sgn64:
                    return StringUtil.Convert(value, out mValues.mInt64);
                case Encoding.bcd:
                    return StringUtil.Convert(value, out mValues.mUnsignedInt);
                case Encoding.bcdu:
                    return StringUtil.Convert(value, out mValues.mUnsignedInt);
                case Encoding.bcd64:
                    return StringUtil.Convert(value, out mValues.mUint64);
                case Encoding.fp:
                    return StringUtil.Convert(value, out mValues.mFloat);
                case Encoding.dbl:
                    return StringUtil.Convert(value, out mValues.mDouble);
                case Encoding.ucs2:
                    // Input already in W form is kept as is, matching what SetAtom produces
                    // through ConvertU2W.
                    mString = value;
                    return true;
                case Encoding.asc:
                    // asc and utf8 each have their own conversion here, whereas SetAtom treats
                    // them alike.
                    mString = TextConverter.ConvertW2A(value);
                    return true;
                case Encoding.utf8:
                    mString = TextConverter.ConvertW2U(value);
                    return true;
            }

            // no conversion possible
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }


        /// <summary>
        /// Field text becomes either bytes in mUints or text in mString. The 64-bit and floating
        /// encodings have no field form and reach the error.
        /// </summary>
        protected bool SetField(string value, out ConvResult convResult)
        {
            convResult = null;
            switch (Encoding)
            {
                case Encoding.uns:
                    // Parsing for uns depends on DisplayFormat; see SetUintsFromValue.
                    return SetUintsFromValue(value);
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Sets Uints except Dec conversion for BCD
                    mUints = new ByteStream();
                    return ByteStreamUtil.SetBytes(value, mUints);

                case Encoding.asc:
                case Encoding.utf8:
                    // Text fields store the text as SetAtom does, so GetField and GetAtom read
                    // mString the same way.
                    mString = value;
                    return true;
                case Encoding.ucs2:
                    mString = TextConverter.ConvertU2W(value);
                    return true;
                case Encoding.uns64:
                case Encoding.sgn64:
                case Encoding.bcd64:
                case Encoding.fp:
                case Encoding.dbl:
                    break;
                default:
                    // Reached only for encoding values outside every listed case; the trace
                    // message is written before the error result is built.
                    System.Diagnostics.Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        /// <summary>
        /// Same dispatch as SetField; only the three text encodings use W-form conversions.
        /// </summary>
        protected bool SetFieldW(string value, out ConvResult convResult)
        {
            convResult = null;
            switch (Encoding)
            {

                case Encoding.uns:
                    return SetUintsFromValue(value);
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // Sets Uints except Dec conversion for BCD
                    mUints = new ByteStream();
                    // As in SetField, mUints is replaced before SetBytes runs, whatever the
                    // outcome.
                    return ByteStreamUtil.SetBytes(value, mUints);
                    
                case Encoding.ucs2:
                    mString = value;
                    return true;
                case Encoding.asc:
                    mString = TextConverter.ConvertW2A(value);
                    return true;
                case Encoding.utf8:
                    mString = TextConverter.ConvertW2U(value);
                    return true;
                case Encoding.uns64:
                case Encoding.sgn64:
                case Encoding.bcd64:
                case Encoding.fp:
                case Encoding.dbl:
                    break;
                default:
                    System.Diagnostics.Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }
        #endregion
        #region private String Atom/Field Get methods

        /// <summary>
        /// Numbers are formatted by the helper for their width and signedness, and text encodings
        /// return mString, converting ucs2 with ConvertW2U.
        /// </summary>
        private bool GetAtom(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    // uns, bcd and bcdu all live in mUnsignedInt and share the unsigned formatter.
                    return GetAtomUnsigned(out value, out convResult);
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    return GetAtomSigned(out value, out convResult);
                case Encoding.bcd64:
                    return GetAtomUnsigned64(out value, out convResult);
                case Encoding.uns64:
                    return GetAtomUnsigned64(out value, out convResult);
                case Encoding.sgn64:
                    return GetAtomSigned64(out value, out convResult);
                case Encoding.fp:
                    return GetAtomFloat(out value, out convResult);
                case Encoding.dbl:
                    return GetAtomDouble(out value, out convResult);
                case Encoding.asc:
                case Encoding.utf8:
                    // Returns the stored text itself; this is null if no Set stored text yet.
                    value = mString;
                    return true;
                case Encoding.ucs2:
                    value = TextConverter.ConvertW2U(mString);
                    return true;
            }
            // Any encoding not listed is traced, then reported with IncorrectInputFormat.
            System.Diagnostics.Trace.TraceError("Unknown encoding / Encoding not set");
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        /// <summary>
        /// Numeric results are formatted exactly as in GetAtom. For text, utf8 and asc are
        /// converted to W form and ucs2 is returned as stored.
        /// </summary>
        private bool GetAtomW(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    return GetAtomUnsigned(out value, out convResult);
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    return GetAtomSigned(out value, out convResult);
                case Encoding.bcd64:
                    return GetAtomUnsigned64(out value, out convResult);
                case Encoding.uns64:
                    return GetAtomUnsigned64(out value, out convResult);
                case Encoding.sgn64:
                    return GetAtomSigned64(out value, out convResult);
                case Encoding.fp:
                    return GetAtomFloat(out value, out convResult);
                case Encoding.dbl:
                    return GetAtomDouble(out value, out convResult);
                case Encoding.utf8:
                    value = TextConverter.ConvertU2W(mString);
                    return true;
                case Encoding.asc:
                    value = TextConverter.ConvertA2W(mString);
                    return true;
                case Encoding.ucs2:
                    value = mString;
                    return true;
            }

            System.Diagnostics.Trace.TraceError("Unknown encoding / Encoding not set");
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }
        #endregion
        #region ToString and GetAtom Methods

        private bool GetAtomSigned(out string value, out ConvResult convResult)
        {
            // signed numbers are always calcualte as int32
            value = null;
            // Signed values ignore hex and octal requests: n, x, d, o and HexNoPrefix all print
            // decimal.
            convResult = null;
            switch (DisplayFormat)
            {
                case DisplayFormat.n:
                case DisplayFormat.x:
                case DisplayFormat.d:
                case DisplayFormat.o:
                case DisplayFormat.HexNoPrefix:
                    value = mValues.mInt.ToString("D");
                    return true;
                case DisplayFormat.b:
                    // The bit string shows the two's complement pattern through the uint cast; for
                    // example -1 prints with all 32 bits set.
                    StringUtil.ToBitString((UInt32)(mValues.mInt), out value, true);
                    return true;
                case DisplayFormat.f:
                    // The invariant culture fixes '.' as the decimal separator regardless of the
                    // machine's locale.
                    value = ((float)mValues.mInt).ToString(CultureInfo.InvariantCulture);
                    return true;
            }
            // incorrect or no output format set
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
        }

        private bool GetAtomSigned64(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            switch (DisplayFormat)
            {
                case DisplayFormat.n:
                case DisplayFormat.x:
                case DisplayFormat.d:
                case DisplayFormat.o:
                case DisplayFormat.HexNoPrefix:
                    // As for 32-bit signed values, every radix request yields decimal text.
                    value = mValues.mInt64.ToString("D");
                    return true;
                case DisplayFormat.b:
                    // The ulong cast exposes the 64-bit two's complement pattern of negative
                    // values.
                    StringUtil.ToBitString((ulong)(mValues.mInt64), out value, true);
                    return true;
                case DisplayFormat.f:
                    // Passing through float loses digits for large magnitudes.
                    value = ((float)mValues.mInt64).ToString(CultureInfo.InvariantCulture);
                    return true;
            }
            // incorrect or no output format set
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
        }

        private bool GetAtomUnsigned(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            // Unsigned values honor each radix, and anything outside the listed formats reports
            // IncorrectOutputFormat with DatatypeNotTextual.
            switch (DisplayFormat)
            {
                case DisplayFormat.n:
                case DisplayFormat.d:
                    value = mValues.mUnsignedInt.ToString("D");
                    return true;
                case DisplayFormat.x:
                    // x and HexNoPrefix differ only in the third argument passed to ToHexString:
                    // true here, false below.
                    StringUtil.ToHexString(mValues.mUnsignedInt, out value, true, true);
                    return true;
                case DisplayFormat.HexNoPrefix:
                    StringUtil.ToHexString(mValues.mUnsignedInt, out value, false, true);
                    return true;
                case DisplayFormat.o:
                    StringUtil.ToOctString(mValues.mUnsignedInt, out value, true);
                    return true;
                case DisplayFormat.b:
                    StringUtil.ToBitString(mValues.mUnsignedInt, out value, true);
                    return true;
                case DisplayFormat.f:
                    // Converts to float first, so values above 2^24 can print rounded.
                    value = ((float)mValues.mUnsignedInt).ToString(CultureInfo.InvariantCulture);
                    return true;
            }

            // incorrect or no output format set
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
        }

        /// <summary>
        /// The same DisplayFormat mapping as the 32-bit form, applied to mUint64; both uns64 and
        /// bcd64 arrive here.
        /// </summary>
        private bool GetAtomUnsigned64(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            switch (DisplayFormat)
            {
                case DisplayFormat.n:
                case DisplayFormat.d:
                    value = mValues.mUint64.ToString("D");
                    return true;
                case DisplayFormat.x:
                    StringUtil.ToHexString(mValues.mUint64, out value, true, true);
                    return true;
                case DisplayFormat.HexNoPrefix:
                    StringUtil.ToHexString(mValues.mUint64, out value, false, true);
                    return true;
                case DisplayFormat.o:
                    StringUtil.ToOctString(mValues.mUint64, out value, true);
                    return true;
                case DisplayFormat.b:
                    StringUtil.ToBitString(mValues.mUint64, out value, true);
                    return true;
                case DisplayFormat.f:
                    value = ((float)mValues.mUint64).ToString(CultureInfo.InvariantCulture);
                    return true;
            }

            // incorrect or no output format set
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
        }

        /// <summary>
        /// Precision picks the fixed-point digit count and defaults to 6 while it is negative. For
        /// example 3.14159265 prints "3.141593" at the default, "3.14" with Precision 2 and "3"
        /// with Precision 0. DisplayFormat is not used.
        /// </summary>
        private bool GetAtomDouble(out string value, out ConvResult convResult)
        {
            // Per se all values are converted
            int temp = Precision >= 0 ? Precision : 6;

            // Builds a fixed-point format such as "F6", which always prints exactly that many
            // decimals.
            string fmtDouble = "F" + temp.ToString("D");      // make one format string
            value = mValues.mDouble.ToString(fmtDouble, CultureInfo.InvariantCulture);

            convResult = null;
            return true;
        }

        /// <summary>
        /// Same Precision rule as GetAtomDouble, applied to the float member; for example 2.5f with
        /// Precision 3 prints "2.500".
        /// </summary>
        private bool GetAtomFloat(out string value, out ConvResult convResult)
        {
            // Per se all values are converted
            int temp = Precision >= 0 ? Precision : 6;

            string fmtFloat = "F" + temp.ToString("D");      // make one format string
            value = mValues.mFloat.ToString(fmtFloat, CultureInfo.InvariantCulture);

            convResult = null;
            return true;
        }

        /// <summary>
        /// Produces uppercase two-digit hex per element, separated by single spaces. For example
        /// elements 18 and 52 give "12 34", and an empty stream gives an empty string.
        /// </summary>
        private static string ToString_Bcd(ByteStream byteStream)
        {
            // A byte is always written in Hex, bytes always separated by space; no 0x prefix.
            StringBuilder builder = new StringBuilder();
            for (int i = 0, length = byteStream.Length; i < length; i++)
            {
                builder.Append(byteStream[i].ToString("X2"));

                // Leaves out the separator after the last element so there is no trailing space.
                if (i < length - 1)
                {
                    builder.Append(" ");
                }
            }
            return builder.ToString();
        }

        #endregion
        #region GetField Methods

        /// <summary>
        /// mUints must have been set first for the byte-backed encodings, since it is used without
        /// a null check. Only uns honors DisplayFormat; the signed encodings use the ByteStream's
        /// default text, and BCD uses ToString_Bcd.
        /// </summary>
        private bool GetField(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            switch (Encoding)
            {
                case Encoding.uns:
                    switch (DisplayFormat)
                    {
                        case DisplayFormat.n:
                        case DisplayFormat.x:
                            // n and x both produce the LongX form. Formats without a case of their
                            // own, such as f, also get LongX through the default branch.
                            value = mUints.ToString(OutputFormat.LongX);
                            break;
                        case DisplayFormat.HexNoPrefix:
                            value = mUints.ToString(OutputFormat.LongNoX);
                            break;
                        case DisplayFormat.d:
                            value = mUints.ToString(OutputFormat.Dec);
                            break;
                        case DisplayFormat.o:
                            value = mUints.ToString(OutputFormat.Oct);
                            break;
                        case DisplayFormat.b:
                            value = mUints.ToString(OutputFormat.Bin);
                            break;
                        default:
                            value = mUints.ToString(OutputFormat.LongX);
                            break;
                    }
                    return true;
                case Encoding.sgn:
                    // Signed fields ignore DisplayFormat and take whatever the ByteStream's
                    // parameterless ToString gives.
                    value = mUints.ToString();
                    return true;
                case Encoding.sgn1c:
                    value = mUints.ToString();
                    return true;
                case Encoding.sgnSm:
                    value = mUints.ToString();
                    return true;
                case Encoding.bcd:
                    // BCD bytes are shown as spaced hex pairs with no prefix, matching the input
                    // style SetBytes accepts.
                    value = ToString_Bcd(mUints);
                    return true;
                case Encoding.bcdu:
                    value = ToString_Bcd(mUints);
                    return true;
                case Encoding.utf8:
                    value = mString;
                    return true;
                case Encoding.asc:
                    value = mString;
                    return true;
                case Encoding.ucs2:
                    // mString holds the W form for ucs2, so it is converted for the plain getter.
                    value = TextConverter.ConvertW2U(mString);
                    return true;
                case Encoding.fp:
                case Encoding.dbl:
                case Encoding.sgn64:
                case Encoding.bcd64:
                    // These encodings have no field representation and go straight to the error.
                    // uns64 is not listed and reaches the default trace.
                    break;
                default:
                    System.Diagnostics.Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }
            // A failure to read is reported with IncorrectInputFormat, the same validity the
            // setters use.
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        /// <summary>
        /// Identical to GetField except for the text encodings, which are converted to W form or,
        /// for ucs2, returned as stored.
        /// </summary>
        private bool GetFieldW(out string value, out ConvResult convResult)
        {
            value = null;
            convResult = null;
            switch (Encoding)
            {
                case Encoding.uns:
                    switch (DisplayFormat)
                    {
                        case DisplayFormat.n:
                        case DisplayFormat.x:
                            value = mUints.ToString(OutputFormat.LongX);
                            break;
                        case DisplayFormat.HexNoPrefix:
                            value = mUints.ToString(OutputFormat.LongNoX);
                            break;
                        case DisplayFormat.d:
                            value = mUints.ToString(OutputFormat.Dec);
                            break;
                        case DisplayFormat.o:
                            value = mUints.ToString(OutputFormat.Oct);
                            break;
                        case DisplayFormat.b:
                            value = mUints.ToString(OutputFormat.Bin);
                            break;
                        default:
                            value = mUints.ToString(OutputFormat.LongX);
                            break;
                    }
                    return true;
                case Encoding.sgn:
                    value = mUints.ToString();
                    return true;
                case Encoding.sgn1c:
                    value = mUints.ToString();
                    return true;
                case Encoding.sgnSm:
                    value = mUints.ToString();
                    return true;
                case Encoding.bcd:
                    value = ToString_Bcd(mUints);
                    return true;
                case Encoding.bcdu:
                    value = ToString_Bcd(mUints);
                    return true;
                case Encoding.utf8:
                    value = TextConverter.ConvertU2W(mString);
                    return true;
                case Encoding.asc:
                    value = TextConverter.ConvertA2W(mString);
                    return true;
                case Encoding.ucs2:
                    value = mString;
                    return true;
                case Encoding.fp:
                case Encoding.dbl:
                case Encoding.sgn64:
                case Encoding.bcd64:
                    break;
                default:
                    System.Diagnostics.Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }
        #endregion

        #region private mehods
        /// <summary>
        /// T is inferred as double at every call in Set(double), since the int literals convert to
        /// double. The comparison is strict, so a value equal to the border passes. On overflow an
        /// absent ConvResult is created, or an existing one has its level, validity and detail
        /// overwritten.
        /// </summary>
        private static bool IsOverflow<T>(T computedResult, T borderValue, ref ConvResult convResult) where T : IComparable
        {
            bool isOverflow = computedResult.CompareTo(borderValue) > 0;

            if (isOverflow)
            {
                if (convResult == null)
                {
                    convResult = new ConvResult();
                }
                convResult.Level = Level.Error;
                convResult.Validity = Validity.OverFlow;
                convResult.ValidityDetail = ValidityDetail.ComputationFailed;
            }

            return isOverflow;
        }

        /// <summary>
        /// Strict comparison, so the border itself is accepted. Double.CompareTo orders NaN below
        /// every number, so NaN always counts as underflow here.
        /// </summary>
        private static bool IsUnderflow<T>(T computedResult, T borderValue, ref ConvResult convResult) where T : IComparable
        {
            bool isUnderflow = computedResult.CompareTo(borderValue) < 0;

            if (isUnderflow)
            {
                if (convResult == null)
                {
                    convResult = new ConvResult();
                }
                convResult.Level = Level.Error;
                convResult.Validity = Validity.UnderFlow;
                convResult.ValidityDetail = ValidityDetail.ComputationFailed;
            }

            return isUnderflow;
        }

        /// <summary>
        /// Starts from a fresh valid ConvResult, discarding whatever the caller's variable held.
        /// float.Epsilon is the smallest positive float, so any nonzero difference marks
        /// ResultWasRounded; for example reference 2.7f against 2 gives 0.7.
        /// </summary>
        private static void IsInTolerance(float reference, float value, out ConvResult convResult)
        {
            InternalUtils.ResultValid(out convResult);

            float isNotEqual = Math.Abs(reference - value);
            bool isEqual = isNotEqual < float.Epsilon;

            if (!isEqual)
            {
                // informative error only; leaves numbers as is
                convResult.ValidityDetail = ValidityDetail.ResultWasRounded;
            }
        }

        /// <summary>
        /// Double counterpart: a fresh valid result, flagged ResultWasRounded for any nonzero
        /// difference, so 12.5 stored as 12 is flagged.
        /// </summary>
        private static void IsInTolerance(double reference, double value, out ConvResult convResult)
        {
            InternalUtils.ResultValid(out convResult);

            double isNotEqual = Math.Abs(reference - value);
            bool isEqual = isNotEqual < double.Epsilon;

            if (!isEqual)
            {
                // informative error only; leaves numbers as is
                convResult.ValidityDetail = ValidityDetail.ResultWasRounded;
            }
        }

        /// <summary>
        /// Parses text for an uns field into a new mUints, choosing the parse path from
        /// DisplayFormat and the presence of spaces or "0x". The return value is the success of the
        /// last parse or conversion step.
        /// </summary>
        private bool SetUintsFromValue(string value)
        {
            mUints = new ByteStream();
            // n and x take hex input. Spaced input without "0x" is validated and prefixed first;
            // anything else, including a single unspaced token, goes straight to SetBytes.
            if (DisplayFormat == DisplayFormat.x || DisplayFormat == DisplayFormat.n)
            {
                // get input from value
                if (value.Contains(" ") && !value.Contains("0x"))
                {
                    // 14 5153 525424
                    if (!FormatChecker.Get.IsValidHexString(value, true, false)) // test input
                    {
                        // Invalid hex is refused before any bytes are written, leaving mUints as
                        // the empty stream created above.
                        return false;
                    }

                    // Prefixing each byte group lets SetBytes read it the same way as input that
                    // already carries "0x".
                    string valueStep1 = ByteStreamUtil.AddHexprefixToBytes(value);
                    return ByteStreamUtil.SetBytes(valueStep1, mUints);
                }
                else
                {
                    // 0x14 5153 525424
                    return ByteStreamUtil.SetBytes(value, mUints);
                }
            }
            else if (DisplayFormat == DisplayFormat.d)
            {
                // FF FF FF FF FF FF FF FF    => Hex to Dec
                // FF FF FF FF FF FF FF FF 34 => HexBytes to Dec
                // 0xFF FF FF FF FF FF FF FF 34 => HexBytes to Dec
                // 12134 => cast

                if (!value.Contains(" ") && !value.Contains("0x"))
                {
                    // = 12134 => do stuff
                    ByteStream dummy = new ByteStream();
                    // A plain number with no spaces or prefix is parsed into a scratch stream
                    // first, so a parse failure leaves mUints empty.
                    if (!ByteStreamUtil.SetBytes(value, dummy))
                    {
                        return false;
                    }

                    // The converted result replaces mUints through the out parameter, discarding
                    // the empty stream created at the start.
                    return ByteStreamUtil.ConvertBcdFieldToDecField(dummy, out mUints);
                }
                else
                {
                    // FF FF FF FF FF FF FF FF     => byte to dec
                    return ByteStreamUtil.SetBytes(value, mUints);
                }
            }
            else if (DisplayFormat == DisplayFormat.HexNoPrefix)
            {
                // 14 5153 525424 to bytestream

                if (!FormatChecker.Get.IsValidHexString(value, true, false)) // test input
                {
                    // HexNoPrefix input is always validated, spaced or not, before prefixes are
                    // added.
                    return false;
                }

                string valueStep1 = ByteStreamUtil.AddHexprefixToBytes(value);
                return ByteStreamUtil.SetBytes(valueStep1, mUints);
            }
            else
            {
                // Formats other than n, x, d and HexNoPrefix leave no byte data and report failure.
                // GetField on such a Value would then find mUints null.
                mUints = null;
                return false;
            }
        }

        #endregion
    }  // end of class Value
}
