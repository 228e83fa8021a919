using Vector.Conversions.ByteStreams;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// Conversion field whose text ends at TerminationSymbol. The coded form never keeps the
    /// terminator; the raw form has it added back.
    /// </summary>
    public class ConversionFieldTerminated : ConversionField, IConversionFieldTerminated
    {
        #region constructors

        /// <summary>
        /// Default constructor for a new terminated conversion field object.
        /// </summary>
        /// <param name="isPaddingAllowed">
        /// True: minimum length is maximum length and maximum length is not an absolute value l,
        /// false otherwise.
        /// </param>
        /// <param name="mayOmitTermination">
        /// True: The termination symbol may need to be added to raw representation as it is omitted in the coded representation
        /// false otherwise.
        /// </param>
        /// <param name="terminationSymbol">
        /// The byte value of the termination symbol.
        /// </param>
        public ConversionFieldTerminated(bool isPaddingAllowed, bool mayOmitTermination, byte terminationSymbol)
        {
            // All three flags are fixed at construction; their setters are private.
            IsPaddingAllowed = isPaddingAllowed;
            MayOmitTermination = mayOmitTermination;
            TerminationSymbol = terminationSymbol;
        }
        #endregion

        #region IConversionFieldTerminated methods

        /// <summary>
        /// Gets flag which indicates whether the termination symbol may be omitted or not.
        /// </summary>
        /// <value>
        /// True: The termination symbol may be omitted;
        /// false otherwise.
        /// </value>
        /// <remarks>
        /// This flag also influences behavior of the GetCodedByteStream methods because they behave slightly different
        /// depending on the value. A terminated conversion field usually has a minimum length, a maximum length and a flag
        /// which indicates whether the string shall be padded to its maximum length with formal "padding characters" in
        /// the coded byte stream.
        /// </remarks>
        public bool MayOmitTermination
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets flag which indicates whether the rest of the field shall be padded with formal "padding bytes" or not.
        /// </summary>
        /// <value>
        /// True:  The rest of the field shall be padded with formal "padding bytes";
        /// false otherwise.
        /// </value>
        /// <remarks>
        /// This flag also influences behavior of the GetCodedByteStream methods because they behave slightly different
        /// depending on the value.
        /// </remarks>
        public bool IsPaddingAllowed
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the byte value of the termination symbol.
        /// </summary>
        /// <value>
        /// Byte value of the termination symbol.
        /// </value>
        public byte TerminationSymbol
        {
            get;
            private set;
        }
        #endregion

        #region IConversionField methods
        /// <summary>
        /// Gets the size info of a conversion field.
        /// </summary>
        /// <value>
        /// The size info of a conversion field.
        /// </value>
        public override SizeInfo SizeInfo
        {
            get { return SizeInfo.Terminated; }
        }

        /// <summary>
        /// Returns this so callers can reach the terminated-field members after checking SizeInfo.
        /// </summary>
        public override IConversionFieldTerminated AsTerminated
        {
            get { return this; }
        }

        public override void Accept(IConversionVisitor visitor)
        {
            // Dispatches to the Terminated overload of Visit.
            visitor.Visit(this);
        }
        #endregion

        #region IConversionField methods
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
            // add termination symbol if missing
            stream = new RawByteStream(coded.GetBytes);
            // The length checks and appending the terminator happen before the byte swap, so any
            // terminator bytes added here are swapped too.
            if (!AddTermination(stream, out convResult))
            {
                return false;
            }

            // in case raw encoding is UCS-2, byte order is low-high and byte length is 2
            // swap bytes (convert to high-low byte order)
            if (!IsByteOrderHighLow && RawEncoding == Encoding.ucs2)
            {
                // The length is taken after the terminator was appended; for UCS-2, AddTermination
                // adds two bytes so an even length stays even.
                int byteLength = stream.Length;
                // check for conversion failure
                if ((byteLength%2) != 0) // must be divisible by 2
                {
                    return Utils.InternalUtils.Error(out convResult, Level.Error,
                        Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                }

                // The swap works on a copy of the bytes, which then replaces the stream's content.
                byte[] rawBytes = stream.GetBytes;
                ByteArrUtil.Swab(rawBytes);
                stream.SetBytes(rawBytes);
            }

            // check raw value
            Utils.FormatCheckerRaw chk = new Utils.FormatCheckerRaw(this);
            // The final format check decides success and fills convResult.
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
            // check raw value
            Utils.FormatCheckerRaw chk = new Utils.FormatCheckerRaw(this);
            // The raw value is validated before anything is cut off, so a malformed terminator is
            // reported rather than hidden.
            if (!chk.Check(raw, out convResult))
            {
                stream = null;
                return false;
            }
            // raw values must have passed checks before this building process can be continued

            // copy raw values to local byte array
            stream = new CodedByteStream(raw.GetBytes, raw.Length);

            // find index of termination symbol
            int indexOfTerminator;
            // The terminator position is searched in the original raw stream; that index is then
            // applied to the copied coded stream.
            bool isTerminatorFound = Utils.FormatCheckerRaw.FindTerminationPosition(this, raw, out indexOfTerminator);

            // discard termination symbol and anything behind that
            if (isTerminatorFound)
            {
                // A terminator in the first position means empty text; Clear is used because
                // cropping to zero length is avoided here.
                if (indexOfTerminator == 0)
                {
                    // An empty coded stream then skips the swap below, because of the byteLength
                    // != 0 check.
                    stream.Clear();
                }
                else
                {
                    // cut rest of array
                    stream.Crop(0, indexOfTerminator);
                }
            }

            // in case raw encoding is UCS-2 swap bytes if byte order is low-high
            // (convert to equivalent of high-low byte order)
            if (!IsByteOrderHighLow && RawEncoding == Encoding.ucs2)
            {
                int byteLength = stream.Length;
                byte[] bytes = stream.GetBytes;

                // check for conversion failure
                if ((byteLength % 2) != 0) // must be divisible by 2
                {
                    // After cropping, an odd length means a split UCS-2 code unit.
                    stream = null;
                    return Utils.InternalUtils.Error(out convResult, Level.Error,
                        Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                }

                if (byteLength != 0 && bytes != null)
                {
                    // The swap is done on the cropped coded bytes, so the terminator is never part
                    // of what is swapped.
                    ByteArrUtil.Swab(bytes);
                    stream.SetBytes(bytes);
                }
            }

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
            // With no minimum length there is nothing to pad up to.
            if (mMinBitLength == 0)
            {
                return;
            }

            // padding work for ASCII, UCS-2 and UTF-8 encoding type in case it is
            // necessary
            Encoding encoding = RawEncoding;
            switch (encoding)
            {
                case Encoding.asc:
                case Encoding.utf8:
                    // A minimum shorter than one code unit (8 bits for ASCII or UTF-8, 16 for
                    // UCS-2) leaves no room for text beyond the terminator.
                    if (mMinBitLength < 8) return;
                    break;
                case Encoding.ucs2:
                    if (mMinBitLength < 16) return;
                    break;
                default:
                    return;
            }

            // Equal bounds with padding allowed mark a fixed-length field, which is not padded
            // here.
            if ((mMinBitLength == mMaxBitLength) && IsPaddingAllowed)
            {
                // minimum length is maximum length and maximum may be zero
                // --> fixed length conversion field
                return;
            }

            // calculate end of minimum value without termination symbol, in characters of one
            // byte, or two for UCS-2
            int lengthOfMinimum = (mMinBitLength + 7) / 8 - ((RawEncoding == Encoding.ucs2) ? 2 : 1);
            if (RawEncoding == Encoding.ucs2)
                lengthOfMinimum = (lengthOfMinimum + 1) / 2;

            // check if padding is necessary
            int actualLength = symbolicString.Length;

            if (actualLength < lengthOfMinimum)
            {
                // Padding stops at the minimum; longer strings are left as they are.
                int length = lengthOfMinimum - actualLength;

                // create padding
                string padString = new string(paddingChar, length);

                // append padding
                symbolicString += padString;
            }
        }
        #endregion

        #region local methods
        /// <summary>
        /// Adds a termination symbol at position where termination has to be done if there is none already.
        /// Probably raw has to be prolonged up to termination position.
        /// </summary>
        /// <param name="ioResult">Raw value to be terminated. Resulting terminated value is also given by this parameter.</param>
        /// <param name="opConvResult">Error object with specific error description in failure case.</param>
        /// <returns>True if terminating was successful; false otherwise.</returns>
        private bool AddTermination(RawByteStream ioResult, out ConvResult opConvResult)
        {
            // Appends the terminator to the stream in place; returns false only when the stream is
            // longer than the maximum.
            opConvResult = null;

            // byte length of raw byte stream
            int byteLength = ioResult.Length;

            // byte length of maximum bit length allowed
            int byteLengthMax = (mMaxBitLength + 7)/8;

            // check if byte length of coded byte stream is greater than the
            // maximum byte length allowed
            if ((byteLengthMax != 0) && (byteLength > byteLengthMax))
            {
                // error - immediate exit
                return Utils.InternalUtils.Error(out opConvResult, Level.Error,
                              Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
            }


            // byte length of minimum bit length allowed
            int byteLengthMin = (mMinBitLength + 7)/8;

            // is termination required
            bool isTerminationRequired = byteLength == byteLengthMax;

            // is padding allowed
            bool isPaddingAllowed = !(mMinBitLength == mMaxBitLength);

            // check if termination omit is allowed
            if (MayOmitTermination && mMaxBitLength == 0 && byteLength >= byteLengthMin)
            {
                // no termination symbol required
                return true;
            }

            // if termination omit allowed => remove termination symbol
            if (MayOmitTermination)
            {
                // A field that already fills its maximum needs no terminator when termination may
                // be omitted.
                if (isTerminationRequired)
                {
                    // no action needed
                    return true;
                }
            }

            // last test for sufficient length
            bool needTermination = isTerminationRequired && !MayOmitTermination;

            // in case of termination, padding not allowed or has length not yet
            // reached append termination bytes else do nothing
            if (!IsPaddingAllowed || isPaddingAllowed || needTermination)
            {
                // need to add termination
                if (RawEncoding == Encoding.ucs2)
                {
                    // UCS-2 needs a two-byte terminator, so the symbol is written twice.
                    ioResult.Append(TerminationSymbol);
                }

                ioResult.Append(TerminationSymbol);

                return true;
            }

            // add bytes if rest is required
            if (byteLength == byteLengthMax)
            {
                return true;
            }

            // add termination bytes up to maximum length
            for (int i = byteLength; i < byteLengthMax; ++i)
            {
                // Fills the field up to the maximum byte length with the terminator symbol.
                ioResult.Append(TerminationSymbol);
            }

            return true;
        }
        #endregion
    }
} // namespace Vector.Conversions.Conversions
