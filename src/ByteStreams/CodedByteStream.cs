using System.Linq;
using System.Text;

namespace Vector.Conversions.ByteStreams
{
    /// <summary>
    /// Coded values that step in plain binary or in BCD depending on the encoding passed in.
    /// </summary>
    public class CodedByteStream: ByteStream
    {
        #region ConstructorsFinalizers
        public CodedByteStream() {}
        public CodedByteStream(int byteLength, byte fillByte = 0) : base(byteLength, fillByte) { }
        public CodedByteStream( byte[] data ) : base( data ) { }
        public CodedByteStream( byte[] data, int byteLength ) : base( data, byteLength ) { }
        public CodedByteStream( string byteString ) : base( byteString ) { }
        public CodedByteStream( ByteStream byteStream ) : base( byteStream ) { }
        #endregion ConstructorsFinalizers

        #region Operators
        /// <summary>
        /// Unlike the base operator, this returns a new wrapper, but the base ++ has already
        /// changed lhs in place.
        /// </summary>
        public static CodedByteStream operator ++( CodedByteStream lhs )
        {
            ByteStream r= lhs;
            return new CodedByteStream( ++r );
        }

        public static CodedByteStream operator --( CodedByteStream lhs )
        {
            ByteStream r= lhs;
            return new CodedByteStream( --r );
        }

        public static CodedByteStream operator ~( CodedByteStream lhs )
        {
            ByteStream r= lhs;
            return new CodedByteStream( ~r );
        }
        #endregion

        #region methods

        /// <summary>
        /// For plain encoding the default branch changes this instance itself, while the BCD
        /// branches work on a copy.
        /// </summary>
        public CodedByteStream GetNextCodedByteStream( Conversions.Encoding encoding= Conversions.Encoding.none )
        {
            switch( encoding ) {
                case Conversions.Encoding.bcd:
                case Conversions.Encoding.bcd64:
                    return GetNextCodedByteStreamBcdP;
                case Conversions.Encoding.bcdu:
                    return GetNextCodedByteStreamBcdUP;
                default:
                    CodedByteStream next= this;
                    return ++next;
            }
        }

        public CodedByteStream GetPreviousCodedByteStream(Conversions.Encoding encoding= Conversions.Encoding.none)
        {
            switch( encoding ) {
                case Conversions.Encoding.bcd:
                case Conversions.Encoding.bcd64:
                    return GetPreviousCodedByteStreamBcdP;
                case Conversions.Encoding.bcdu:
                    return GetPreviousCodedByteStreamBcdUP;
                default:
                    CodedByteStream previous= this;
                    return --previous;
            }
        }
        #endregion
        #region Implementation
        /// <summary>
        /// Packed BCD increment, two decimal digits per byte: 0x19 becomes 0x20 and 0x99 0x99 wraps
        /// to 0x00 0x00.
        /// </summary>
        CodedByteStream GetNextCodedByteStreamBcdP
        {
            get {
                // bcdP increment method performs packed bcd arithmetic 
                // and operates with the full precision of the coded type.

                var newBytes= new CodedByteStream( this );
                bool carry= true;

                // check all bytes ... starting at the last byte.
                for( int i= newBytes.Length - 1; i >= 0; i-- ) {

                    // get the low nibble
                    byte lowNibble = (byte)(newBytes[ i ] & 0x0f);

                    // get the high nibble
                    byte highNibble = (byte)(newBytes[ i ] >> 4);

                    // increment nibble only on first call or if one of the nibbles is invalid
                    if ( carry || lowNibble > 9 || highNibble > 9 ) {

                        // increment low nibble only if there is a carry
                        if ( carry ) {
                            ++lowNibble;
                        }

                        // do carry handling for low nibble
                        if ( lowNibble > 9 ) {
                            lowNibble = 0;
                            ++highNibble;
                        }

                        // do carry handling  for high nibble
                        if ( highNibble > 9 ) {
                            // higherNibble wrapped to zero so  we have a carry
                            newBytes[ i ] = 0;
                            carry = true;
                            continue;
                        }

                        // eliminate a second carry over
                        carry = false;

                        // build the new byte
                        newBytes[ i ] = (byte)((highNibble * 0x10) + lowNibble);
                    }
                }
                return newBytes;
            }
        }

        /// <summary>
        /// Packed BCD decrement: 0x20 becomes 0x19 and all zero wraps to all 0x99.
        /// </summary>
        CodedByteStream GetPreviousCodedByteStreamBcdP
        {
            get { 
                // bcdP decrement method performs packed bcd arithmetic 
                // and operates with the full precision of the coded type.

                CodedByteStream newBytes = new CodedByteStream( this );
                bool carry = true;

                // check all bytes ... starting at the last byte.
                for ( int i= newBytes.Length - 1; i >= 0; i-- ) {

                    // get the low nibble
                    byte lowNibble = (byte)(newBytes[i] & 0x0f);

                    // get the high nibble
                    byte highNibble = (byte)(newBytes[ i ] >> 4);

                    // decrement nibble only on first call or if one of the nibbles is invalid
                    if ( carry || lowNibble > 9 || highNibble > 9 ) {

                        // decrement low nibble
                        if (carry) {

                            // decrement low nibble if it is not 0
                            if (lowNibble > 0) {
                                carry = false;
                                --lowNibble;
                            }
                            // decrement high nibble that has a carry; the low nibble becomes 9
                            else if ( highNibble > 0 ) {
                                carry = false;
                                --highNibble;
                                lowNibble = 9;
                            }
                            // if both nibbles are 0 than for the case of a carry wrap to all 9's 
                            else {
                                // borrow back
                                lowNibble = highNibble = 9;
                            }
                        }

                        // if the high nibble is invalid set the whole byte to 99
                        if (highNibble > 9) {
                            newBytes[ i ] = 0x99;
                            continue;
                        }

                        // do borrow handling for low nibble
                        if ( lowNibble > 9 ) {
                            lowNibble = 9;
                        }

                        // build the new byte
                        newBytes[ i ] = (byte)(highNibble * 0x10 + lowNibble);
                    }
                }
                return newBytes;
            }
        }

        /// <summary>
        /// Unpacked BCD: each byte holds a single digit from 0 to 9, e.g. 01 09 becomes 02 00.
        /// </summary>
        CodedByteStream GetNextCodedByteStreamBcdUP
        {
            get {
                // -------------------------------------------------------bcdU increment method
                // operates with the full precision of the coded type, but treats each byte
                // as if it were an unpacked bcd value.  in other words, each
                // byte is treated independently.  carrys only happen if a byte is
                // bigger then 9 not carry overs from low nibble to high nibble !!!!
                // ---------------------------------------------------------
                var newBytes= new CodedByteStream( this );
                bool carry = true;

                // check all bytes ... starting with the last byte.
                for( int i= newBytes.Length - 1; i >= 0; i-- ) {

                    // increment byte only if there is a carry and the byte is below 0x10
                    if( carry && newBytes[i] < 0x10 ) {
                        ++newBytes[ i ];
                    }

                    // really important - for every other byte we have no carry over
                    carry = false;

                    // Handle carry wraps for every byte
                    if (newBytes[i] > 9) {
                        newBytes[ i ] = 0;
                        carry = true;
                    }
                }
                return newBytes;
            }
        }

        /// <summary>
        /// Unpacked BCD decrement: 01 00 becomes 00 09, and all zero wraps to all nines.
        /// </summary>
        CodedByteStream GetPreviousCodedByteStreamBcdUP
        {
            get {
                // -------------------------------------------------------bcdU decrement method
                // operates with the full precision of the coded type, but treats each byte
                // as if it were an unpacked bcd value.  in other words, each
                // byte is treated independently.
                // ---------------------------------------------------------
                CodedByteStream newBytes= new CodedByteStream( this );
                var carry = true;

                for( int i = newBytes.Length - 1; i >= 0; i-- ) {
                    if( carry ) {
                        if( newBytes[ i ] > 0 ) {
                            carry = false;
                            --newBytes[ i ];
                        } else {
                            newBytes[ i ] = 9;
                        }
                    }
                    // check if upper nibble has to much value ...
                    // we don't do a carry over here !!!! -->> we don't touch the next byte !!!
                    if( newBytes[ i ] > 0x09 ) {
                        newBytes[ i ] = 0x09;
                    }
                }
                return newBytes;
            }
        }
        #endregion
    }
}
