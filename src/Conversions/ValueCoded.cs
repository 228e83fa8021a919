using System.Diagnostics;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// ValueCoded
    /// </summary>
    public class ValueCoded : Value
    {
        /// <summary>
        /// Null-character
        /// </summary>
        private const char NULL_CHAR = '\0';

        /// <summary>
        /// Bit length
        /// </summary>
        private readonly int mBitLength;

        /// <summary>
        /// Constructor
        /// Access is reduced as the construction only is possible by ValueFactory.
        /// </summary>
        /// <param name="encoding">CANdb++ mValueType</param>
        /// <param name="isField">If value is array or not</param>
        /// <param name="roundBehavior">Rounding behavior</param>
        /// <param name="bitLength">Bit length of the value</param>
        internal ValueCoded(Encoding encoding, bool isField, RoundBehavior roundBehavior, int bitLength)
            : base(encoding, isField, roundBehavior, DisplayFormat.d)
        {
            // Signed encodings need this width to place the sign bit; unsigned, BCD, float and
            // text encodings ignore it.
            mBitLength = bitLength;
        }

        /// <summary>
        /// ToCoded, depeding @ value format (field or atomic)
        /// </summary>
        /// <param name="coded">Coded value.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if conversion was successful else False.</returns>
        public bool ToCoded(out CodedByteStream coded, out ConvResult convResult)
        {
            // Whether the value is an array or a single value is fixed at construction, so this
            // choice is the same on every call.
            if (IsField)
            {
                return ToCodedField(out coded, out convResult);
            }

            return ToCodedAtom(out coded, out convResult);
        }

        /// <summary>
        /// Converts value in coded value.
        /// </summary>
        /// <param name="coded">Coded value.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if conversion was successful else False.</returns> 
        public bool ToCodedAtom(out CodedByteStream coded, out ConvResult convResult)
        {
            // local variables
            coded = null;
            // Stays false for an unknown encoding, which makes the method report an error instead
            // of returning a null stream as success.
            var result = false;

            // convert value in byte-stream acording to the CANdb++ mValueType
            switch (Encoding)
            {
                case Encoding.uns:
                    // Unsigned and unsigned-BCD encodings read the 32-bit unsigned slot, so the
                    // value must have been stored there.
                    result = mValues.mUnsignedInt.Convert(out coded);
                    break;

                case Encoding.sgn:
                    // The three 32-bit signed encodings differ only in how the sign is stored, and
                    // each one needs the bit length to find the sign bit.
                    result = mValues.mInt.Convert(out coded, mBitLength);
                    break;

                case Encoding.sgn1c:
                    result = mValues.mInt.Convert1C(out coded, mBitLength);
                    break;

                case Encoding.sgnSm:
                    result = mValues.mInt.ConvertSM(out coded, mBitLength);
                    break;

                case Encoding.bcd:
                    result = mValues.mUnsignedInt.ConvertBcd(out coded);
                    break;

                case Encoding.bcdu:
                    result = mValues.mUnsignedInt.ConvertBcdu(out coded);
                    break;

                case Encoding.uns64:
                    result = mValues.mUint64.Convert(out coded);
                    break;

                case Encoding.sgn64:
                    // Only the signed 64-bit encoding takes the bit length; the unsigned and BCD
                    // 64-bit encodings use the full stored value.
                    result = mValues.mInt64.Convert(out coded, mBitLength);
                    break;

                case Encoding.bcd64:
                    result = mValues.mUint64.ConvertBcd(out coded);
                    break;

                case Encoding.fp:
                    result = mValues.mFloat.Convert(out coded);
                    break;

                case Encoding.dbl:
                    result = mValues.mDouble.Convert(out coded);
                    break;

                case Encoding.utf8:
                    // Leading and trailing NUL characters are removed before encoding, so padding
                    // from an earlier decode is not written back into the stream.
                    result = mString.Trim(NULL_CHAR).Convert(out coded);
                    break;

                case Encoding.asc:
                    result = mString.Trim(NULL_CHAR).Convert(out coded);
                    break;

                case Encoding.ucs2:
                    result = mString.Trim(NULL_CHAR).ConvertW(out coded);
                    break;

                default:
                    Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }

            // do error handling
            if (!result)
            {
                // Every failure is reported the same way, whether the encoding is unknown or the
                // conversion itself failed.
                return InternalUtils.Error(out convResult,
                                   Level.Error,
                                   Validity.IncorrectInputFormat,
                                   ValidityDetail.ByteStreamProcessingFailure);
            }

            // return success
            convResult = null;
            // A null convResult together with true means success; callers check the return value,
            // not the result object.
            return true;
        }

        /// <summary>
        /// Converts value array in coded value.
        /// </summary>
        /// <param name="coded">Coded array.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if conversion was successful else False.</returns>
        public bool ToCodedField(out CodedByteStream coded, out ConvResult convResult)
        {
            // local variables
            coded = null;
            var result = false;

            // convert value in byte-stream acording to the CANdb++ mValueType
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // Integer arrays are held as raw bytes, so the four integer encodings copy
                    // them unchanged and apply no sign handling per element.
                    coded = new CodedByteStream(mUints.GetBytes, mUints.Length);
                    result = true;
                    break;

                case Encoding.bcdu:
                    ByteStream byteStreambcdu;

                    // The stored array holds decimal digits; they are packed into BCD here, and if
                    // packing fails the method returns the error.
                    if (ByteStreamUtil.ConvertDecFieldToBcdUField(mUints, out byteStreambcdu))
                    {
                        coded = new CodedByteStream(byteStreambcdu);
                        result = true;
                    }

                    break;

                case Encoding.bcd:
                    ByteStream byteStreambcd;

                    if (mUints.ConvertDecFieldToBcdField(out byteStreambcd))
                    {
                        coded = new CodedByteStream(byteStreambcd);
                        result = true;
                    }

                    break;

                case Encoding.utf8:
                    result = mString.Trim(NULL_CHAR).Convert(out coded);
                    break;

                case Encoding.asc:
                    result = mString.Trim(NULL_CHAR).Convert(out coded);
                    break;

                case Encoding.ucs2:
                    result = mString.Trim(NULL_CHAR).ConvertW(out coded);
                    break;

                // The floating-point and 64-bit encodings have no array form, so result stays
                // false and an error is returned.
                case Encoding.fp:
                    // currently not supproted
                    break;

                case Encoding.dbl:
                    // currently not supproted
                    break;

                case Encoding.uns64:
                    // currently not supproted
                    break;

                case Encoding.sgn64:
                    // currently not supproted
                    break;

                case Encoding.bcd64:
                    // currently not supproted
                    break;

                default:
                    Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }

            // do error handling
            if (!result)
            {
                return InternalUtils.Error(out convResult,
                                   Level.Error,
                                   Validity.IncorrectInputFormat,
                                   ValidityDetail.ByteStreamProcessingFailure);
            }

            // return success
            convResult = null;
            return true;
        }

        /// <summary>
        /// Calls FromCodedField / FromCodedAtom depending on IsField
        /// </summary>
        /// <param name="coded">Raw value stream.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if assignment was successful else False.</returns>
        public bool FromCoded(CodedByteStream coded, out ConvResult convResult)
        {
            // This mirrors ToCoded, so a value can be decoded and then encoded again through the
            // same path.
            if (IsField)
            {
                return FromCodedField(coded, out convResult);
            }

            return FromCodedAtom(coded, out convResult);
        }
        
        /// <summary>
        /// Assigns a value given as byte-stream to 
        /// the physical value - depending on the value type. The byte-stream is expected to be 
        /// indexed upon its least siginifacant byte. Byte-streams with index down on byte base 
        /// are automatically converted.
        /// </summary>
        /// <param name="coded">Raw value stream.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if assignment was successful else False.</returns> 
        public bool FromCodedAtom(CodedByteStream coded, out ConvResult convResult)
        {
            // local variables
            var result = false;

            // convert value acording to the CANdb++ mValueType
            switch (Encoding)
            {
                case Encoding.uns:
                    // The decoded value goes into the slot that ToCodedAtom later reads for the
                    // same encoding.
                    result = coded.Convert(out mValues.mUnsignedInt);
                    break;

                case Encoding.bcd:
                    // BCD input is validated first, so bytes with invalid digits give an error
                    // instead of a wrong number.
                    if (coded.IsValidBcd())
                    {
                        result = coded.ConvertBcd(out mValues.mUnsignedInt);
                    }
                    break;

                case Encoding.bcdu:
                    if (coded.IsValidBcdU())
                    {
                        result = coded.ConvertBcdu(out mValues.mUnsignedInt);
                    }
                    break;

                // The 64-bit BCD case uses the same validity check as 32-bit BCD; only the target
                // slot differs.
                case Encoding.bcd64:
                    if (coded.IsValidBcd())
                    {
                        result = coded.ConvertBcd(out mValues.mUint64);
                    }
                    break;

                case Encoding.sgn:
                    result = coded.Convert(out mValues.mInt, mBitLength);
                    break;

                case Encoding.sgn1c:
                    result = coded.Convert1C(out mValues.mInt, mBitLength);
                    break;

                case Encoding.sgnSm:
                    result = coded.ConvertSM(out mValues.mInt, mBitLength);
                    break;

                case Encoding.uns64:
                    result = coded.Convert(out mValues.mUint64);
                    break;

                case Encoding.sgn64:
                    result = coded.Convert(out mValues.mInt64, mBitLength);
                    break;

                case Encoding.fp:
                    result = coded.Convert(out mValues.mFloat);
                    break;

                case Encoding.dbl:
                    result = coded.Convert(out mValues.mDouble);
                    break;

                case Encoding.asc:
                case Encoding.utf8:
                    // A single decoded string keeps any NUL padding; only the array path below
                    // trims it.
                    result = coded.Convert(out mString);
                    break;

                case Encoding.ucs2:
                    result = coded.ConvertW(out mString);
                    break;

                default:
                    Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }

            // do error handling
            if (!result)
            {
                return InternalUtils.Error(out convResult,
                                   Level.Error,
                                   Validity.IncorrectInputFormat,
                                   ValidityDetail.ByteStreamProcessingFailure);
            }

            // return success
            convResult = null;
            return true;
        }

        /// <summary>
        /// Assigns an array of raw values to the physical value - depending on the
        /// value type. The byte-stream is expected to be 
        /// indexed upon its least siginifacant byte. Byte-streams with index down on byte base 
        /// are automatically converted.
        /// </summary>
        /// <param name="coded">Coded array.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if assignment was successful else False.</returns> 
        public bool FromCodedField(CodedByteStream coded, out ConvResult convResult)
        {
            // local variables
            var result = false;

            // convert value array acording to the CANdb++ mValueType
            switch (Encoding)
            {
                case Encoding.uns:
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    // The bytes are copied into a new stream, so the caller keeps ownership of the
                    // coded stream it passed in.
                    mUints = new ByteStream(coded);
                    result = true;
                    break;

                case Encoding.bcd:
                    if (coded.IsValidBcd())
                    {
                        // A valid BCD array is unpacked into one decimal digit per position, which
                        // ToCodedField can pack again.
                        result = coded.ConvertBcdFieldToDecField(out mUints);
                    }
                    break;

                case Encoding.bcdu:
                    if (coded.IsValidBcdU())
                    {
                        result = coded.ConvertBcdUFieldToDecField(out mUints);
                    }
                    break;

                case Encoding.asc:
                case Encoding.utf8:
                    result = coded.Convert(out mString);
                    // NUL padding is trimmed only after a successful decode, so mString is never
                    // trimmed on a failed read.
                    if (result) mString = mString.Trim(NULL_CHAR);
                    break;

                case Encoding.ucs2:
                    result = coded.ConvertW(out mString);
                    if (result) mString = mString.Trim(NULL_CHAR);
                    break;

                case Encoding.fp:
                    // currently not supproted
                    break;

                case Encoding.dbl:
                    // currently not supproted
                    break;

                case Encoding.uns64:
                    // currently not supproted
                    break;

                case Encoding.sgn64:
                    // currently not supproted
                    break;

                case Encoding.bcd64:
                    // currently not supproted
                    break;

                default:
                    Trace.TraceError("Unknown encoding / Encoding not set");
                    break;
            }

            // do error handling
            if (!result)
            {
                // The floating-point and 64-bit array encodings, and unknown encodings, always end
                // here with an error.
                return InternalUtils.Error(out convResult,
                                   Level.Error,
                                   Validity.IncorrectInputFormat,
                                   ValidityDetail.ByteStreamProcessingFailure);
            }

            // return success
            convResult = null;
            return true;
        }
    }
}
