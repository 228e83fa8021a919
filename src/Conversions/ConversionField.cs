/*
 * Implements field conversions whose length varies between MinBitLength and MaxBitLength, plus one
 * kind that stores the length of its text as a prefix in the raw stream. ConversionField caps both
 * bounds at 524288 bits, returns itself from AsField and leaves SizeInfo to subclasses.
 * ConversionFieldLeadSize adds the prefix on the way to raw and strips it on the way back. It
 * swaps the bytes of UCS-2 text when the byte order is low-high, and pads short texts up to the
 * minimum length before encoding.
 */
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Intervals;
using Vector.Conversions.Utils;
namespace Vector.Conversions.Conversions
{
    #region " Base Field Conversion class " 

    /// <summary>
    ///  Base class of the field conversions, overriding portions of the Conversion interface
    /// </summary>
    public abstract class ConversionField : Conversion, IConversionField
    {
        #region " Construction "

        public ConversionField()
        {
            mMinBitLength = 0;
            mMaxBitLength = 0;
        }

        #endregion

        #region [Protected members override from Conversion] 
        /// <summary>
        /// The base field does not visit; ConversionFieldLeadSize overrides this.
        /// </summary>
        public override void Accept(Conversions.IConversionVisitor visitor)
        {
        }
        public override void PadCodedWithChar(char paddingChar, ref string symbolicString)
        {
            
        }
        #endregion 

        #region [IConversionApply conformance] 

        /// <summary>
        /// Here BitLength is a plain property, not linked to the bounds as in ConversionAtom.
        /// </summary>
        public override int BitLength { get; set; }

        public override int MinBitLength 
        { 
            get { return mMinBitLength; }
            // Values over 524288 bits are capped; lower values, negative ones included, are stored
            // as given.
            set { mMinBitLength = (value > 524288) ? 524288 : value;} 
        }

        public override int MaxBitLength 
        { 
            get { return mMaxBitLength; }
            set { mMaxBitLength = (value > 524288) ? 524288 : value; }
        }

        #endregion

        #region [IConversionGetField conformance] 
        public abstract SizeInfo SizeInfo { get; }
        #endregion

        #region [IConversionGetIConversionField conformance] 

        public override IConversionField AsField { get { return this; } }

        #endregion

        #region [Member variables] 

        protected int mMinBitLength;
        protected int mMaxBitLength;

        #endregion
    }

    #endregion

    #region " Lead length field conversion" 
/// <summary>
/// Extends Conversion overriding portions
/// </summary>
    public class ConversionFieldLeadSize : ConversionField, IConversionFieldLeadSize
    {
        /// <summary>
        /// Constructor with the number of bits for the lead length
        /// </summary>
        /// <param name="leadSizeBits">Number of bits used by the Conversion</param>
        public ConversionFieldLeadSize(int leadSizeBits)
        {
            // LeadSizeBits is fixed after construction. Byte counts round it up, so 12 bits give a
            // 2-byte prefix.
            LeadSizeBits = leadSizeBits;
        }

        /// <summary>
        /// The number of bits used by the conversion.
        /// </summary>
        public int LeadSizeBits { get; private set; }

        #region [IConversionGetField conformance] 

        public override SizeInfo SizeInfo
        {
            get { return Conversions.SizeInfo.LeadingLengthInfo; }
        }


        #endregion

        #region [IConversionGetIConversionFieldLeadSize conformance] 

        public override IConversionFieldLeadSize AsLeadSize { get { return this; } }

        #endregion

        public override void Accept(Conversions.IConversionVisitor visitor)
        {
            visitor.Visit(this);
        }
        #region [IConversionGetRaw conformance] 

        /// <summary>
        /// Gets the raw from coded.
        /// The leading bytes are always part of the result with this type of field definition
        /// is any event
        /// </summary>
        public override bool GetRawByteStream(CodedByteStream coded, out RawByteStream stream, out ConvResult convResult)
        {
            // The bytes are swapped before the prefix is added, so only text bytes are affected.
            // An odd byte count cannot form UCS-2 pairs and fails.
            stream = new RawByteStream(coded.GetBytes);
            if (!IsByteOrderHighLow && RawEncoding == Encoding.ucs2)
            {
                int len = stream.Length;
                if (len % 2 != 0)
                    return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                if (len != 0)
                {
                    byte[] rawBytes = stream.GetBytes;
                    ByteArrUtil.Swab(rawBytes);
                    stream.SetBytes(rawBytes);
                }
            }
            // On failure the stream is cleared, so the caller gets an empty stream.
            if(!AddLeadSizeInfo(ref stream, out convResult))
            {
                stream.Clear();
                return false;
            }
            // The format check sees the full raw stream, prefix included.
            var formatCheckerRaw = new FormatCheckerRaw(this);
            return formatCheckerRaw.Check(stream, out convResult);
        }

        #endregion

        #region [IConversionGetCoded conformance] 

        public override bool GetCodedByteStream(RawByteStream raw, out CodedByteStream stream, out ConvResult convResult)
        {
            stream = new CodedByteStream(raw.GetBytes, raw.Length);
            // Fails and clears the stream when the stream is shorter than the prefix.
            if (!RemoveLeadSizeInfo (ref stream, out convResult))
            {
                stream.Clear();
                return false;
            }
            // The prefix is removed first, so the swap covers only the text bytes. An odd
            // remainder fails.
            if (!IsByteOrderHighLow && RawEncoding == Encoding.ucs2)
            {
                if (stream.Length % 2 != 0)
                {
                    stream.Clear();
                    return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                }
                byte[] coded = stream.GetBytes;
                ByteArrUtil.Swab(coded);
                stream.SetBytes(coded);
            }
            return true;
        }

        #endregion

        public override void PadCodedWithChar(char paddingChar, ref string symbolicString)
        {
            Encoding encoding = this.RawEncoding;
            if (encoding != Encoding.asc && encoding != Encoding.ucs2 && encoding != Encoding.utf8)
                return;
            // The minimum length is counted in bytes, with the prefix bytes taken off, and the
            // text is measured in characters of one byte, or two for UCS-2. For example,
            // MinBitLength 80 and LeadSizeBits 16 give 10 - 2 = 8 characters.
            int minByteLength = (MinBitLength + 7) / 8;
            int leadLenByteLength = (LeadSizeBits + 7) / 8;
            if (minByteLength < leadLenByteLength)
                return;
            // do padding
            minByteLength -= leadLenByteLength;
            if (encoding == Encoding.ucs2)
                minByteLength = (minByteLength + 1) / 2;

            int symbLength = symbolicString.Length;
            if (symbLength < minByteLength)
            {
                int numPadding = minByteLength - symbLength;
                string padding = new string(paddingChar, numPadding);
                // Padding goes at the end; text already at or above the minimum is left as it is.
                symbolicString += padding;
            }
        }
        #region [private methods] 

        private bool RemoveLeadSizeInfo(ref CodedByteStream result, out ConvResult convResult)
        {
            convResult = null;
            int fullLength = result.Length;
            int leadingByteLength = (LeadSizeBits + 7) / 8;

            // Only the prefix size is checked. The prefix value is not read, and the text is all
            // the bytes after it; with LeadSizeBits 8, a 6-byte stream keeps its last 5 bytes.
            if (fullLength < leadingByteLength)
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.LeadingLengthInfoInvalid);

            int newLength = fullLength - leadingByteLength;
            result.Crop(leadingByteLength, newLength);
            
            return true;
        }

        private bool AddLeadSizeInfo(ref RawByteStream result, out ConvResult convResult)
        {
            convResult = null;
            // The length counted is the text's byte count after any swap, not including the
            // prefix.
            int fullLength = result.Length;
            int leadingByteLength = (LeadSizeBits + 7) / 8;
            
            CodedByteStream leadLength;
            // The length is first rendered as a 32-bit stream and then cropped to its last
            // leadingByteLength bytes; for an 8-bit prefix, 1 byte is kept from offset 3. The text
            // is then appended behind it.
            if(!ByteStreamUtil.Convert(fullLength, out leadLength, 32))
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);

            int leadingLength = leadLength.Length;
            int trunkOrigin = leadingLength - leadingByteLength;
            leadLength.Crop (trunkOrigin, leadingByteLength);
            
            leadLength.Append(result);

            result.SetBytes (leadLength.GetBytes);

            return true;
        }

        #endregion 
    }
    #endregion
}
