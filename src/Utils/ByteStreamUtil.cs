using System;
using System.Globalization;
using System.Text;
using Vector.Conversions.ByteStreams;

namespace Vector.Conversions.Utils
{
   /// <summary>
   ///     Static class that provides utilities for the <see cref="CodedByteStream"/>.       
   /// </summary>
   public static class ByteStreamUtil
   {
      #region public methods
      /// <summary> Prefix in signal value string representations to denote that the characters shall be treated as Hexadecimal characters.</summary>
      public const string HEX_PREFIX = "0x";

      /// <summary> Prefix in signal value string representations to denote that the characters shall be treated as Octal characters.</summary>
      public const string OCT_PREFIX = "o";

      /// <summary> Prefix in signal value string representations to denote that the characters shall be treated as Binary characters.</summary>
      public const string BIN_PREFIX = "%";

      /// <summary>
      ///    Greedily parses a string that separates single bytes using white space to a byte stream.
      /// </summary>
      /// <remarks>
      ///    All generally accepted notations of decimal, hex, oct and bin strings (e.g. "12745 0xA1DE") are supported.
      /// </remarks>
      /// <param name="byteString">The string that represents raw data.</param>
      /// <param name="byteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True, if the string has been successfully mapped to the raw data.</returns>
      public static bool SetBytes(string byteString, ByteStream byteStream, out ConvDetail convDetail)
      {
         // The stream is cleared before parsing, so on failure it keeps the bytes appended up to
         // the failing chunk.
         byteStream.Clear();

         if (string.IsNullOrWhiteSpace(byteString))
         {
            convDetail = ConvDetail.Ok;
            return true;
         }

         // Only a space counts as a separator; any other whitespace stays inside a chunk.
         int sepIndex = byteString.IndexOf(' ');

         char first = byteString[0];
         // An octal or binary prefix in the first character forces the separated-chunk path even
         // for a single token, because the unseparated path assumes hex.
         bool smallOInsteadOfZero = (first == OCT_PREFIX[0])
                                    || (first == BIN_PREFIX[0]);

         if (sepIndex < 0 && !smallOInsteadOfZero)
         {
            if (byteString.StartsWith(HEX_PREFIX))
            {
               byteString = byteString.Substring(HEX_PREFIX.Length);

               // A bare "0x" prefix with no digits is treated as a failure instead of an empty
               // stream.
               if (string.IsNullOrWhiteSpace(byteString))
               {
                  convDetail = ConvDetail.ComputationFailed;
                  return false;
               }
            }

            // An odd digit count gets a leading zero so the text splits into whole bytes; e.g.
            // "ABC" becomes "0ABC", giving 0x0A 0xBC.
            if (byteString.Length % 2 != 0)
            {
               byteString = "0" + byteString;
            }
            int chunkNum = byteString.Length / 2;
            for (int i = 0; i < chunkNum; i++)
            {
               string chunk = HEX_PREFIX + byteString.Substring(i * 2, 2);
               if (!AppendChunk(byteStream, chunk, out convDetail))
               {
                  return false;
               }
            }
         }
         else
         {
            // Consecutive spaces produce empty chunks, which are passed to AppendChunk and cause
            // failure unless StringUtil accepts them.
            foreach (string chunk in byteString.Split(' '))
            {
               if (!AppendChunk(byteStream, chunk, out convDetail))
               {
                  return false;
               }
            }
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Greedily parses a string that separates single bytes using white space to a byte stream.
      /// </summary>
      /// <remarks>
      ///    All generally accepted notations of decimal, hex, oct and bin strings (e.g. "12745 0xA1DE") are supported.
      /// </remarks>
      /// <param name="byteString">The string that represents raw data.</param>
      /// <param name="byteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <returns>True, if the string has been successfully mapped to the raw data.</returns>
      public static bool SetBytes(string byteString, ByteStream byteStream)
      {
         ConvDetail convDetail;

         return SetBytes(byteString, byteStream, out convDetail);
      }


      /// <summary>
      ///    Removes every index from the stream that is not in the range startBit..endBit.
      /// </summary>
      /// <remarks>
      ///    The given index parameters must be less than the length of the stream and startIndex &lt;= endIndex.
      /// </remarks>
      /// <param name="byteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <param name="start">The start index of an area in the stream that shall be retained.</param>
      /// <param name="end">The end index of an area in the stream that shall be retained.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True, if reduction was successfull.</returns>
      public static bool SubByteStream(ByteStream byteStream, int start, int end, out ConvDetail convDetail)
      {
         // check index validity
         int length = byteStream.Length;

         if (start >= length)
         {
            convDetail = ConvDetail.IncorrectIndex;
            return false;
         }

         if (end >= length)
         {
            convDetail = ConvDetail.IncorrectIndex;
            return false;
         }

         if (start > end)
         {
            convDetail = ConvDetail.IncorrectIndex;
            return false;
         }

         // overlaps exactly
         int sublength = end - start + 1;
         // The result keeps end - start + 1 bytes; e.g. start 1 and end 3 keep three bytes.
         byteStream.Crop(start, sublength);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Removes every index from the stream that is not in the range startIndex..endIndex.
      /// </summary>
      /// <remarks>
      ///    The given index parameters must be less than the length of the stream.
      /// </remarks>
      /// <param name="byteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <param name="start">The start index of an area in the stream that shall be retained.</param>
      /// <param name="end">The end index of an area in the stream that shall be retained.</param>
      /// <returns>True, if reduction was successfull.</returns>
      public static bool SubByteStream(ByteStream byteStream, int start, int end)
      {
         ConvDetail convDetail;

         return SubByteStream(byteStream, start, end, out convDetail);
      }


      /// <summary>
      ///    "Cuts" a few bits from a byte stream beginning from a startbyte and startbit.
      /// </summary>
      /// <param name="byteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <param name="startByte">The index of the first byte to be extracted.</param>
      /// <param name="startBit">The index of the first bit to be extracted in the first byte of the stream (numbered from left 0 to right 7).</param>
      /// <param name="bitLength">The length of the area to be extracted.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True, if extraction was successfull.</returns>
      public static bool SubByteStream
         (ByteStream byteStream,
          int startByte, int startBit, int bitLength,
          out ConvDetail convDetail)
      {
         // check inputs
         if (startBit > 7)
         {
            convDetail = ConvDetail.IncorrectIndex;
            return false;
         }

         // factor how much to shift to the right to begin extraction from startBit
         int rightShifts = 7 - startBit;

         // how many bytes we've got to shift to the *right* to begin extraction
         int byteShifts = (bitLength + 7) / 8;

         // how many steps we've got to shift to the *left* to end extraction
         int lastByteBits = (rightShifts + bitLength) % 8;
         int leftShifts = (8 - lastByteBits) % 8;

         // Number of source bytes the range touches, counting from startByte; e.g. rightShifts 4
         // and 12 bits span 2 bytes, and rightShifts 1 with 12 bits spans 2.
         int numBytes = (rightShifts + bitLength + 7) / 8;
         // A bitLength of zero or less with startBit 7 touches no byte, so the result is an empty
         // stream.
         if (numBytes == 0)
         {
            byteStream.Clear();
            convDetail = ConvDetail.Ok;
            return true;
         }

         int sourceLength = byteStream.Length;

         // check index validity
         if (sourceLength < startByte + numBytes)
         {
            convDetail = ConvDetail.IncorrectIndex;
            return false;
         }

         int maxIndex = sourceLength - 1;
         int maxAccess = startByte + numBytes - 1;

         // eventually adapt insufficient data
         if (maxIndex < maxAccess)
         {
            byteStream.Crop(startByte, sourceLength - startByte);

            convDetail = ConvDetail.Ok;
            return true;
         }

         // reduce to bytes
         byteStream.Crop(startByte, numBytes);

         // shift bits to right and therefore override left part
         if (rightShifts != 0)
         {
            // Shifting left and then right inside a byte cast discards the bits in front of
            // startBit; e.g. rightShifts 3 clears the top three bits.
            byteStream[0] = (byte)(byteStream[0] << rightShifts);
            byteStream[0] = (byte)(byteStream[0] >> rightShifts);
         }

         // shift right to override right bits
         if (leftShifts != 0)
         {
            // Moves the range down so its last bit becomes the LSB of the final byte, dropping the
            // trailing bits that were not requested.
            byteStream.ShiftRight(leftShifts);
         }

         // reduce to the exact byte length
         if (sourceLength != byteShifts)
         {
            // After the shift, leading bytes may be left over when the range spanned one more byte
            // than its rounded bit length; keeping only the last byteShifts bytes removes them.
            byteStream.Crop(numBytes - byteShifts, byteShifts);
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    "Cuts" a few bits from a byte stream beginning from a startbyte and startbit.
      /// </summary>
      /// <param name="byteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <param name="startByte">The index of the first byte to be extracted.</param>
      /// <param name="startBit">The index of the first bit to be extracted in the first byte of the stream (numbered from left 0 to right 7).</param>
      /// <param name="bitLength">The length of the area to be extracted.</param>
      /// <returns>True, if extraction was successfull.</returns>
      public static bool SubByteStream(ByteStream byteStream, int startByte, int startBit, int bitLength)
      {
         ConvDetail convDetail;

         return SubByteStream(byteStream, startByte, startBit, bitLength, out convDetail);
      }


      /// <summary>
      ///    Adapts a stream representing an arbitrary integral (LSBF) to exactly match its bit length by appropriately padding it.
      /// </summary>
      /// <param name="ioByteStream">The <see cref="ByteStream"/> that is targeted by this operation.</param>
      /// <param name="iBitLength">The bit length of the integral.</param>
      public static void AdaptAsInteger(ByteStream ioByteStream, uint iBitLength)
      {
         uint remBits = iBitLength % 8;

         // With whole bytes the sign bit already sits at the top of the first byte, so no
         // extension is needed.
         if (remBits == 0)
         {
            // bit length has exactly the length of n full bytes
            return;
         }

         // Operator precedence makes this 1 << (remBits - 1), the mask of the highest bit inside a
         // partial byte; e.g. 12 bits gives remBits 4 and mask 0x08.
         byte bitMask = (byte)(1 << (int)remBits - 1);

         bool hasNegativeHead = (ioByteStream[0] & bitMask) > 0;

         if (hasNegativeHead == true)
         {
            // leftmost bit is set to 1 (in LSBF)
            uint fillingBits = iBitLength % 8;

            if (fillingBits > 0)
            {
               // 0xFF means 11111111
               byte filling = (byte)(0xFF << (int)fillingBits);

               ioByteStream[0] |= filling;
            }
         }
      }


      /// <summary>
      /// Adapts the given <see cref="CodedByteStream"/> to match the defined length.
      /// </summary>
      /// <remarks>
      /// newLen must be the minimum storage length for the underlying data in non-bit types otherwise it will round up to the minimum storage length. 
      /// </remarks>
      /// <param name="codedByteStream">Reference to byte stream wrapper to be adapted..</param>
      /// <param name="newLen">The desired number of bytes.</param>
      public static void AdaptCodedByteStream(ref CodedByteStream codedByteStream, int newLen)
      {
         int oldLen = codedByteStream.Length;

         if (oldLen == newLen)
         {
            // nothing to be done
         }
         else if (oldLen < newLen)
         {
            // newLen > oldLen
            byte[] bytes = new byte[newLen];

            // Old bytes are copied to the end of the new array, so the growth is zero padding in
            // front, which keeps the numeric value of a big-endian stream.
            byte[] _ = codedByteStream.GetBytes; // cache

            int dif = newLen - oldLen;
            for (int c = 0; c < oldLen; ++c)
            {
               bytes[c + dif] = _[c];
            }

            codedByteStream.SetBytes(bytes);
         }
         else
         {
            // newLen < oldLen
            codedByteStream.Crop(oldLen - newLen, newLen);
         }
      }


      /// <summary>
      /// Adds the hex indicator (0x) to the raw bytes in the given string.
      /// </summary>
      /// <remarks>
      /// The string must contain raw bytes in hex form separated by space characters only.
      /// </remarks>
      /// <param name="hexString">string containing raw bytes without hex indicator.</param>
      /// <returns>string containing raw bytes with hex indicator.</returns>
      public static string AddHexprefixToBytes(string hexString)
      {
         if (hexString == null)
         {
            return string.Empty;
         }

         StringBuilder builder = new StringBuilder();

         string[] hexBytes = hexString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

         foreach (string current in hexBytes)
         {
            builder.Append(HEX_PREFIX);
            builder.Append(current);
            builder.Append(' ');
         }

         return builder.ToString().Trim();
      }


      /// <summary>
      /// Determines whether all values in the given stream are valid BCD and can therefore be interpreted as such a number.
      /// </summary>
      /// <param name="byteStream">stream of raw values.</param>
      /// <returns>True, if the value stream is valid BCD..</returns>
      public static bool IsValidBcd(this ByteStream byteStream)
      {
         for (int i = 0; i < byteStream.Length; i++)
         {
            // more efficient than Convert.toString..

            byte b = byteStream[i];
            // A byte is valid BCD only if both nibbles are 0..9; e.g. 0x4A is rejected.
            byte digit1 = (byte)(b & 0x0F);
            byte digit2 = (byte)(b >> 4);

            if (digit1 > 9
                || digit2 > 9)
            {
               return false;
            }
         }

         return true;
      }


      /// <summary>
      /// Determines whether all values in the given stream are valid BCDU and can therefore be interpreted as such a number.
      /// </summary>
      /// <param name="byteStream">stream of raw values.</param>
      /// <returns>True, if the value stream is valid BCDU.</returns>
      public static bool IsValidBcdU(this ByteStream byteStream)
      {
         for (int i = 0; i < byteStream.Length; i++)
         {
            // BCDU stores one digit per byte, so any byte above 9 is rejected.
            if (byteStream[i] > 9)
            {
               return false;
            }
         }

         return true;
      }


      /// <summary>
      /// Converts an stream of decimal values to a byte stream of BCD values.
      /// The maximum value per index is 99.
      /// </summary>
      /// <param name="iDecValues">Stream of decimal numbers.</param>
      /// <param name="oBcdValues">Stream of decimal numbers that are interpreted as BCD values.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertDecFieldToBcdField(this ByteStream iDecValues, out ByteStream oBcdValues)
      {
         int _;
         int length = iDecValues.Length; // cache

         oBcdValues = new ByteStream(length, 0);

         for (_ = 0; _ < length; ++_)
         {
            byte b = iDecValues[_];
            byte digit1 = (byte)(b % 10);
            byte digit2 = (byte)(b / 10);

            if (digit2 > 9)
            {
               return false;
            }

            if (digit1 > 9)
            {
               return false;
            }

            // The tens digit goes into the high nibble; e.g. 42 becomes 0x42. Values above 99 fail
            // because the tens digit would exceed 9.
            oBcdValues[_] = (byte)((digit2 * 16) + digit1);
         }

         return true;
      }


      /// <summary>
      /// Converts an stream of decimal values to a byte stream of BCD values.
      /// The maximum value per index is 9.
      /// </summary>
      /// <param name="iDecValues">Stream of decimal numbers.</param>
      /// <param name="oBcdUValues">Stream of decimal numbers that are interpreted as BCDU values.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertDecFieldToBcdUField(ByteStream iDecValues, out ByteStream oBcdUValues)
      {
         int _;
         int length = iDecValues.Length; // cache

         oBcdUValues = new ByteStream(2 * length, 0);

         for (_ = 0; _ < length; ++_)
         {
            byte inValue = iDecValues[_];

            byte digit1 = (byte)(inValue % 10);
            byte digit2 = (byte)(inValue / 10);

            if (digit2 > 9)
            {
               return false;
            }

            if (digit1 > 9)
            {
               return false;
            }

            // Each input value yields two output bytes, tens then ones; e.g. 7 becomes 0x00 0x07.
            oBcdUValues[2 * _ + 0] = digit2;
            oBcdUValues[2 * _ + 1] = digit1;
         }

         return true;
      }


      /// <summary>
      /// Converts an stream of BCD values to a byte stream of decimal values.
      /// </summary>
      /// <param name="iBcdValues">Stream of decimal numbers that are interpreted as BCD values.</param>
      /// <param name="oDecValues">Stream of decimal numbers.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcdFieldToDecField(this ByteStream iBcdValues, out ByteStream oDecValues)
      {
         int _;
         int length = iBcdValues.Length; // cache

         oDecValues = new ByteStream(length, 0);

         for (_ = 0; _ < length; ++_)
         {
            byte b = iBcdValues[_];
            byte digit1 = (byte)(b & 0x0F);
            byte digit2 = (byte)(b >> 4);

            if (digit1 > 9
                || digit2 > 9)
            {
               return false;
            }

            // The high nibble is the tens digit; e.g. 0x42 becomes 42.
            byte outValue = (byte)((digit2 * 10) + digit1);

            oDecValues[_] = outValue;
         }

         return true;
      }


      /// <summary>
      /// Converts an stream of BCDU values to a byte stream of decimal values.
      /// If the input length is uneven this method will insert a zero at the
      /// beginning of the stream, so the input length can be divided by 2.
      /// </summary>
      /// <remarks>
      /// Does not check if the output is in range or if the input is empty.
      /// </remarks>
      /// <param name="iBcdUValues">Stream of decimal numbers that are interpreted as BCDU values.</param>
      /// <param name="oDecValues">Stream of decimal numbers.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcdUFieldToDecField(this ByteStream iBcdUValues, out ByteStream oDecValues)
      {
         if (iBcdUValues.Length % 2 > 0)
         {
            // An odd BCDU stream is made even with a leading zero digit; this changes the caller's
            // stream in place.
            iBcdUValues.Insert(0, 0);
         }

         int _;
         int length = iBcdUValues.Length; // cache

         oDecValues = new ByteStream(length / 2, 0);

         for (_ = 0; _ < length / 2; ++_)
         {
            // Each pair holds the tens digit first and the ones digit second; e.g. 0x04 0x02 gives
            // 42.
            byte digit1 = iBcdUValues[2 * _ + 1];
            byte digit2 = iBcdUValues[2 * _ + 0];

            if (digit1 > 9
                || digit2 > 9)
            {
               return false;
            }

            byte outValue = (byte)((digit2 * 10) + digit1);

            oDecValues[_] = outValue;
         }

         return true;
      }


      /// <summary>
      ///    Interprets the first four bytes of a <see cref="CodedByteStream"/> as the unsigned value they represent if it has four or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The uint interpretation stored at this uint pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out uint oResult, out ConvDetail convDetail)
      {
         // check data
         if (!CheckInputFormat(codedByteStream.Length, out convDetail))
         {
            oResult = 0;
            return false;
         }

         // copy bytes and eventually adapt to 4 bytes before conversion
         byte[] bytes;
         if (!GetRevertedBytesOfRequiredLength(4, codedByteStream, false, out convDetail, out bytes))
         {
            oResult = 0;
            return false;
         }

         oResult = BitConverter.ToUInt32(bytes, 0);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first four bytes of a <see cref="CodedByteStream"/> as the unsigned value they represent if it has four or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The uint interpretation stored at this uint pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out uint oResult)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets the first four bytes of a BCD <see cref="CodedByteStream"/> as the unsigned value they represent if it has four or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The uint interpretation stored at this uint pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(CodedByteStream codedByteStream, out uint oResult, out ConvDetail convDetail)
      {
         oResult = 0;
         if (!CheckInputFormat(codedByteStream.Length, out convDetail))
         {
            return false;
         }

         convDetail = ConvDetail.ComputationFailed;
         if (!IsValidBcd(codedByteStream))
         {
            return false;
         }

         // BCD bytes printed as hex digits are exactly the decimal digits, so parsing that text as
         // decimal yields the value; e.g. 0x12 0x34 gives 1234.
         string uintString = codedByteStream.ToString(OutputFormat.ShortNoX);

         // Fails when the digit string does not fit the target type, e.g. 0x99 0x99 0x99 0x99 0x99
         // does not pass the length check, while a 4-byte value above uint.MaxValue fails here.
         if (!uint.TryParse(uintString, NumberStyles.Integer, CultureInfo.InvariantCulture, out oResult))
         {
            oResult = 0;
            return false;
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first four bytes of a BCD <see cref="CodedByteStream"/> as the unsigned value they represent if it has four or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The uint interpretation stored at this uint pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(this CodedByteStream codedByteStream, out uint oResult)
      {
         ConvDetail convDetail;

         return ConvertBcd(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///   Interprets the first four bytes of a BCDU <see cref="CodedByteStream"/> as the unsigned value they represent if it has four or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The uint interpretation stored at this uint pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcdu(CodedByteStream codedByteStream, out uint oResult, out ConvDetail convDetail)
      {
         oResult = 0;

         if (!CheckInputFormat(codedByteStream.Length, out convDetail))
         {
            return false;
         }

         convDetail = ConvDetail.ComputationFailed;
         if (!IsValidBcdU(codedByteStream))
         {
            return false;
         }

         string uintString = string.Empty;

         for (int i = 0; i < codedByteStream.Length; i++)
         {
            byte b = codedByteStream[i];

            if (b > 9)
            {
               return false;
            }

            // Each BCDU byte holds one digit, so the digits are concatenated in stream order; e.g.
            // 0x01 0x02 0x03 gives "123".
            uintString += b.ToString(CultureInfo.InvariantCulture);
         }

         if (!uint.TryParse(uintString, NumberStyles.Integer, CultureInfo.InvariantCulture, out oResult))
         {
            oResult = 0;
            return false;
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///   Interprets the first four bytes of a BCDU <see cref="CodedByteStream"/> as the unsigned value they represent if it has four or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The uint interpretation stored at this uint pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcdu(this CodedByteStream codedByteStream, out uint oResult)
      {
         ConvDetail convDetail;

         return ConvertBcdu(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets the first height bytes of a <see cref="CodedByteStream"/> as the unsigned value they represent if it has height or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The ulong interpretation stored at this ulong pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out ulong oResult, out ConvDetail convDetail)
      {
         // check data
         if (!CheckInputFormat64(codedByteStream.Length, out convDetail))
         {
            oResult = 0;
            return false;
         }

         // copy bytes and eventually adapt to 8 bytes before conversion
         byte[] bytes;
         if (!GetRevertedBytesOfRequiredLength(8, codedByteStream, false, out convDetail, out bytes))
         {
            oResult = 0;
            return false;
         }

         oResult = BitConverter.ToUInt64(bytes, 0);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first height bytes of a <see cref="CodedByteStream"/> as the unsigned value they represent if it has height or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The ulong interpretation stored at this ulong pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out ulong oResult)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets the first height bytes of a BCD <see cref="CodedByteStream"/> as the unsigned value they represent if it has height or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The ulong interpretation stored at this ulong pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(CodedByteStream codedByteStream, out ulong oResult, out ConvDetail convDetail)
      {
         oResult = 0;
         if (!CheckInputFormat64(codedByteStream.Length, out convDetail))
         {
            return false;
         }

         convDetail = ConvDetail.ComputationFailed;
         if (!IsValidBcd(codedByteStream))
         {
            return false;
         }

         string ulongString = codedByteStream.ToString(OutputFormat.ShortNoX);

         if (!ulong.TryParse(ulongString, NumberStyles.Integer, CultureInfo.InvariantCulture, out oResult))
         {
            oResult = 0;
            return false;
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first height bytes of a BCD <see cref="CodedByteStream"/> as the unsigned value they represent if it has height or less bytes in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The ulong interpretation stored at this ulong pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(this CodedByteStream codedByteStream, out ulong oResult)
      {
         ConvDetail convDetail;

         return ConvertBcd(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets the first four bytes of a <see cref="CodedByteStream"/> as the signed value they represent if it has four or less bytes in length.
      /// </summary>
      /// <remarks>
      ///    If four bytes are supplied, it will be converted as a signed integer of 32-Bit length; that is,the 32nd bit represents a sign value.<br/>
      ///    If it is allowed to specify special signal lengths, use the overload that is given a bit length parameter.
      /// </remarks>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The integer interpretation stored at this integer pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the integer value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out int oResult, out ConvDetail convDetail, int bitLength = 32)
      {
         if (!CheckInputFormat(codedByteStream.Length, out convDetail)
             || bitLength <= 0)
         {
            oResult = 0;
            return false;
         }

         byte[] bytes;

         // get bytes eventually adapted to 4 bytes
         if (bitLength == 32)
         {
            // copy bytes and eventually adapt to 4 bytes before conversion
            if (!GetRevertedBytesOfRequiredLength(4, codedByteStream, true, out convDetail, out bytes))
            {
               oResult = 0;
               return false;
            }

            oResult = BitConverter.ToInt32(bytes, 0);

            convDetail = ConvDetail.Ok;
            return true;
         }

         // Reached only for bitLength in 1..31 because 32 returned above and zero or less was
         // rejected at entry; the check is kept as a guard.
         if (bitLength <= 0 || bitLength > 32)
         {
            oResult = 0;
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         // copy bytes but respect bitmask
         if (!GetRevertedBytesOfRequiredLength(4, bitLength, codedByteStream, out convDetail, out bytes, false))
         {
            oResult = 0;
            return false;
         }

         oResult = BitConverter.ToInt32(bytes, 0);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first four bytes of a <see cref="CodedByteStream"/> as the signed value they represent if it has four or less bytes in length.
      /// </summary>
      /// <remarks>
      ///    If four bytes are supplied, it will be converted as a signed integer of 32-Bit length; that is,the 32nd bit represents a sign value.<br/>
      ///    If it is allowed to specify special signal lengths, use the overload that is given a bit length parameter.
      /// </remarks>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The integer interpretation stored at this integer pointer.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the integer value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out int oResult, int bitLength = 32)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      /// Interprets a <see cref="CodedByteStream"/> as the signed value it represents 
      /// if it has a length that is less than or equals the given bit length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The integer interpretation stored at this integer pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the integer value.</param>
      /// <returns>True, if the coded byte steam was successfully converted to the desired int value.</returns>
      public static bool Convert1C(CodedByteStream codedByteStream, out int oResult, out ConvDetail convDetail, int bitLength = 32)
      {
         if (!Convert(codedByteStream, out oResult, out convDetail, bitLength))
         {
            return false;
         }

         if (oResult < 0)
         {
            // Adding 1 turns the two's complement reading into ones' complement; e.g. 0xFE in 8
            // bits reads as -2 and becomes -1, and 0xFF (-1) becomes 0.
            oResult = oResult + 1;
         }

         return true;
      }


      /// <summary>
      /// Interprets a <see cref="CodedByteStream"/> as the signed value it represents 
      /// if it has a length that is less than or equals the given bit length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The integer interpretation stored at this integer pointer.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the integer value.</param>
      /// <returns>True, if the coded byte steam was successfully converted to the desired int value.</returns>
      public static bool Convert1C(this CodedByteStream codedByteStream, out int oResult, int bitLength = 32)
      {
         ConvDetail convDetail;

         return Convert1C(codedByteStream, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      /// Interprets a <see cref="CodedByteStream"/> as the signed value it represents 
      /// if it has a length that is less than or equals the given bit length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The integer interpretation stored at this integer pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the integer value.</param>
      /// <returns>True, if the coded byte steam was successfully converted to the desired int value.</returns>
      public static bool ConvertSM(CodedByteStream codedByteStream, out int oResult, out ConvDetail convDetail, int bitLength = 32)
      {
         if (!CheckInputFormat(codedByteStream.Length, out convDetail)
             || bitLength <= 0)
         {
            oResult = 0;
            return false;
         }

         CodedByteStream temp = new CodedByteStream(codedByteStream);

         bool hasNegativeHead = false;

         // Index of the sign bit within the first byte, counted from the MSB; e.g. bitLength 12
         // gives (32 - 12) % 8 = 4, so the sign is mask 0x08.
         int postBitIndex = (32 - bitLength) % 8;
         if ((temp[0] & mBitsSet[postBitIndex]) > 0)
         {
            hasNegativeHead = true;

            // Clears the sign bit and everything to its left so the remaining bits are read as an
            // unsigned magnitude; for index 7 the whole first byte is zeroed.
            temp[0] &= postBitIndex < 7 ? mCumBitsSet2[postBitIndex + 1] : (byte)0;
         }

         // The cleared stream can still look negative to Convert when the next-highest bit is set,
         // so the magnitude is only correct while that bit is clear.
         if (!Convert(temp, out oResult, out convDetail, bitLength))
         {
            return false;
         }

         if (hasNegativeHead)
         {
            // Sign-magnitude: the negated magnitude is the result, so a set sign bit with a zero
            // magnitude yields 0.
            oResult = -oResult;
         }

         return true;
      }


      /// <summary>
      /// Interprets a <see cref="CodedByteStream"/> as the signed value it represents 
      /// if it has a length that is less than or equals the given bit length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The integer interpretation stored at this integer pointer.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the integer value.</param>
      /// <returns>True, if the coded byte steam was successfully converted to the desired int value.</returns>
      public static bool ConvertSM(this CodedByteStream codedByteStream, out int oResult, int bitLength = 32)
      {
         ConvDetail convDetail;

         return ConvertSM(codedByteStream, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      ///    Interprets the first height bytes of a <see cref="CodedByteStream"/> as the signed value they represent if it has height or less bytes in length.
      /// </summary>
      /// <remarks>
      ///    If height bytes are supplied, it will be converted as a signed integer of 64-Bit length; that is,the 64th bit represents a sign value.<br/>
      ///    If it is allowed to specify special signal lengths, use the overload that is given a bit length parameter.
      /// </remarks>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The long interpretation stored at this long pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the long value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out long oResult, out ConvDetail convDetail, int bitLength = 64)
      {
         // check data
         if (!CheckInputFormat64(codedByteStream.Length, out convDetail))
         {
            oResult = 0;
            return false;
         }

         byte[] bytes;

         if (bitLength == 64)
         {
            // copy bytes and eventually adapt to 8 bytes before conversion
            if (!GetRevertedBytesOfRequiredLength(8, codedByteStream, true, out convDetail, out bytes))
            {
               oResult = 0;
               return false;
            }

            oResult = BitConverter.ToInt64(bytes, 0);

            convDetail = ConvDetail.Ok;
            return true;
         }

         if (bitLength <= 0 || bitLength > 64)
         {
            oResult = 0;
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         // copy bytes by obeying bitmask
         if (!GetRevertedBytesOfRequiredLength(8, bitLength, codedByteStream, out convDetail, out bytes, true))
         {
            oResult = 0;
            return false;
         }

         oResult = BitConverter.ToInt64(bytes, 0);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first height bytes of a <see cref="CodedByteStream"/> as the signed value they represent if it has height or less bytes in length.
      /// </summary>
      /// <remarks>
      ///    If height bytes are supplied, it will be converted as a signed integer of 64-Bit length; that is,the 64th bit represents a sign value.<br/>>
      ///    If it is allowed to specify special signal lengths, use the overload that is given a bit length parameter.
      /// </remarks>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The long interpretation stored at this long pointer.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the long value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out long oResult, int bitLength = 64)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      ///    Interprets the first four bytes of a <see cref="CodedByteStream"/> as the float value they represent if it has exactly four in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The float interpretation stored at this float pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out float oResult, out ConvDetail convDetail)
      {
         if (codedByteStream.Length != 4)
         {
            oResult = 0;
            convDetail = ConvDetail.FLT_Not4Bytes;
            return false;
         }

         CodedByteStream reversed = new CodedByteStream(codedByteStream);
         // Streams are big-endian, so the bytes are reversed into a copy before BitConverter reads
         // them; the caller's stream is left untouched.
         reversed.Reverse();

         byte[] bytes = reversed.GetBytes;
         oResult = BitConverter.ToSingle(bytes, 0);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first four bytes of a <see cref="CodedByteStream"/> as the float value they represent if it has exactly four in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The float interpretation stored at this float pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out float oResult)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets the first eight bytes of a <see cref="CodedByteStream"/> as the double value they represent if it has exactly eight in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The double interpretation stored at this double pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out double oResult, out ConvDetail convDetail)
      {
         if (codedByteStream.Length != 8)
         {
            oResult = 0;
            convDetail = ConvDetail.DBL_Not8Bytes;
            return false;
         }

         CodedByteStream reversed = new CodedByteStream(codedByteStream);
         reversed.Reverse();

         byte[] bytes = reversed.GetBytes;
         oResult = BitConverter.ToDouble(bytes, 0);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets the first eight bytes of a <see cref="CodedByteStream"/> as the double value they represent if it has exactly eight in length.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The double interpretation stored at this double pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out double oResult)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets all bytes of a <see cref="CodedByteStream"/> as the string value they represent.
      /// </summary>
      /// <remarks>
      ///    Only bytes before a null terminator are respected.
      /// </remarks>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The string interpretation stored at this string pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(CodedByteStream codedByteStream, out string oResult, out ConvDetail convDetail)
      {
         // Use Windows-1252 to be backwards compatible
         oResult = Encoding.GetEncoding(1252).GetString(codedByteStream.GetBytes);
         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets all bytes of a <see cref="CodedByteStream"/> as the string value they represent.
      /// </summary>
      /// <remarks>
      ///    Only bytes before a null terminator are respected.
      /// </remarks>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The string interpretation stored at this string pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this CodedByteStream codedByteStream, out string oResult)
      {
         ConvDetail convDetail;

         return Convert(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Interprets all bytes of a <see cref="CodedByteStream"/> as the UTF-16 string value they represent.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The string interpretation stored at this string pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertW(CodedByteStream codedByteStream, out string oResult, out ConvDetail convDetail)
      {
         if (codedByteStream.Length % 2 != 0)
         {
            // number of bytes must be even for UTF-16
            oResult = null;
            convDetail = ConvDetail.UTF16_BytesNotEven;
            return false;
         }

         // The bytes are decoded as big-endian UTF-16, the same order that ConvertW writes.
         oResult = Encoding.BigEndianUnicode.GetString(codedByteStream.GetBytes);
         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Interprets all bytes of a <see cref="CodedByteStream"/> as the UTF-16 string value they represent.
      /// </summary>
      /// <param name="codedByteStream">The stream whose contents shall be used for interpretation.</param>
      /// <param name="oResult">The string interpretation stored at this string pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertW(this CodedByteStream codedByteStream, out string oResult)
      {
         ConvDetail convDetail;

         return ConvertW(codedByteStream, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(uint value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         // BitConverter yields little-endian bytes here; reversing gives the
         // most-significant-byte-first order the streams use.
         byte[] bytes = BitConverter.GetBytes(value);
         oResult = new CodedByteStream(bytes);
         oResult.Reverse();

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this uint value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return Convert(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value in BCD.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(uint value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         // The decimal text is handed to the stream as if it were hex, so each pair of decimal
         // digits lands in one byte as two nibbles; e.g. 1234 becomes 0x12 0x34.
         oResult = new CodedByteStream(value.ToString(CultureInfo.InvariantCulture));

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value in BCD.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(this uint value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return ConvertBcd(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value in BCDU.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcdu(uint value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         string uintString = value.ToString(CultureInfo.InvariantCulture);
         string wideUIntString = string.Empty;

         for (int i = 0; i < uintString.Length; i++)
         {
            // Each decimal digit is prefixed with "0" so every digit becomes its own byte when the
            // string is parsed as hex; e.g. 42 becomes "0402".
            wideUIntString += 0 + uintString.Substring(i, 1);
         }

         oResult = new CodedByteStream(wideUIntString);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value in BCDU.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcdu(this uint value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return ConvertBcdu(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value.
      /// </summary>
      /// <param name="value">The ulong value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(ulong value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         byte[] bytes = BitConverter.GetBytes(value);
         oResult = new CodedByteStream(bytes);
         oResult.Reverse();
         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value.
      /// </summary>
      /// <param name="value">The ulong value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this ulong value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return Convert(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value in BCD.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      private static bool ConvertBcd(ulong value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         oResult = new CodedByteStream(value.ToString(CultureInfo.InvariantCulture));
         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value in BCD.
      /// </summary>
      /// <param name="value">The uint value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertBcd(this ulong value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return ConvertBcd(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given int value.
      /// </summary>
      /// <remarks>
      ///    The input is interpreted as if it is 32 bit long; hence there is no such thing as an indefinite length of a number, consider this when passing 8 as <para>value</para>.
      /// </remarks>
      /// <param name="value">The integer value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the int value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(int value, out CodedByteStream oResult, out ConvDetail convDetail, int bitLength = 32)
      {
         byte[] bytes;

         if (bitLength == 32)
         {
            bytes = BitConverter.GetBytes(value);
            oResult = new CodedByteStream(bytes);
            oResult.Reverse();

            convDetail = ConvDetail.Ok;
            return true;
         }

         if (bitLength > 32)
         {
            oResult = null;
            convDetail = ConvDetail.INT_LargerThan4Bytes;
            return false;
         }

         // Range check uses the two's complement table for the lower bound and mMaxInt for the
         // upper, so for bitLength 8 the accepted values are -128..127; both tables are indexed by
         // bitLength, which is why bitLength must be 1..32 here.
         if (bitLength <= 0 || value < mMinInt2C[bitLength] || value > mMaxInt[bitLength])
         {
            oResult = null;
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         // Rounds the bit count up to whole bytes, e.g. bitLength 12 gives newLen 2 and bitLength
         // 8 gives 1.
         int newLen = (int)Math.Ceiling(bitLength / (decimal)8);

         if (value >= 0)
         {
            bytes = BitConverter.GetBytes(value);
            oResult = new CodedByteStream(bytes);
            // Crop keeps the first newLen bytes of the little-endian array, which are the
            // low-order bytes, and the Reverse then makes the result big-endian.
            oResult.Crop(0, newLen);
            oResult.Reverse();

            convDetail = ConvDetail.Ok;
            return true;
         }
         else
         {
            // A negative value is encoded by taking the magnitude, cropping it to newLen bytes,
            // then inverting and incrementing; e.g. -5 in 8 bits gives 0x05, then 0xFA, then 0xFB.
            bytes = BitConverter.GetBytes(-value);
            oResult = new CodedByteStream(bytes);
            oResult.Crop(0, newLen);
            oResult.Reverse();
            oResult = ~oResult;
            oResult = ++oResult;
            convDetail = ConvDetail.Ok;
            return true;
         }
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given int value.
      /// </summary>
      /// <remarks>
      ///    The input is interpreted as if it is 32 bit long; hence there is no such thing as an indefinite length of a number, consider this when passing 8 as <para>value</para>.
      /// </remarks>
      /// <param name="value">The integer value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the int value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this int value, out CodedByteStream oResult, int bitLength = 32)
      {
         ConvDetail convDetail;

         return Convert(value, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      /// Creates a <see cref="CodedByteStream"/> by interpreting the value 
      /// with ones complement. The value will be cast according to the given bit length.
      /// </summary>
      /// <param name="value">The value that shall be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> that holds the converted value.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits in which the value shall be converted (defaults to 32).</param>
      /// <returns>True, if the value was converted properly.</returns>
      public static bool Convert1C(int value, out CodedByteStream oResult, out ConvDetail convDetail, int bitLength = 32)
      {
         if (bitLength > 32)
         {
            oResult = null;
            convDetail = ConvDetail.INT_LargerThan4Bytes;
            return false;
         }

         // Ones' complement has no extra negative value, so the lower bound is the negated
         // maximum; for 8 bits the range is -127..127.
         if (bitLength <= 0 || value < -mMaxInt[bitLength] || value > mMaxInt[bitLength])
         {
            oResult = null;
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         int newLen = (int)Math.Ceiling(bitLength / (decimal)8);

         byte[] bytes;

         if (value >= 0)
         {
            bytes = BitConverter.GetBytes(value);
            oResult = new CodedByteStream(bytes);
            oResult.Crop(0, newLen);
            oResult.Reverse();

            convDetail = ConvDetail.Ok;
            return true;
         }
         else
         {
            bytes = BitConverter.GetBytes(-value);
            oResult = new CodedByteStream(bytes);
            oResult.Crop(0, newLen);
            oResult.Reverse();
            // Ones' complement stops after inversion with no increment; e.g. -5 in 8 bits becomes
            // 0x05 inverted, which is 0xFA.
            oResult = ~oResult;

            convDetail = ConvDetail.Ok;
            return true;
         }
      }


      /// <summary>
      /// Creates a <see cref="CodedByteStream"/> by interpreting the value 
      /// with ones complement. The value will be cast according to the given bit length.
      /// </summary>
      /// <param name="value">The value that shall be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> that holds the converted value.</param>
      /// <param name="bitLength">The number of bits in which the value shall be converted (defaults to 32).</param>
      /// <returns>True, if the value was converted properly.</returns>
      public static bool Convert1C(this int value, out CodedByteStream oResult, int bitLength = 32)
      {
         ConvDetail convDetail;

         return Convert1C(value, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      /// Creates a <see cref="CodedByteStream"/> by setting the sign bit manually if needed. The value will be cast according to the given bit length.
      /// </summary>
      /// <param name="value">The value that shall be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> that holds the converted value.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits in which the value shall be converted (defaults to 32).</param>
      /// <returns>True, if the value was converted properly.</returns>
      public static bool ConvertSM(int value, out CodedByteStream oResult, out ConvDetail convDetail, int bitLength = 32)
      {
         if (bitLength > 32)
         {
            oResult = null;
            convDetail = ConvDetail.INT_LargerThan4Bytes;
            return false;
         }

         if (bitLength <= 0 || value < -mMaxInt[bitLength] || value > mMaxInt[bitLength])
         {
            oResult = null;
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         int newLen = (int)Math.Ceiling(bitLength / (decimal)8);

         // The magnitude is encoded and the sign bit is then set on top of it; this is
         // sign-magnitude, not a complement form.
         int val = Math.Abs(value);

         byte[] bytes = BitConverter.GetBytes(val);
         oResult = new CodedByteStream(bytes);
         oResult.Crop(0, newLen);
         oResult.Reverse();

         if (value < 0)
         {
            // The sign bit is the highest of the bitLength bits inside the first byte; e.g.
            // bitLength 12 in 2 bytes gives an offset of 4, so the first four bits of the first
            // byte are ORed in through mCumBitsSet[4] (0xF8), which includes the sign bit at index
            // 4.
            int offsetToLSB = (newLen * 8) - bitLength;
            int indexOfSignBit = offsetToLSB % 8;
            oResult[0] = (byte)(oResult[0] | mCumBitsSet[indexOfSignBit]);
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      /// Creates a <see cref="CodedByteStream"/> by setting the sign bit manually if needed. The value will be cast according to the given bit length.
      /// </summary>
      /// <param name="value">The value that shall be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> that holds the converted value.</param>
      /// <param name="bitLength">The number of bits in which the value shall be converted (defaults to 32).</param>
      /// <returns>True, if the value was converted properly.</returns>
      public static bool ConvertSM(this int value, out CodedByteStream oResult, int bitLength = 32)
      {
         ConvDetail convDetail;

         return ConvertSM(value, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given long value.
      /// </summary>
      /// <remarks>
      ///    The input is interpreted as if it is 64 bit long; hence there is no such thing as an indefinite length of a number, consider this when passing 8 as <para>value</para>.
      /// </remarks>
      /// <param name="value">The long value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the long value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(long value, out CodedByteStream oResult, out ConvDetail convDetail, int bitLength = 64)
      {
         byte[] bytes;

         if (bitLength == 64)
         {
            bytes = BitConverter.GetBytes(value);
            oResult = new CodedByteStream(bytes);
            oResult.Reverse();

            convDetail = ConvDetail.Ok;
            return true;
         }

         if (bitLength > 64)
         {
            oResult = null;
            convDetail = ConvDetail.INT64_LargerThan8Bytes;
            return false;
         }

         // computation failed..
         if (bitLength <= 0 || value < mMinLong2C[bitLength] || value > mMaxLong[bitLength])
         {
            oResult = null;
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         int newLen = (int)Math.Ceiling(bitLength / (decimal)8);

         if (value >= 0)
         {
            bytes = BitConverter.GetBytes(value);
            oResult = new CodedByteStream(bytes);
            oResult.Crop(0, newLen);
            oResult.Reverse();

            convDetail = ConvDetail.Ok;
            return true;
         }
         else
         {
            // Two's complement for negative longs, built by inverting and incrementing the cropped
            // magnitude bytes.
            bytes = BitConverter.GetBytes(-value);
            oResult = new CodedByteStream(bytes);
            oResult.Crop(0, newLen);
            oResult.Reverse();
            oResult = ~oResult;
            oResult = ++oResult;

            convDetail = ConvDetail.Ok;
            return true;
         }
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given long value.
      /// </summary>
      /// <remarks>
      ///    The input is interpreted as if it is 64 bit long; hence there is no such thing as an indefinite length of a number, consider this when passing 8 as <para>value</para>.
      /// </remarks>
      /// <param name="value">The long value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="bitLength">The number of bits to be interpreted as the long value.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this long value, out CodedByteStream oResult, int bitLength = 64)
      {
         ConvDetail convDetail;

         return Convert(value, out oResult, out convDetail, bitLength);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given float value.
      /// </summary>
      /// <param name="value">The float value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(float value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         byte[] bytes = BitConverter.GetBytes(value);
         oResult = new CodedByteStream(bytes);
         oResult.Reverse();

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given float value.
      /// </summary>
      /// <param name="value">The float value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this float value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return Convert(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given double value.
      /// </summary>
      /// <param name="value">The double value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(double value, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         byte[] bytes = BitConverter.GetBytes(value);
         oResult = new CodedByteStream(bytes);
         oResult.Reverse();

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given double value.
      /// </summary>
      /// <param name="value">The double value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this double value, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return Convert(value, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given ascii string value.
      /// </summary>
      /// <param name="charField">The string value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertAscii(string charField, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         int characters = charField.Length;

         // hold 16 bit representations of a string
         byte[] bytes = new byte[characters];

         for (int _ = 0; _ < characters; ++_)
         {
            // convert to 16 bit ascii = 1 bytes
            byte[] charBytes = BitConverter.GetBytes(charField[_]);

            // convert first 8 bit block, thus byte to byte
            bytes[_] = charBytes[0];

            if (charBytes[1] > 0)
            {
               oResult = null;
               convDetail = ConvDetail.ComputationFailed;
               return false;
            }
         }

         oResult = new CodedByteStream(bytes);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given value.
      /// </summary>
      /// <param name="charField">The string value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertAscii(string charField, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return ConvertAscii(charField, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given string value.
      /// </summary>
      /// <remarks>
      ///    The bytes are encoded in CP 1252.
      /// </remarks>
      /// <param name="charField">The string value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(string charField, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         // Windows-1252 == CP 1252
         byte[] bytes = Encoding.GetEncoding(1252).GetBytes(charField);
         oResult = new CodedByteStream(bytes);

         convDetail = ConvDetail.Ok;
         return true;
      }

      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given string value.
      /// </summary>
      /// <param name="charField">The string value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool Convert(this string charField, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return Convert(charField, out oResult, out convDetail);
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given string value as UTF-16 bytes.
      /// </summary>
      /// <param name="charField">The string value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertW(string charField, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         int characters = charField.Length;

         // the output byte array will hold at least two bytes per character
         byte[] asByte = new byte[characters * 2];

         for (int _ = 0; _ < characters; ++_)
         {
            // convert to 16 bit unicode = 2 bytes
            byte[] unicode = BitConverter.GetBytes(charField[_]);

            // preserve 2 bytes per character
            asByte[2 * _] = unicode[1];
            asByte[2 * _ + 1] = unicode[0];
         }

         oResult = new CodedByteStream(asByte);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Creates a <see cref="CodedByteStream"/> as the bytes representing the given string value as UTF-16 bytes.
      /// </summary>
      /// <param name="charField">The string value that is to be converted.</param>
      /// <param name="oResult">The <see cref="CodedByteStream"/> representation stored at this pointer.</param>
      /// <returns>True if conversion succeeded, false otherwise.</returns>
      public static bool ConvertW(this string charField, out CodedByteStream oResult)
      {
         ConvDetail convDetail;

         return ConvertW(charField, out oResult, out convDetail);
      }


      public static bool Convert(uint[] uval, out CodedByteStream oResult, out ConvDetail convDetail)
      {
         // create an byte array
         byte[] uBytes = new byte[uval.Length];

         // overwrite with values
         for (uint i = 0; i < uval.Length; i++)
         {
            // Each element becomes one byte, so values above 0xFF are rejected instead of being
            // truncated.
            if (uval[i] > 0xFF)
            {
               oResult = null;
               convDetail = ConvDetail.UNS_FIELD_ElementGreaterThanFF;
               return false;
            }

            uBytes[i] = (byte)uval[i];
         }

         oResult = new CodedByteStream(uBytes);

         convDetail = ConvDetail.Ok;
         return true;
      }

      #endregion public methods

      #region private methods

      /// <summary>
      ///    Helper function for byte stream serialization.
      /// </summary>
      /// <param name="byteStream">byte stream to be expanded.</param>
      /// <param name="chunk">string representing a byte encoded by hex, oct, bin or dec to be appended to the stream.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True, if the chunk was successfully added to the byte stream.</returns>
      private static bool AppendChunk(ByteStream byteStream, string chunk, out ConvDetail convDetail)
      {
         convDetail = ConvDetail.ComputationFailed;

         uint val;

         if (!StringUtil.Convert(chunk, out val))
         {
            return false;
         }

         // Each chunk must fit into one byte; larger values fail with ComputationFailed.
         if (val > 0xFF)
         {
            return false;
         }

         byteStream.Append((byte)val);

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Checks if the current loaded stream is available for Uint32 conversion operations.
      /// </summary>
      /// <remarks>
      ///    Whether it's an unsigned integer or a signed integer conversion operation to <see cref="Convert"/>.
      /// </remarks>
      /// <param name="streamLength">length of the stream to be checked for uint32 compatibility.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True, if the conversion was successfull.</returns>
      private static bool CheckInputFormat(int streamLength, out ConvDetail convDetail)
      {
         if (streamLength == 0)
         {
            convDetail = ConvDetail.ByteStreamEmpty;
            return false;
         }

         // Streams longer than 4 bytes cannot fit an int or uint; the 64-bit paths use the 8-byte
         // check instead.
         if (streamLength > 4)
         {
            convDetail = ConvDetail.INT_LargerThan4Bytes;
            return false;
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Checks if the current loaded stream is available for Uint64 conversion operations.
      /// </summary>
      /// <remarks>
      ///    Whether it's an unsigned integer or a signed integer conversion operation to <see cref="Convert"/>.
      /// </remarks>
      /// <param name="streamLength">length of the stream to be checked for uint64 compatibility.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <returns>True, if the conversion was successfull.</returns>
      private static bool CheckInputFormat64(int streamLength, out ConvDetail convDetail)
      {
         if (streamLength == 0)
         {
            convDetail = ConvDetail.ByteStreamEmpty;
            return false;
         }

         if (streamLength > 8)
         {
            convDetail = ConvDetail.INT64_LargerThan8Bytes;
            return false;
         }

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      ///    Copies the bytes from coded bytestream into an array that is reverted and of the length numberOfBytes.
      /// </summary>
      /// <param name="numberOfBytes">the minimum number of bytes in the resulting byte array.</param>
      /// <param name="codedByteStream">the bytes to be copied into the array.</param>
      /// <param name="isSigned">if true fills padding bytes with 0xFF in case of the head always indicates tail.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bytes">reference to the copied and reverted array.</param>
      /// <returns>True, if the bytes was successfully copied.</returns>
      private static bool GetRevertedBytesOfRequiredLength
         (int numberOfBytes,
          CodedByteStream codedByteStream,
          bool isSigned,
          out ConvDetail convDetail,
          out byte[] bytes)
      {
         CodedByteStream bytesToConvert = new CodedByteStream(codedByteStream);
         int availableBytes = bytesToConvert.Length;

         // the available bytes to convert may not exceed the desired length
         if (availableBytes > numberOfBytes)
         {
            // A one-byte dummy array is returned so the out parameter is assigned; callers must
            // not read it after a false return.
            bytes = new byte[1];
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         // if the available bytes do not fill the whole container..
         if (availableBytes < numberOfBytes)
         {
            // head is 0b00000000
            byte headValue = 0;

            // if marked as signed..
            if (isSigned && (bytesToConvert[0] & 0x80) > 0)
            {
               // .. and the head bytes is negative, then its 0b11111111
               headValue = 0xFF;
            }

            // fill head bytes (self-pad) with headValue
            for (int i = 0; i < (numberOfBytes - availableBytes); i++)
            {
               // Padding goes on the front because the stream is big-endian; the later Reverse
               // hands BitConverter a little-endian array.
               bytesToConvert.Insert(headValue, 0);
            }
         }

         // revert
         bytesToConvert.Reverse();

         // get bytes
         bytes = bytesToConvert.GetBytes;

         convDetail = ConvDetail.Ok;
         return true;
      }


      /// <summary>
      /// Copies the bytes from coded bytestream into an array that is reverted and of the length numberOfBytes.
      /// </summary>
      /// <param name="numberOfBytes">the minimum number of bytes in the resulting byte array.</param>
      /// <param name="bitLength">the actual number of bits represented by the bytes.</param>
      /// <param name="codedByteStream">the bytes to be copied into the array.</param>
      /// <param name="convDetail">Result code of this operation.</param>
      /// <param name="bytes">reference to the copied and reverted array.</param>
      /// <param name="isLong">indicator whether we work with 64 bit or not.</param>
      /// <returns>True, if the bytes was successfully copied.</returns>
      private static bool GetRevertedBytesOfRequiredLength
         (int numberOfBytes,
          int bitLength,
          CodedByteStream codedByteStream,
          out ConvDetail convDetail,
          out byte[] bytes,
          bool isLong)
      {
         int maxlen = isLong ? 8 : 4;

         CodedByteStream bytesToConvert = new CodedByteStream(codedByteStream);
         int availableBytes = bytesToConvert.Length;

         // the available bytes to convert may not exceed the desired length
         if (availableBytes > numberOfBytes)
         {
            bytes = new byte[1];
            convDetail = ConvDetail.ComputationFailed;
            return false;
         }

         // if the available bytes do not fill the whole container..
         if (availableBytes < numberOfBytes)
         {
            // ..then fill it
            for (int i = 0; i < numberOfBytes - availableBytes; i++)
            {
               // Zero bytes are inserted at the front; a negative value replaces them with 0xFF
               // further down.
               bytesToConvert.Insert(0, 0);
            }
         }

         // check head for bit-set's indicating a negative sign
         bool isNegative = false;

         // start is the index of the first byte that holds any of the bitLength bits after padding
         // to maxlen bytes; e.g. maxlen 4, bitLength 12 gives start 2.
         int start = maxlen - (int)Math.Ceiling(bitLength / (decimal)8);
         // Bit index of the sign bit in that byte, counted from the MSB; for maxlen 4 and
         // bitLength 12 it is 20 % 8 = 4.
         int index = ((maxlen * 8) - bitLength) % 8;
         if ((bytesToConvert[start] & mBitsSet[index]) > 0)
         {
            isNegative = true;
         }

         // if the MSB is negative
         if (isNegative)
         {
            // fill each bit left to MSB with ones
            if (availableBytes < numberOfBytes)
            {
               // Pad bytes were inserted at the front as zeros, so they are turned into 0xFF to
               // sign-extend a negative value.
               for (int i = 0; i < numberOfBytes - availableBytes; i++)
               {
                  bytesToConvert[i] = 0xFF;
               }
            }

            if (index > 0)
            {
               // Sets every bit left of the sign bit in its byte, completing the sign extension;
               // e.g. index 4 ORs in 0xF0.
               bytesToConvert[start] |= mCumBitsSet[index - 1];
            }
         }

         // revert
         bytesToConvert.Reverse();

         // get bytes
         bytes = bytesToConvert.GetBytes;

         convDetail = ConvDetail.Ok;
         return true;
      }

      #endregion private methods

      #region private fields

      /// <summary> Single bit per index, numbered from left (MSB) to right (LSB).</summary>
      private static readonly byte[] mBitsSet =
         { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };

      /// <summary> All bits set from the MSB up to and including the indexed bit.</summary>
      private static readonly byte[] mCumBitsSet =
         { 0x80, 0xC0, 0xE0, 0xF0, 0xF8, 0xFC, 0xFE, 0xFF };

      /// <summary> All bits set from the indexed bit down to the LSB.</summary>
      private static readonly byte[] mCumBitsSet2 =
         { 0xFF, 0x7F, 0x3F, 0x1F, 0x0F, 0x07, 0x03, 0x01 };

      /// <summary> Minimum two's complement int value per bit length.</summary>
      private static readonly int[] mMinInt2C =
         {
            0, -1, -2, -4, -8, -16, -32, -64, -128,
            -256, -512, -1024, -2048, -4096, -8192, -16384, -32768,
            -65536, -131072, -262144, -524288, -1048576, -2097152, -4194304, -8388608,
            -16777216, -33554432, -67108864, -134217728, -268435456, -536870912, -1073741824, -2147483648
         };

      /// <summary> Maximum int value per bit length.</summary>
      private static readonly int[] mMaxInt =
         {
            0, 0, 1, 3, 7, 15, 31, 63, 127,
            255, 511, 1023, 2047, 4095, 8191, 16383, 32767,
            65535, 131071, 262143, 524287, 1048575, 2097151, 4194303, 8388607,
            16777215, 33554431, 67108863, 134217727, 268435455, 536870911, 1073741823, 2147483647
         };

      /// <summary> Minimum two's complement long value per bit length.</summary>
      private static readonly long[] mMinLong2C =
         {
            0L, -1L, -2L, -4L, -8L, -16L, -32L, -64L, -128L,
            -256L, -512L, -1024L, -2048L, -4096L, -8192L, -16384L, -32768L,
            -65536L, -131072L, -262144L, -524288L, -1048576L, -2097152L, -4194304L, -8388608L,
            -16777216L, -33554432L, -67108864L, -134217728L, -268435456L, -536870912L, -1073741824L, -2147483648L,
            -4294967296L, -8589934592L, -17179869184L, -34359738368L, -68719476736L, -137438953472L, -274877906944L, -549755813888L,
            -1099511627776L, -2199023255552L, -4398046511104L, -8796093022208L, -17592186044416L, -35184372088832L, -70368744177664L, -140737488355328L,
            -281474976710656L, -562949953421312L, -1125899906842624L, -2251799813685248L, -4503599627370496L, -9007199254740992L, -18014398509481984L, -36028797018963968L,
            -72057594037927936L, -144115188075855872L, -288230376151711744L, -576460752303423488L, -1152921504606846976L, -2305843009213693952L, -4611686018427387904L, -9223372036854775808L
         };

      /// <summary> Maximum long value per bit length.</summary>
      private static readonly long[] mMaxLong =
         {
            0L, 0L, 1L, 3L, 7L, 15L, 31L, 63L, 127L,
            255L, 511L, 1023L, 2047L, 4095L, 8191L, 16383L, 32767L,
            65535L, 131071L, 262143L, 524287L, 1048575L, 2097151L, 4194303L, 8388607L,
            16777215L, 33554431L, 67108863L, 134217727L, 268435455L, 536870911L, 1073741823L, 2147483647L,
            4294967295L, 8589934591L, 17179869183L, 34359738367L, 68719476735L, 137438953471L, 274877906943L, 549755813887L,
            1099511627775L, 2199023255551L, 4398046511103L, 8796093022207L, 17592186044415L, 35184372088831L, 70368744177663L, 140737488355327L,
            281474976710655L, 562949953421311L, 1125899906842623L, 2251799813685247L, 4503599627370495L, 9007199254740991L, 18014398509481983L, 36028797018963967L,
            72057594037927935L, 144115188075855871L, 288230376151711743L, 576460752303423487L, 1152921504606846975L, 2305843009213693951L, 4611686018427387903L, 9223372036854775807L
         };

      #endregion private fields
   }
}
