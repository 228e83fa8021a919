using System;

using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
    /// <summary>
    /// Represents an interval with a unique value (an interval of radius 0). The interval is only defined by the physical value.
    /// </summary>
    public class I2PIntervalValue : I2PInterval, II2PIntervalValue
    {
        /// <summary>
        /// The single stored physical value. Every GetPhysicalValue overload reads it, and every
        /// GetCodedByteStream overload compares its input against it.
        /// </summary>
        private readonly ValuePhys mPhysValue;

        /// <summary>
        /// Initializes a new instance with the indicated conversion and number.
        /// </summary>
        /// <param name="conversion">Conversion for whom we define the value.</param>
        /// <param name="number">Value.</param>
        public I2PIntervalValue(IConversionAtom conversion, uint number)
            : base(conversion)
        {
            Encoding encoding = conversion.PhysicalEncoding;
            DisplayFormat dformat = conversion.DisplayFormat;
            // The ValuePhys takes the encoding and display format from the conversion, so later
            // reads and text output follow the conversion's physical type rather than the
            // constructor argument's type.
            mPhysValue = new ValuePhys(encoding, false, RoundBehavior.AlwaysRoundUnsignedInts, dformat);
            mPhysValue.Set(number);
        }

        /// <summary>
        /// Initializes a new instance with the indicated conversion and number.
        /// </summary>
        /// <param name="conversion">Conversion for whom we define the value.</param>
        /// <param name="number">Value.</param>
        public I2PIntervalValue(IConversionAtom conversion, int number)
            : base(conversion)
        {
            Encoding encoding = conversion.PhysicalEncoding;
            DisplayFormat dformat = conversion.DisplayFormat;
            mPhysValue = new ValuePhys(encoding, false, RoundBehavior.AlwaysRoundUnsignedInts, dformat);
            mPhysValue.Set(number);
        }

        /// <summary>
        /// Initializes a new instance with the indicated conversion and number.
        /// </summary>
        /// <param name="conversion">Conversion for whom we define the value.</param>
        /// <param name="number">Value.</param>
        public I2PIntervalValue(IConversionAtom conversion, float number)
            : base(conversion)
        {
            // The float and double constructors also copy the conversion's precision. The integer
            // constructors leave the ValuePhys default in place.
            Encoding encoding = conversion.PhysicalEncoding;
            DisplayFormat dformat = conversion.DisplayFormat;
            int precision = conversion.Precision;
            mPhysValue = new ValuePhys(encoding, false, RoundBehavior.AlwaysRoundUnsignedInts, dformat);
            mPhysValue.Set(number);
            // Precision is assigned after Set, so it applies to the value that is already stored.
            mPhysValue.Precision = precision;
        }

        /// <summary>
        /// Initializes a new instance with the indicated conversion and number.
        /// </summary>
        /// <param name="conversion">Conversion for whom we define the value.</param>
        /// <param name="number">Value.</param>
        public I2PIntervalValue(IConversionAtom conversion, double number)
            : base(conversion)
        {
            Encoding encoding = conversion.PhysicalEncoding;
            DisplayFormat dformat = conversion.DisplayFormat;
            int precision = conversion.Precision;
            mPhysValue = new ValuePhys(encoding, false, RoundBehavior.AlwaysRoundUnsignedInts, dformat);
            mPhysValue.Set(number);
            mPhysValue.Precision = precision;
        }

        /// <summary>
        /// First data (physical value).
        /// </summary>
        public double Value
        {
            get
            {
                double val;
                // When the stored value cannot be read as a double, double.MaxValue is returned
                // instead of an error, so a caller cannot tell it apart from a real maximum.
                if (!mPhysValue.Get(out val)) val = double.MaxValue;
                return val;
            }
        }

        #region IInterval Members
        /// <summary>
        /// <see cref="IInterval.Accept"/>.
        /// </summary>
        public override void Accept(IIntervalVisitor visitor)
        {
            visitor.Visit((II2PIntervalValue)this);
        }
        #endregion

        #region II2PInterval Members

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out string,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
        {
            // The coded stream is ignored. This interval holds exactly one value, so every input
            // maps to the same physical value and text.
            return mPhysValue.ToString(out symb, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out uint,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
        {
            return mPhysValue.Get(out value, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out int,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
        {
            return mPhysValue.Get(out value, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out ulong,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
        {
            return mPhysValue.Get(out value, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out long,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
        {
            return mPhysValue.Get(out value, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out float,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
        {
            return mPhysValue.Get(out value, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetPhysicalValue(CodedByteStream,out double,out ConvResult)"/>.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
        {
            return mPhysValue.Get(out value, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(string,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>No special check is conducted on the validity of the input parameter.</remarks>
        public override bool GetCodedByteStream(string value, out CodedByteStream coded, out ConvResult convResult)
        {
            // Both outputs start as null. A plain mismatch returns false while leaving convResult
            // null, so false with no result means "not this value" rather than a failure.
            coded = null;
            convResult = null;

            /// Convert the input value to the type of the physical encoding.
            bool ok = false;
            bool isEqual = false;
            // The text is parsed with the conversion's physical encoding, while ValueIsEqual
            // switches on mPhysValue.Encoding. Both come from the same conversion in every
            // constructor.
            switch (Conversion.PhysicalEncoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    uint valueUInt, iValueUInt;
                    // The branch counts as handled only when both the text parses and the stored
                    // value reads in that type. Otherwise ok stays false and the format error
                    // below replaces any convResult that Get set.
                    if (StringUtil.Convert(value, out valueUInt) && mPhysValue.Get(out iValueUInt, out convResult))
                    {
                        isEqual = (iValueUInt == valueUInt);
                        ok = true;
                    }
                    break;
                case Encoding.uns64:
                case Encoding.bcd64:
                    ulong valueULng, iValueULng;
                    if (StringUtil.Convert(value, out valueULng) && mPhysValue.Get(out iValueULng, out convResult))
                    {
                        isEqual = (iValueULng == valueULng);
                        ok = true;
                    }
                    break;
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    int valueInt, iValueInt;
                    if (StringUtil.Convert(value, out valueInt) && mPhysValue.Get(out iValueInt, out convResult))
                    {
                        isEqual = (iValueInt == valueInt);
                        ok = true;
                    }
                    break;
                case Encoding.sgn64:
                    long valueLng, iValueLng;
                    if (StringUtil.Convert(value, out valueLng) && mPhysValue.Get(out iValueLng, out convResult))
                    {
                        isEqual = (iValueLng == valueLng);
                        ok = true;
                    }
                    break;
                case Encoding.fp:
                    float valueFlt, iValueFlt;
                    if (StringUtil.Convert(value, out valueFlt) && mPhysValue.Get(out iValueFlt, out convResult))
                    {
                        // The float and double cases accept a difference below 1e-10 as equal. The
                        // integer cases compare exactly.
                        isEqual = (Math.Abs(iValueFlt - valueFlt) < 1e-10);
                        ok = true;
                    }
                    break;
                case Encoding.dbl:
                    double valueDbl, iValueDbl;
                    if (StringUtil.Convert(value, out valueDbl) && mPhysValue.Get(out iValueDbl, out convResult))
                    {
                        isEqual = (Math.Abs(iValueDbl - valueDbl) < 1e-10);
                        ok = true;
                    }
                    break;
            }
            // Also reached for any encoding that has no case above, so such an interval always
            // reports an input format error for text.
            if (!ok)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
            }

            /// Is the value equal to the input?
            if (!isEqual) return false;
            return GetCodedByteStream(out coded, out convResult);
        }

        /// <summary>
        /// Computes the coded byte stream of the matched value for the text and numeric overloads.
        /// </summary>
        private bool GetCodedByteStream(out CodedByteStream coded, out ConvResult convResult)
        {
            coded = null;
            convResult = null;

            // A precomputed inverse takes priority. The value finder only runs when none is set.
            if (InverseValue != null)
            {
                coded = InverseValue;
                return true;
            }

            // Without an inverse, a defined lower limit means the coded bytes must be searched
            // for. ValidValueFinder receives this interval and fills coded and convResult itself.
            if (LowerLimit != null)
            {
                ValidValueFinder valueFinder = new ValidValueFinder();
                return valueFinder.FindValue(Conversion, (II2PInterval)this, out coded, out convResult);
            }

            // When there is neither an inverse nor a lower limit, no coded form can be produced
            // for this value.
            return InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.InverseComputationNotAllowed);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(uint,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
        {
            // Every numeric overload funnels through one double-based helper, which ends as the
            // text path does.
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(ulong,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
        {
            // The ulong is widened to double before the comparison. Above 2^53 the conversion
            // rounds, so for example 2^53 + 1 arrives as 2^53.
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(long,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(int,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(float,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        /// <summary>
        /// <see cref="II2PInterval.GetCodedByteStream(double,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }
        #endregion

        /// <summary>
        /// The helper returns false with both outputs null on a mismatch, and on a match the
        /// coded byte stream that the text path computes.
        /// </summary>
        private bool GetCodedByteStream_T(double value, out CodedByteStream coded, out ConvResult convResult)
        {
            coded = null;
            convResult = null;

            /// Check whether the value is equal to the input value.
            if (!ValueIsEqual(value)) return false;
            return GetCodedByteStream(out coded, out convResult);
        }

        /// <summary>
        /// This compares the input with the stored value in the storage type of the encoding.
        /// Encodings that are not listed always compare as unequal, so for them the numeric
        /// GetCodedByteStream overloads always return false.
        /// </summary>
        private bool ValueIsEqual(double iValue)
        {
            switch (mPhysValue.Encoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    uint iValueUInt;
                    // The cast to uint drops the fraction, so an input of 3.7 matches a stored 3.
                    return (mPhysValue.Get(out iValueUInt) && (iValueUInt == (uint)iValue));
                case Encoding.uns64:
                case Encoding.bcd64:
                    ulong iValueULng;
                    return (mPhysValue.Get(out iValueULng) && (iValueULng == (ulong)iValue));
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    int iValueInt;
                    // The cast to int drops the fraction toward zero, so an input of -2.9 matches
                    // a stored -2.
                    return (mPhysValue.Get(out iValueInt) && (iValueInt == (int)iValue));
                case Encoding.sgn64:
                    long iValueLng;
                    return (mPhysValue.Get(out iValueLng) && (iValueLng == (long)iValue));
                case Encoding.fp:
                    float iValueFlt;
                    // The input is narrowed to float first, so it is compared at float precision.
                    // For example, 0.1 as a double becomes the float nearest 0.1, which then
                    // matches a stored float 0.1.
                    return (mPhysValue.Get(out iValueFlt) && (Math.Abs(iValueFlt - (float)iValue) < 1e-10));
                case Encoding.dbl:
                    double iValueDbl;
                    return (mPhysValue.Get(out iValueDbl) && (Math.Abs(iValueDbl - iValue) < 1e-10));
                default:
                    return false;
            }
        }
    }
}
