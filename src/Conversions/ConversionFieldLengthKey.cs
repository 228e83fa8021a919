namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// No-size-info field whose actual length comes from another field, named by
    /// LengthKeyQualifier.
    /// </summary>
    public class ConversionFieldLengthKey : ConversionFieldNoSizeInfo, IConversionFieldLengthKey
    {
        #region constructors
        /// <summary>
        /// Default constructor for a new length-key conversion field.
        /// </summary>
        /// <param name="lengthKeyQualifier">
        /// Identifier of the conversion field with size info that contains the
        /// length (in the coded byte stream).
        /// </param>
        public ConversionFieldLengthKey(string lengthKeyQualifier)
        {
            // The qualifier is stored as given; it is not checked here that the named field
            // exists.
            LengthKeyQualifier = lengthKeyQualifier;
        }
        #endregion

        #region IConversionFieldWithLengthKey methods

        /// <summary>
        /// Gets the identifier of the conversion field with size info that contains
        /// the length (in the coded byte stream).
        /// </summary>
        /// <value>
        /// Identifier of the conversion field with size info that contains the
        /// length (in the coded byte stream).
        /// </value>
        public string LengthKeyQualifier { get; private set; }
        #endregion

        #region IConversionFieldBitLengthNoSizeInfo methods

        /// <summary>
        /// Gets or sets the fix bit length (is identical with minimum and maximum
        /// bit length). Setting the fix bit length affects minimum and maximum bit length.
        /// </summary>
        /// <remarks>
        /// Used by <see cref="Conversions.Conversion"/> to calculate value in
        /// physical representation.
        /// </remarks>
        public override int BitLength
        {
            // A length-key field has a single fixed length, so setting it also sets both bounds.
            get { return mBitLength; }
            set
            {
                // All three are written together so that BitLength, MinBitLength and MaxBitLength
                // stay equal.
                mBitLength = value;
                MinBitLength = value;
                MaxBitLength = value;
            }
        }
        #endregion

        #region IConversionField methods
        /// <summary>
        /// Gets size info of conversion field. Type of size info determines which
        /// concrete interface type the object can be converted to.
        /// </summary>
        /// <value>
        /// The size info of the conversion field.
        /// </value>
        public override SizeInfo SizeInfo
        {
            // Overrides the base value so callers reach this type through AsLengthKey instead of
            // AsNoSizeInfo.
            get { return SizeInfo.LengthKey; }
        }

        /// <summary>
        /// Reference to the object converted to interface type
        /// IConversionFieldWithLengthKey, if it really implements the interface.
        /// </summary>
        /// <value>
        /// Reference to the object converted to interface type
        /// IConversionFieldWithLengthKey, if it really implements the interface.
        /// </value>
        public override IConversionFieldLengthKey AsLengthKey
        {
            // The inherited AsNoSizeInfo still returns this as well, because the class derives
            // from ConversionFieldNoSizeInfo.
            get { return this; }
        }
        #endregion

        #region IConversionField methods
        /// <summary>
        /// Dispatching method for conversion field object to visitor object.
        /// </summary>
        /// <param name="visitor">Reference on visitor object.</param>
        public override void Accept(IConversionVisitor visitor)
        {
            // Overridden so the visitor's LengthKey overload is chosen rather than the NoSizeInfo
            // one.
            visitor.Visit(this);
        }
        #endregion
    }
}
