/*
 * Raw-data byte stream that adds nothing to ByteStream except forwarding constructors and
 * operators that return a RawByteStream.
 */
namespace Vector.Conversions.ByteStreams
{
    public class RawByteStream: ByteStream
    {
        #region ConstructorsFinalizers
        public RawByteStream() {}
        public RawByteStream(int byteLength, byte fillByte = 0) : base(byteLength, fillByte) { }
        public RawByteStream( byte[] data ) : base( data ) { }
        public RawByteStream( byte[] data, int byteLength ) : base( data, byteLength ) { }
        public RawByteStream( string byteString ) : base( byteString ) { }
        public RawByteStream( ByteStream byteStream ) : base( byteStream ) { }
        #endregion ConstructorsFinalizers

        #region Operators
        /// <summary>
        /// Assigning to a ByteStream variable makes ++ bind to the base operator, which increments
        /// lhs in place. The result is then copied into a new RawByteStream, so the operand changes
        /// too and the returned object is a separate one.
        /// </summary>
        public static RawByteStream operator ++( RawByteStream lhs )
        {
            ByteStream r= lhs;
            return new RawByteStream( ++r );
        }

        public static RawByteStream operator --( RawByteStream lhs )
        {
            ByteStream r= lhs;
            return new RawByteStream( --r );
        }

        public static RawByteStream operator ~( RawByteStream lhs )
        {
            ByteStream r= lhs;
            return new RawByteStream( ~r );
        }
        #endregion
    }
}
