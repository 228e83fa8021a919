/*
 * Checks a raw byte stream, which still carries a lead size field or terminator, against an
 * IConversion. Check stores the stream, resets the shared state and dispatches to a Visit
 * overload. Only when that visit passed does it run the BCD or signed-integer checks. The field
 * visitors replace mRawStream with a cropped stream that holds only the payload, so the encoding
 * checks never see the size field or terminator. CheckTermination and FindTerminationPosition are
 * also usable as public static helpers.
 */
using System;

namespace Vector.Conversions.Utils
{
    using Vector.Conversions.ByteStreams;
    using Vector.Conversions.Conversions;

    internal class FormatCheckerRaw : FormatCheckerCommon, IConversionVisitor
    {
        /// <summary>
        /// Set by Check. The terminated and lead-size visitors swap in a new, cropped stream.
        /// </summary>
        private RawByteStream mRawStream;

        public FormatCheckerRaw(IConversion conversion) : base(conversion)
        {
            mRawStream = null;
        }

        public void Visit(IConversionAtom conversion)
        {
            CheckStream(conversion, mRawStream);
        }

        public void Visit(IConversionFieldNoSizeInfo conversion)
        {
            CheckStream(conversion, mRawStream);
        }

        public void Visit(IConversionFieldLengthKey conversion)
        {
            CheckStream((IConversionFieldNoSizeInfo)conversion, mRawStream);
        }

        public void Visit(IConversionFieldTerminated conversion)
        {
            int strLen = mRawStream.Length;
            int minLen = (conversion.MinBitLength + 7) / 8;
            int maxLen = (conversion.MaxBitLength + 7) / 8;
            // Unlike in the coded checker, these bounds apply to the full raw length, including
            // the terminator and any padding.
            if (minLen != 0)
                if (strLen < minLen)
              {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
                    mCheckWasOk = false;
                    return;
                }
            if (maxLen != 0)
                if (strLen > maxLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
                    mCheckWasOk = false;
                    return;
                }
            // The terminator must be present unless it may be omitted, and it must end the stream
            // unless padding is allowed.
            mCheckWasOk = CheckTermination(conversion, mRawStream, ref mConvResult);
            // The encoding checks read only the bytes before the terminator.
            int foundPos;
            // When no terminator is present, which MayOmitTermination permits, nothing is cropped.
            // When padding is allowed, cropping at the first terminator also removes the padding.
            if (mCheckWasOk && FindTerminationPosition(conversion, mRawStream, out foundPos))
            {
                mRawStream = new RawByteStream(mRawStream);
                mRawStream.Crop(0, foundPos);
            }
        }

        public void Visit(IConversionFieldLeadSize conversion)
        {
            int strLen = mRawStream.Length;
            int minLen = (conversion.MinBitLength + 7) / 8;
            int maxLen = (conversion.MaxBitLength + 7) / 8;
            if (minLen != 0)
                if (strLen < minLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
                    mCheckWasOk = false;
                    return;
                }
            if (maxLen != 0)
                if (strLen > maxLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
                    mCheckWasOk = false;
                    return;
                }
            CodedByteStream leadingByteStream = new CodedByteStream(mRawStream.GetBytes);
            int leadSizeBits = conversion.LeadSizeBits;
            // The size field is cut from the leading bytes, starting at bit (LeadSizeBits - 1) %
            // 8. A 12-bit field gives start bit 3 and occupies 2 bytes.
            int startPos = (leadSizeBits - 1) % 8;
            if (ByteStreamUtil.SubByteStream(leadingByteStream, 0, startPos, leadSizeBits) == false)
            {
                InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.LeadingLengthInfoInvalid);
                mCheckWasOk = false;
                return;
            }
            uint npreceeding;
            if (ByteStreamUtil.Convert(leadingByteStream, out npreceeding) == false)
            {
                InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.LeadingLengthInfoInvalid);
                mCheckWasOk = false;
                return;
            }
            int nLeadingBytes = (leadSizeBits + 7) / 8;
            // The field counts the bytes that follow it. With an 8-bit field holding 3, the stream
            // must be exactly 4 bytes long.
            if (strLen != (npreceeding + nLeadingBytes))
            {
                InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.LeadingLengthInfoInvalid);
                mCheckWasOk = false;
                return;
            }
            // The encoding checks read only the counted bytes after the size field.
            mRawStream = new RawByteStream(mRawStream);
            // Keeps the npreceeding bytes that follow the size field.
            mRawStream.Crop(nLeadingBytes, (int)npreceeding);
            mCheckWasOk = true;
        }

        public Boolean Check(RawByteStream raw, out ConvResult convResult)
        {
            mRawStream = raw;
            mCheckWasOk = false;
            mConvResult = null;
            mConversion.Accept(this);
            // Encoding checks run only when the structural check passed, unlike the coded checker;
            // they read the stream without a field's size field or terminator.
            if (mCheckWasOk)
            {
                // Signed encodings go to CheckInt, which needs mCheckWasOk to be true on entry;
                // the surrounding test guarantees this.
                switch (mConversion.RawEncoding)
                {
                    case Encoding.bcd:
                    case Encoding.bcd64:
                        CheckBcd(mRawStream);
                        break;
                    case Encoding.bcdu:
                        CheckBcdU(mRawStream);
                        break;
                    case Encoding.sgn:
                    case Encoding.sgn1c:
                    case Encoding.sgnSm:
                    case Encoding.sgn64:
                        CheckInt(mRawStream);
                        break;
                }
            }
            convResult = mConvResult;
            return mCheckWasOk;
        }

        /// <summary>
        /// Returns true when the terminator rules hold. On failure it writes to convResult through
        /// InternalUtils.Error and returns that call's result. A missing terminator is allowed only
        /// when MayOmitTermination is set, and bytes after the terminator only when
        /// IsPaddingAllowed is set.
        /// </summary>
        public static Boolean CheckTermination(IConversionFieldTerminated conversion, RawByteStream raw, ref ConvResult convResult)
        {
            int foundPos;
            if (FindTerminationPosition(conversion, raw, out foundPos) == false)
            {
                if (conversion.MayOmitTermination)
                {
                    return true;
                }
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.ZeroTermMissing);
            }
            if (conversion.IsPaddingAllowed)
            {
                return true;
            }
            if (IsPadded(conversion, foundPos, raw))
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.ZeroTermTooEarly);
            }
            return true;
        }

        /// <summary>
        /// Finds the first terminator and gives its byte offset, or -1 when there is none, for
        /// example in an empty stream. For UCS-2 it scans two-byte aligned pairs whose bytes both
        /// equal the symbol, and an odd-length stream yields no position at all.
        /// </summary>
        public static Boolean FindTerminationPosition(IConversionFieldTerminated conversion, RawByteStream raw, out int termBytePos)
        {
            termBytePos = -1;
            byte[] vRaw = raw.GetBytes;
            int strLen = raw.Length;
            byte terminationSymbol = conversion.TerminationSymbol;
            if (conversion.RawEncoding != Encoding.ucs2)
            {
                termBytePos = Array.IndexOf(vRaw, terminationSymbol);
                return termBytePos >= 0;
            }
            else
            {
                if ((strLen % 2) != 0)
                {
                    return false;
                }
                // Example: bytes 41 00 00 00 with symbol 0 skip the pair at offset 0 and return 2.
                // The 00 at offset 1 is ignored because it is not aligned.
                for (int i = 0; i < strLen; i += 2)
                {
                    if (vRaw[i] == terminationSymbol && vRaw[i + 1] == terminationSymbol)
                    {
                        termBytePos = i;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Tells whether bytes follow the terminator, which must be the last byte, or the last two
        /// bytes for UCS-2. A 6-byte UCS-2 stream with its terminator at offset 2 counts as padded.
        /// </summary>
        private static Boolean IsPadded(IConversionFieldTerminated conversion, int foundPos, RawByteStream raw)
        {
            int strLen = raw.Length;
            if (conversion.RawEncoding != Encoding.ucs2)
            {
                return (foundPos != (strLen - 1));
            }
            else
            {
                if (strLen < 2)
                {
                    return true;
                }
                return (foundPos != (strLen - 2));
            }
        }

    }
}
