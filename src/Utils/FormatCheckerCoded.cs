/*
 * Checks a coded byte stream, which has no lead size field and no terminator, against the length
 * rules of an IConversion. Check stores the stream and resets the flag and result shared through
 * FormatCheckerCommon. It then lets the conversion dispatch to the matching Visit overload,
 * applies the BCD digit checks, and last looks the stream up in the conversion's range exclusions.
 * Each Visit sets mCheckWasOk, and a failing Visit also sets mConvResult.
 */
using System;

namespace Vector.Conversions.Utils
{
    using Conversions;
    using ByteStreams;

    internal class FormatCheckerCoded : FormatCheckerCommon, IConversionVisitor
    {
        /// <summary>
        /// Set by Check before dispatch and read by every Visit overload.
        /// </summary>
        private CodedByteStream mCodedStream;

        internal FormatCheckerCoded(IConversion conversion) : base(conversion)
        {
            mCodedStream = null;
        }

        public void Visit(IConversionFieldNoSizeInfo conversion)
        {
            CheckStream(conversion, mCodedStream);
        }

        public void Visit(IConversionFieldLengthKey conversion)
        {
            // A length-key field is cast and then checked against the same minimum and maximum
            // byte bounds as a field without size info.
            CheckStream((IConversionFieldNoSizeInfo)conversion, mCodedStream);
        }

        public void Visit(IConversionAtom conversion)
        {
            CheckStream(conversion, mCodedStream);
        }

        public void Visit(IConversionFieldTerminated conversion)
        {
            int strLen = mCodedStream.Length;
            // Bit lengths round up to whole bytes, and a bound that ends up as zero is not checked
            // at all.
            int minLen = (conversion.MinBitLength + 7) / 8;
            int maxLen = (conversion.MaxBitLength + 7) / 8;
            if (conversion.IsPaddingAllowed)
            {
                minLen = 0;   // no bytes required, SW will pad up to the expected value, but that padding byte will not exist for sure
            }
            if (minLen > 0)
            {
                // A UCS-2 terminator takes two bytes, so the minimum must be at least two before
                // the terminator can be subtracted. A one-byte minimum is rejected outright as a
                // processing failure.
                if (conversion.RawEncoding == Encoding.ucs2)
                {
                    if (minLen < 2)
                    {
                        InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                        mCheckWasOk = false;
                        return;
                    }
                    minLen -= 2;
                }
                else
                {
                    minLen--;     // required termination byte is removed when converted
                }
            }
            // Example: MinBitLength 40 and MaxBitLength 80, with a one-byte mandatory terminator,
            // give bounds of 4 and 9 bytes, so a 3-byte stream fails as too short. A MinBitLength
            // of 8 drops to 0 and so imposes no minimum.
            if (conversion.MayOmitTermination == false)
            {
                if (maxLen > 0)
                {
                    maxLen--;     // optional termination byte is removed when converted
                }
            }
            if (minLen != 0)
            {
                if (strLen < minLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
                    mCheckWasOk = false;
                    return;
                }
            }
            if (maxLen != 0)
            {
                if (strLen > maxLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
                    mCheckWasOk = false;
                    return;
                }
            }
            mCheckWasOk = true;
        }

        public void Visit(IConversionFieldLeadSize conversion)
        {
            int strLen = mCodedStream.Length;
            int minLen = (conversion.MinBitLength + 7) / 8;
            int maxLen = (conversion.MaxBitLength + 7) / 8;
            int leadSizeBits = conversion.LeadSizeBits;
            // The coded stream lacks the lead size field, so the field's byte count is added
            // before the bounds are compared. With LeadSizeBits 12 and 4 data bytes, the checked
            // length is 6.
            int actLen = strLen + ((leadSizeBits + 7) / 8);
            if (minLen != 0)
                if (actLen < minLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
                    mCheckWasOk = false;
                    return;
                }
            if (maxLen != 0)
                if (actLen > maxLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
                    mCheckWasOk = false;
                    return;
                }
            mCheckWasOk = true;
        }

        public Boolean Check(CodedByteStream coded, out ConvResult convResult)
        {
            mCodedStream = coded;
            mCheckWasOk = false;
            mConvResult = null;
            mConversion.Accept(this);
            // The BCD checks run even when the structural check failed. They can only clear
            // mCheckWasOk, so a passing stream keeps the verdict of the visit.
            if (mConversion.RawEncoding == Encoding.bcd || mConversion.RawEncoding == Encoding.bcd64)
            {
                CheckBcd(coded);
            }
            else if (mConversion.RawEncoding == Encoding.bcdu)
            {
                CheckBcdU(coded);
            }
            convResult = mConvResult;
            if (mCheckWasOk == false)
            {
                return false;
            }
            // check for range exclusion
            if (FormatChecker.Get.IsInRangeExclusion(mConversion,coded,out convResult))
            {
                return false;
            }
            // On success the caller receives no result object.
            convResult = null;
            return true;
        }
    }
}
