using Vector.Conversions.ByteStreams;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// Conversion field whose byte length is not encoded in the stream; only the configured minimum
    /// and maximum bit lengths bound it.
    /// </summary>
    public class ConversionFieldNoSizeInfo : ConversionField, IConversionFieldNoSizeInfo
    {
        #region IConversionField

        /// <summary>
        /// Gets the size info of a conversion field.
        /// </summary>
        /// <value>
        /// The size info of a conversion field.
        /// </value>
        public override SizeInfo SizeInfo
        {
            // Callers switch on this value to pick the matching As... accessor, so it must agree
            // with the override that returns this.
            get { return SizeInfo.None; }
        }

        /// <summary>
        /// Gets a reference to an <see cref="IConversionFieldNoSizeInfo"/> object
        /// if it does implement that interface.
        /// </summary>
        /// <value>
        /// The converted interface reference if successful;
        /// null otherwise.
        /// </value>
        public override IConversionFieldNoSizeInfo AsNoSizeInfo
        {
            get { return this; }
        }

        /// <summary>
        /// Add dispatcher method to visitor pattern (non-constant
        /// conversion field).
        /// </summary>
        /// <param name="visitor">
        /// Reference to the <see cref="IConversionVisitor"/> interface.
        /// </param>
        /// <seealso cref="IConversionVisitor"/>
        public override void Accept(IConversionVisitor visitor)
        {
            // Dispatches to the NoSizeInfo overload of Visit; derived classes override Accept so
            // the visitor sees their own type.
            visitor.Visit(this);
        }

        /// <summary>
        /// Converts the coded byte stream and retrieves a raw byte stream.
        /// </summary>
        /// <param name="coded">
        /// Coded byte stream to be converted.
        /// </param>
        /// <param name="stream">
        /// Destination raw byte stream.
        /// </param>
        /// <param name="convResult">
        /// Error object, if conversion fails.
        /// </param>
        /// <returns>
        /// True if conversion was successful; false otherwise.
        /// </returns>
        public override bool GetRawByteStream(CodedByteStream coded, out RawByteStream stream, out ConvResult convResult)
        {
            // Outputs are cleared first so every early return leaves stream null.
            stream = null;
            convResult = null;

            // bit length of coded representation
            int lengthOfCoded = coded.Length;

            // byte length of maximum bit length allowed
            int byteLengthMax = (MaxBitLength + 7)/8;

            // check if byte length of coded byte stream is greater than the
            // maximum byte length allowed
            if ((mMaxBitLength != 0) && (lengthOfCoded > byteLengthMax))
            {
                // A maximum of zero means no upper bound. Bit lengths round up to whole bytes,
                // e.g. MaxBitLength 12 gives (12+7)/8 = 2 bytes.
                return Utils.InternalUtils.Error(out convResult, Level.Error,
                    Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
            }

            // byte length of minimum bit length allowed
            int byteLengthMin = (MinBitLength + 7) / 8;

            // check if byte length of coded byte stream is smaller than
            // the minimum byte length allowed
            if (lengthOfCoded < byteLengthMin)
            {
                // With MinBitLength 0 the minimum is 0 bytes, so an empty stream passes this
                // check.
                return Utils.InternalUtils.Error(out convResult, Level.Error,
                    Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
            }

            // in case raw encoding is UCS-2 swap bytes if byte order is low-high
            // (convert to equivalent of high-low byte order)
            byte[] rawBytes = coded.GetBytes;
            // Only UCS-2 text in low-high order is swapped; every other encoding and high-low
            // UCS-2 pass through unchanged.
            if (!IsByteOrderHighLow && RawEncoding == Encoding.ucs2)
            {
                // check for conversion failure
                if ((lengthOfCoded % 2) != 0) // must be divisible by 2
                {
                    // An odd byte count cannot hold whole UCS-2 code units.
                    return Utils.InternalUtils.Error(out convResult, Level.Error,
                        Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                }

                // The swap works on the array obtained from the coded stream, and the raw stream
                // is then built from that same array.
                ByteArrUtil.Swab(rawBytes);
            }

            // return byte stream
            stream = new RawByteStream(rawBytes);

            // check raw value
            Utils.FormatCheckerRaw chk = new Utils.FormatCheckerRaw(this);
            // The length checks above only bound the size; the raw format checker makes the final
            // decision and sets convResult.
            return chk.Check(stream, out convResult);
        }

        /// <summary>
        /// Converts the raw byte stream and retrieves a coded byte stream.
        /// </summary>
        /// <param name="raw">
        /// Raw byte stream to be converted.
        /// </param>
        /// <param name="stream">
        /// Destination coded byte stream.
        /// </param>
        /// <param name="convResult">
        /// Error object, if conversion fails.
        /// </param>
        /// <returns>
        /// True if conversion was successful; false otherwise.
        /// </returns>
        public override bool GetCodedByteStream(RawByteStream raw, out CodedByteStream stream, out ConvResult convResult)
        {
            // Mirror of GetRawByteStream: same length bounds and UCS-2 swap, but no format check
            // on the result.
            stream = null;
            convResult = null;

            // byte length of raw byte stream
            int lengthOfRaw = raw.Length;

            // get raw bytes
            byte[] rawBytes = raw.GetBytes;

            // byte length of maximum bit length allowed
            int byteLengthMax = (MaxBitLength + 7)/8;

            // check byte length of raw byte stream (if maximum, i.e. absolute value given)
            if (MaxBitLength != 0 && lengthOfRaw > byteLengthMax)
            {
                // Same rule as the decoding side: a maximum of zero disables the upper bound.
                return Utils.InternalUtils.Error(out convResult, Level.Error,
                    Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
            }

            // byte length of minimum bit length allowed
            int byteLengthMin = (MinBitLength + 7)/8;

            // check byte length of raw byte stream
            if (lengthOfRaw < byteLengthMin)
            {
                return Utils.InternalUtils.Error(out convResult, Level.Error,
                    Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
            }

            // in case raw encoding is UCS-2 swap bytes if byte order is low-high
            // (convert to equivalent of high-low byte order)
            if (!IsByteOrderHighLow && RawEncoding == Encoding.ucs2)
            {
                // check conversion failure
                if ((lengthOfRaw%2) != 0) // must be divisible by 2
                {
                    return Utils.InternalUtils.Error(out convResult, Level.Error,
                        Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                }
                // Swapping again turns high-low data back into low-high order; applying the swap
                // twice restores the original.
                ByteArrUtil.Swab(rawBytes);
            }

            // return coded byte stream
            stream = new CodedByteStream(rawBytes, lengthOfRaw);

            // The coded length is lengthOfRaw bytes, taken before any swap; the swap keeps the
            // length the same.
            return true;
        }

        /// <summary>
        /// Pads the coded bit length the given padding char.
        /// </summary>
        /// <param name="paddingChar">
        /// Char to be used for padding;
        /// </param>
        /// <param name="symbolicString">
        /// String to be padded.
        /// </param>
        public override void PadCodedWithChar(char paddingChar, ref string symbolicString)
        {
            // padding work for ASCII, UCS-2 and UTF-8 encoding type in case it is
            // necessary
            Encoding encoding = RawEncoding;
            // Only text encodings are padded; for numeric encodings the string is left as it is.
            if (((encoding != Encoding.asc) && (encoding != Encoding.ucs2)) &&
                (encoding != Encoding.utf8))
            {
                return;
            }

            // Rounds up to whole bytes, e.g. MinBitLength 20 gives 3 characters. One character is
            // counted per byte, and per two bytes for UCS-2.
            int minByteLength = (MinBitLength + 7) / 8;
            if (encoding == Encoding.ucs2)
                minByteLength = (minByteLength + 1) / 2;

            int actualLength = symbolicString.Length;

            // check if padding is necessary
            if (actualLength < minByteLength)
            {
                // Pads only up to the minimum length; strings that are already long enough are
                // never shortened.
                int length = minByteLength - actualLength;

                // create padding
                string padString = new string(paddingChar, length);

                // append padding
                symbolicString += padString;
            }
        }
        #endregion
    }
} // namespace Vector.Conversions.Conversions
