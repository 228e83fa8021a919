/*
 * Holds a growable list of bytes and parses it from hex text. It renders the bytes as hex,
 * decimal, binary or octal text, increments, decrements or complements them in place, shifts them
 * by bits, and overwrites bit fields. All state is that one list, and GetBytes always hands out a
 * fresh array copy of it. Replace is the bit-level entry point: it pads the source and the target
 * as needed, and for unaligned fields it calls ReplaceWithBitOffset, which uses ShiftLeft or
 * ShiftRight and then masks. Equality and ordering go through CompareTo and a ByteArrayComparer,
 * after the operators have settled null operands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vector.Conversions.Utils;
using System.Globalization;


namespace Vector.Conversions.ByteStreams
{
    /// <summary>
    /// Wherever the stream is treated as a number (++, --, shifts, Replace), index 0 is the most
    /// significant byte.
    /// </summary>
    public class ByteStream: IComparable
    {
        #region ConstructorsFinalizers
        public ByteStream()
        {
        }

        /// <summary>
        /// Fills with byteLength copies of fillByte, so (3, 0xFF) gives FF FF FF.
        /// </summary>
        public ByteStream(int byteLength, byte fillByte= 0)
        {
            SetBytes(byteLength, fillByte);
        }

        public ByteStream(byte[] byteArr)
        {
            SetBytes(byteArr);
        }

        /// <summary>
        /// Takes exactly byteLength bytes from byteArr, zero-filling past its end (see
        /// SetBytes(byte[], int)).
        /// </summary>
        public ByteStream(byte[] byteArr, int byteLength)
        {
            SetBytes(byteArr, byteLength);
        }

        /// <summary>
        /// The bool result of SetBytes is dropped here, so text that fails to parse leaves whatever
        /// bytes were read before the failure, possibly none.
        /// </summary>
        public ByteStream(string byteString)
        {
            SetBytes(byteString);
        }

        /// <summary>
        /// The object cast bypasses the overloaded ==, so the null test does not call operator ==.
        /// A null source leaves the new stream empty; otherwise the list is copied, so later
        /// changes to either stream do not reach the other.
        /// </summary>
        public ByteStream(ByteStream copyByteStream)
        {
            if ( (object)copyByteStream != null ) {
                mData= new List<byte>( copyByteStream.mData );
            }
        }
        #endregion ConstructorsFinalizers

        /// <summary>
        /// A rhs that is not a ByteStream becomes null through as, and == then returns false
        /// because this is non-null.
        /// </summary>
        public override bool Equals(object rhs)
        {
            return this == (rhs as ByteStream);
        }

        /// <summary>
        /// A constant hash stays consistent with Equals even though contents can change after a
        /// stream is stored; every instance shares one hash value.
        /// </summary>
        public override int GetHashCode()
        { 
            return 0;
        }

        #region Operators
        /// <summary>
        /// Null operands are settled with object casts before CompareTo runs, because CompareTo
        /// reads its argument's bytes and the cast in it cannot handle null.
        /// </summary>
        public static bool operator == (ByteStream lhs, ByteStream rhs)
        {
            if ( (object)lhs == null && (object)rhs == null ) {
                return true;
            }
            if ( (object)lhs == null || (object)rhs == null ) {
                return false;
            }
            if ( lhs.GetBytes == null && rhs.GetBytes == null ) {
                return true;
            }
            if ( lhs.GetBytes == null || rhs.GetBytes == null ) {
                return false;
            }

            // Equal when the comparer returns 0; how lengths and byte values are ranked is decided
            // by ByteArrayComparer.
            return lhs.CompareTo(rhs) == 0;
        }

        public static bool operator != (ByteStream lhs, ByteStream rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A null operand ranks below any stream, and two nulls are neither greater nor less than
        /// each other, matching operator &lt;.
        /// </summary>
        public static bool operator >(ByteStream lhs, ByteStream rhs)
        {
            if ( (object)lhs == null && (object)rhs == null ) {
                return false;
            }
            if ( (object)lhs == null ) {
                return false;
            }
            if ( (object)rhs == null ) {
                return true;
            }
            return lhs.CompareTo(rhs) > 0;
        }

        public static bool operator <(ByteStream lhs, ByteStream rhs)
        {
            if ( (object)lhs == null && (object)rhs == null ) {
                return false;
            }
            if ( (object)lhs == null ) {
                return true;
            }
            if ( (object)rhs == null ) {
                return false;
            }
            return lhs.CompareTo(rhs) < 0;
        }

        /// <summary>
        /// Built from == and &gt;, so two nulls give true, and a null compared with a stream
        /// follows the null-is-smallest rule.
        /// </summary>
        public static bool operator >=(ByteStream lhs, ByteStream rhs)
        {
            return lhs == rhs || lhs > rhs;
        }

        public static bool operator <=(ByteStream lhs, ByteStream rhs)
        {
            return lhs == rhs || lhs < rhs;
        }

        /// <summary>
        /// Adds one to the stream as a big-endian unsigned number, changing lhs in place and
        /// returning the same instance. Trailing FF bytes become 00 and the carry moves left: 01 FF
        /// gives 02 00, and FF FF wraps to 00 00. An empty stream comes back unchanged.
        /// </summary>
        public static ByteStream operator ++(ByteStream lhs)
        {
            for (int i = lhs.Length - 1; i >= 0; i--) {
                if (lhs [i] < 255) {
                    lhs [i]++;
                    return lhs;
                }
                lhs [i] = 0;
            }
            return lhs;
        }

        /// <summary>
        /// Subtracts one in place, borrowing from the right: 02 00 gives 01 FF, and 00 00 wraps to
        /// FF FF.
        /// </summary>
        public static ByteStream operator --(ByteStream lhs)
        {
            for ( int i = lhs.Length - 1; i >= 0; i-- ) {
                if ( lhs[ i ] > 0 ) {
                    lhs[ i ]--;
                    return lhs;
                }
                lhs[ i ] = 0xff;
            }
            return lhs;
        }

        /// <summary>
        /// For a byte, 0xff - b equals ~b, so each byte is complemented in place: 0F A0 becomes F0
        /// 5F.
        /// </summary>
        public static ByteStream operator ~(ByteStream lhs)
        {
            for ( int i = lhs.Length - 1; i >= 0; i-- ) {
                lhs[ i ]= (byte)(0xff - lhs[ i ]);
            }
            return lhs;
        }
        #endregion

        #region Properties
        public int Length
        {
            get
            {
                return mData.Count;
            }
        }
        /// <summary>
        /// A new array is built on every read, so callers may change it without touching the
        /// stream.
        /// </summary>
        public byte[] GetBytes
        {
            get
            {
                return mData.ToArray();
            }
        }
        /// <summary>
        /// Reads and writes the list directly; an index outside 0..Length-1 throws
        /// ArgumentOutOfRangeException from List.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                return mData[ index ];
            }
            set
            {
                mData[ index ]= value;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Replaces the contents with nBytes copies of fillByte; zero or a negative count gives an
        /// empty stream.
        /// </summary>
        public void SetBytes(int nBytes, byte fillByte= 0)
        {
            mData.Clear();
            for ( int i= 0; i < nBytes; i++ ) {
                mData.Add( fillByte );
            }
        }

        /// <summary>
        /// Copies byteArr in after clearing; a null array throws from AddRange.
        /// </summary>
        public void SetBytes(byte[] byteArr)
        {
            mData.Clear();
            mData.AddRange( byteArr );
        }

        /// <summary>
        /// Keeps exactly nBytes bytes, truncating the array or zero-filling at the end: 01 02 03
        /// with 5 gives 01 02 03 00 00, and with 2 gives 01 02.
        /// </summary>
        public void SetBytes(byte[] byteArr, int nBytes)
        {
            mData.Clear();
            for ( int i= 0; i < nBytes; i++ ) {
                mData.Add(i< byteArr.Length? byteArr[ i ]:(byte)0);
            }
        }

        /// <summary>
        /// Parses hex text and reports success. The stream is cleared first, and on a false result
        /// it keeps the bytes already added. Whitespace-only text gives false and an empty stream.
        /// </summary>
        public bool SetBytes(string byteString)
        {
            mData.Clear();
            byteString= byteString.Trim();

            string[] byteStrings= byteString.Split( new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
            if ( byteStrings.Length == 0 ) {
                return false;
            }
            // With several space-separated tokens, each token is one byte of one or two hex
            // digits, so "12 0x3 [0x]ff" gives 12 03 03 FF minus nothing else: 12 03 FF. A token
            // with three or more digits fails.
            if ( byteStrings.Length > 1 ) {
                foreach ( var bs in byteStrings ) {
                    var bStr= bs;
                    
                    // [0x] is removed before 0x, because removing 0x first would leave "[]", which
                    // then fails to parse.
                    bStr= bStr.Replace( "[0x]", string.Empty );                 
                    bStr= bStr.Replace( "0x", string.Empty );
                    if( bStr.Length < 1 ) {
                        return false;
                    }
                    if( bStr.Length > 2 ) {
                        return false;
                    }
                    byte b;
                    if ( !byte.TryParse( bStr, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b ) ) {
                        return false;
                    }
                    mData.Add( b );
                }
                return true;
            }

            // A single token is one big-endian hex number, and only a leading 0x or [0x] is
            // stripped.
            if( byteString.StartsWith( "0x" ) ) {
                byteString= byteString.Substring( 2 );
            } else if( byteString.StartsWith( "[0x]" ) ) {
                byteString= byteString.Substring( 4 );
            }

            // An odd digit count gets a leading 0 so that digits pair from the right: ABC becomes
            // 0ABC, giving 0A BC.
            if( byteString.Length % 2 != 0) {
                byteString= "0" + byteString;
            }

            for ( int i= 0, j= byteString.Length / 2; i < j; i++ ) {
                var content= byteString.Substring( i*2, 2 );
                byte data;
                if ( !byte.TryParse( content, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data ) ) {
                    return false;
                }
                mData.Add( data );
            }
            return true;
        }

        public void Clear()
        {
            mData.Clear();
        }

        public void Append(byte valueToAppend)
        {
            mData.Add(valueToAppend);
        }

        public void Append(ByteStream byteStreamToAppend)
        {
            mData.AddRange(byteStreamToAppend.GetBytes);
        }

        /// <summary>
        /// The argument order is data then index, the reverse of List.Insert; an index equal to
        /// Length appends.
        /// </summary>
        public void Insert(byte data, int index)
        {
            mData.Insert(index, data);
        }

        /// <summary>
        /// Keeps count bytes starting at index and drops the rest, so 01 02 03 04 with (1, 2)
        /// leaves 02 03. Bad arguments throw before anything changes.
        /// </summary>
        public void Crop(int index, int count)
        {
            if (index < 0) {
                throw new ArgumentOutOfRangeException();
            }
            if (count < 0) {
                throw new ArgumentOutOfRangeException();
            }
            if (index + count > Length) {
                throw new ArgumentException();
            }
            mData = mData.Skip(index).Take(count).ToList();
        }

        /// <summary>
        /// Shifts the whole stream toward index 0 by iNumberOfBits, with Length unchanged; bits
        /// leaving byte 0 are lost and zeros enter at the end. Target byte j = i - iByteOffset gets
        /// source byte i shifted left, ORed with the top bits of byte i + 1. For example, 12 34
        /// shifted by 4 gives 20|03 = 23 and then 40, so 23 40.
        /// </summary>
        public void ShiftLeft(int iNumberOfBits)
        {
            int iBitOffset= iNumberOfBits % 8;
            int iByteOffset= iNumberOfBits / 8;

            if ( ( iBitOffset == 0 && iByteOffset == 0 ) || Length == 0 ) {
                return;
            }

            byte[] oldBuf = GetBytes;
            // Target bytes that no source byte lands on keep their zero, which is how a shift of
            // 12 turns 12 34 into 40 00.
            byte[] newBuf= new byte[ Length ];

            // initialize first element because of left shift
            newBuf.SetValue( (byte)0, 0 );

            for ( int i = 0; i < Length; i++ ) {
                byte first, second;
                int j;

                // current  byte
                first = oldBuf[ i ];
                first <<= iBitOffset;

                // next byte
                j = i - iByteOffset ;
                second = 0;
                // The next byte is used only if it exists, so the last byte gets zeros in its low
                // bits. When iBitOffset is 0, shifting right by 8 yields 0, and whole-byte shifts
                // just move bytes.
                if ( j >= 0 && (i + 1) < Length ) {
                    second = oldBuf[ i + 1 ];
                }
                second >>= ( 8 - iBitOffset );

                if( j >= 0 ) {
                    newBuf[ j ] = (byte)(first | second);
                }
            }

            SetBytes( newBuf );
        }

        /// <summary>
        /// Mirrors ShiftLeft toward the end of the stream. Target byte j = i + iByteOffset gets
        /// byte i shifted right, ORed with the low bits of byte i - 1 moved to the top. For
        /// example, 12 34 shifted by 4 gives 01 23; bits pushed past the last byte are lost.
        /// </summary>
        public void ShiftRight(int iNumberOfBits)
        {
            int iBitOffset= iNumberOfBits % 8;
            int iByteOffset= iNumberOfBits / 8;

            if ( ( iBitOffset == 0 && iByteOffset == 0 ) || Length == 0 ) {
                return;
            }

            byte[] oldBuf = GetBytes;
            byte[] newBuf= new byte[ Length ];

            // initialize first element because of right shift
            newBuf.SetValue( (byte)0, 0 );

            for ( int i = 0; i < Length; i++ ) {
                byte first, second;
                int j;

                // current  byte
                first = oldBuf[ i ];
                first >>= iBitOffset;

                // previous byte
                j = i + iByteOffset ;
                second = 0;
                if ( j < Length && i > 0) {
                    second = oldBuf[ i - 1 ];
                }
                second <<= ( 8 - iBitOffset );

                if( j < Length ) {
                    newBuf[ j ] = (byte)(first | second);
                }
            }

            SetBytes( newBuf );
        }

        /// <summary>
        /// Reverses the byte order in place, so 01 02 03 becomes 03 02 01.
        /// </summary>
        public void Reverse()
        {
            mData.Reverse();
        }

        /// <summary>
        /// Overwrites replaceBitLength bits of this stream with the lowest replaceBitLength bits of
        /// replaceStream's first ceil(replaceBitLength / 8) bytes. The field starts replaceBitPos
        /// bits below the most significant bit of byte replaceBytePos. The stream grows with zero
        /// bytes when the field reaches past its end.
        /// </summary>
        public void Replace(ByteStream replaceStream, int replaceBytePos, int replaceBitPos, int replaceBitLength)
        {
            if (replaceBitLength == 0) {
                return;
            }

            // Counts the source bytes the field spans: 12 bits need 2 bytes and 8 bits need 1.
            int replaceByteLength= (replaceBitLength + 7) / 8;
            int replaceStreamLength= replaceStream.Length;

            // A short source is left-padded with zero bytes on a copy, so its value stays
            // right-aligned, and then the call repeats: for 12 bits, AB becomes 00 AB.
            // replaceStream itself is not changed.
            if ( replaceStreamLength < replaceByteLength ) {
                ByteStream byteStream = new ByteStream(replaceStream);
                PadWithZeros(replaceByteLength, byteStream);
                Replace(byteStream, replaceBytePos, replaceBitPos, replaceBitLength);
                return;
            }

            // Writing beyond the end pads the gap; for a byte-aligned write the source's first
            // replaceByteLength bytes are then simply appended.
            if (replaceBytePos >= Length) {
                int lengthToPad= replaceBytePos - Length ;
                PadEnd(0, lengthToPad);

                if (replaceBitPos == 0 && replaceBitLength % 8 == 0) {
                    Append(new ByteStream(replaceStream.GetBytes, replaceByteLength));
                    return;
                }
            }

            // Finds the index of the last target byte the field touches: byte 2, bit 3 and 10 bits
            // give 2 + (3 + 10 - 1) / 8 = 3. The stream then grows with zeros to include that
            // byte.
            int partlyUsedLastPos= replaceBytePos + ((replaceBitPos+replaceBitLength-1) / 8);

            if( partlyUsedLastPos >= Length ) {
                int increase_len = (partlyUsedLastPos + 1) - Length;
                PadEnd(0, increase_len);
            }

            // simple case: bit alignment ok, no shift, no restore operation is sufficient
            if (replaceBitPos == 0 && replaceBitLength % 8 == 0) {

                // Because the bit length is a multiple of 8, this equals replaceByteLength; any
                // further bytes in a longer source are ignored.
                var requiredByteCount = 1 + (replaceBitLength - 1) / 8;

                for (int i= replaceBytePos; i < replaceBytePos + requiredByteCount; i++) {
                    this[i]= replaceStream[i - replaceBytePos];
                }
            }
            else {
                ReplaceWithBitOffset(replaceStream, replaceBytePos, replaceBitPos, replaceBitLength);
            }

        }

        /// <summary>
        /// Discards all bytes: the new list only reserves len capacity, so Length becomes 0, and a
        /// negative len throws.
        /// </summary>
        public void ResizeUnchecked(int len)
        {
            mData= new List<byte>(len);
        }

        public override string ToString()
        {
            return ToString(OutputFormat.ShortNoX);
        }

        /// <summary>
        /// An empty stream renders as the empty string in every format. Hex variants are picked in
        /// ToString_Hex, which treats any format it does not list as LongX.
        /// </summary>
        public string ToString(OutputFormat format)
        {
            if( Length == 0) {
                return string.Empty;
            }

            switch( format ) {
                case OutputFormat.Dec:
                    return ToString_Dec();

                case OutputFormat.Bin:
                    return ToString_Bin();

                case OutputFormat.Oct:
                    return ToString_Oct();

                default:
                    return ToString_Hex( format );
            }
        }
        #endregion Methods

        #region Implementation
        /// <summary>
        /// Appends count copies of value; zero or a negative count appends nothing.
        /// </summary>
        void PadEnd(byte value, int count)
        {
            for (int i = 0; i < count; i++) {
                Append( value );
            }
        }

        /// <summary>
        /// Writes decimal bytes separated by single spaces, so 12 FF gives "18 255".
        /// </summary>
        string ToString_Dec()
        {
            StringBuilder sb= new StringBuilder();
            for ( int i= 0; i < Length; i++ ) {
                sb.Append( GetBytes[ i ].ToString( "d" ) );
                if ( i < Length - 1 ) {
                    sb.Append(" ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes each byte as % followed by eight binary digits, so 05 gives %00000101.
        /// </summary>
        string ToString_Bin()
        {
            StringBuilder sb= new StringBuilder();
            for ( int i= 0; i < Length; i++ ) {
                sb.AppendFormat("%{0}", Convert.ToString(GetBytes[i], 2).PadLeft(8, '0'));
                if ( i < Length - 1 ) {
                    sb.Append(" ");
                }
            }
            return sb.ToString();
        }
         
        /// <summary>
        /// Writes octal prefixed by o and without padding, so 08 gives o10 and 40 gives o100.
        /// </summary>
        string ToString_Oct()
        {
            StringBuilder sb= new StringBuilder();
            for( int i= 0; i < Length; i++ ) {
                sb.AppendFormat("o{0}", Convert.ToString(GetBytes[i], 8));
                if ( i < Length - 1 ) {
                    sb.Append(" ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// BitConverter writes 12-34, and the dash is then removed or replaced: ShortNoX gives
        /// 1234, ShortX 0x1234, LongNoX 12 34 and LongX 0x12 0x34.
        /// </summary>
        string ToString_Hex(OutputFormat format)
        {
            var data= BitConverter.ToString( GetBytes );
            switch( format ) {
                case OutputFormat.ShortNoX:
                    return data.Replace("-", "");
                case OutputFormat.ShortX:
                    return "0x" + data.Replace("-", "");
                case OutputFormat.LongNoX:
                    return data.Replace("-", " ");
                case OutputFormat.LongX:
                default:
                    return "0x" + data.Replace("-", " 0x");
            }
        }

        /// <summary>
        /// Handles an unaligned field. The field's bits start firstRemainderBitPos bits below the
        /// top of the source's first byte, so a copy is shifted by replaceBitPos -
        /// firstRemainderBitPos to make them start at replaceBitPos. Masks then clear the field in
        /// the target's first and last bytes, the inner bytes are zeroed, and the copy is ORed in.
        /// Example: 4 bits from 0B at bit 2 give remainder 4; a left shift of 2 gives 2C, and masks
        /// C0 | 03 = C3 keep the target's other bits.
        /// </summary>
        void ReplaceWithBitOffset(ByteStream replaceStream, int replaceBytePos, int replaceBitPos, int replaceBitLength)
        {
            // Counts the unused leading bits in the source's first byte: 4 bits give 4, 12 bits
            // give 4 and 16 bits give 0.
            int firstRemainderBitPos= ( 8 - replaceBitLength % 8 ) % 8;

            // save the size of the replaceStream.
            int sourceLength= replaceStream.Length;

            // calculate the size of the replaceStream if the termReplaceBits are placed in a new bytestream without shifting.
            int tempLength= (replaceBitLength + replaceBitPos + 7) / 8;

            // use the larger of these two sizes.
            tempLength = tempLength < sourceLength? sourceLength: tempLength;
            ByteStream replaceStreamCopy= new ByteStream(replaceStream);

            // add bytes to the end of the replaceStream if needed.
            if ( tempLength > sourceLength ) {
                replaceStreamCopy.PadEnd( 0, tempLength - sourceLength );
            }

            int shiftAmount = replaceBitPos - firstRemainderBitPos;
            if (shiftAmount != 0) {
                if (shiftAmount < 0) {
                    // shift left
                    int shiftAmountNeg = Math.Abs(shiftAmount);
                    replaceStreamCopy.ShiftLeft( shiftAmountNeg );
                }
                else {
                    // shift right
                    replaceStreamCopy.ShiftRight( shiftAmount );
                }
            }

            // calculate the positions of the last bytes in our replaceStream
            int lastPos         = tempLength - 1;
            // With two bytes there are no inner bytes, and 0 turns off the zeroing loop below.
            int secondLastPos   = (tempLength > 2)? tempLength - 2: 0;

            // calculate the masks needed for the first, and last bytes in our replaceStream
            int firstMaskPosition= (8 - replaceBitPos) % 8;
            // A field starting at bit 0 gives position 8, and 0xFF << 8 cast to byte is 0, so no
            // bits of the first target byte are kept.
            if (firstMaskPosition == 0) {
                firstMaskPosition = 8;
            }
            byte firstMask= (byte)( 0xFF << firstMaskPosition );

            // lastMask keeps the bits after the field's end in the last byte. An end on a byte
            // boundary gives 0xFF >> 8 = 0, which keeps none.
            int lastMaskPosition= (replaceBitPos + replaceBitLength) % 8;
            if (lastMaskPosition == 0) {
                lastMaskPosition = 8;
            }
            byte lastMask= (byte)( 0xFF >> lastMaskPosition );
            byte fullMask, notFullMask;

            // if only one byte is affected, combine the first and last masks.
            if ( lastPos == 0 ) {
                // In the one-byte case, both masks mark the target bits to keep, and their
                // complement limits the copy to the field bits.
                fullMask= (byte)(firstMask | lastMask);
                replaceStreamCopy[ 0 ] &= (byte)~fullMask;
                this[ replaceBytePos ]   &= fullMask;
                this[ replaceBytePos ]   |= replaceStreamCopy[ 0 ];
                return;
            }

            // mask out the bits in the first byte of our replaceTextStream.
            replaceStreamCopy[ 0 ]&= (byte)~firstMask;
            // Clears the copy's bits outside the field at both ends, then clears the field bits in
            // the target's first and last bytes.
            replaceStreamCopy[ lastPos ] &= (byte)~lastMask;

            this[ replaceBytePos ]   &= firstMask;
            this[ replaceBytePos + lastPos ]   &= lastMask;


            // fill all the bits between shifted bytes in the replace stream.
            if (secondLastPos > 0) {
                // Inner target bytes lie wholly inside the field, so they are cleared before the
                // OR.
                for( int i= 0; i < secondLastPos; i++) {
                    this[ replaceBytePos + 1 + i ]= 0;
                }
            }

            // now or them together
            for ( int i= 0; i < tempLength; i++ ) {
                // The OR merges the copy into the target bits that were just cleared.
                this[ replaceBytePos + i ] |= replaceStreamCopy[ i ];
            }
        }

        /// <summary>
        /// Left-pads byteStream with zero bytes up to length, which keeps a big-endian value the
        /// same: AB padded to 3 gives 00 00 AB. A stream that is already long enough is left as it
        /// is.
        /// </summary>
        void PadWithZeros(int length, ByteStream byteStream)
        {
            int zeros_length = length - byteStream.Length;
            if (zeros_length > 0) {
                for (int i = 0; i < zeros_length; i++) {
                    byteStream.Insert(0x00, 0);
                }
            }
        }
        #endregion implementation

        /// <summary>
        /// Used by CompareTo, which passes it fresh array copies from both streams.
        /// </summary>
        protected readonly ByteArrayComparer mByteArrayComparer = new ByteArrayComparer();
        List<byte> mData= new List<byte>();
        /// <summary>
        /// The argument is cast to ByteStream, so any other object type throws
        /// InvalidCastException, and a null argument throws when its bytes are read.
        /// </summary>
        public int CompareTo(object obj)
        {
            return mByteArrayComparer.Compare(GetBytes, ((ByteStream)obj).GetBytes);
        }
    }
}
