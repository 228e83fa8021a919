namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// The kind of coded-to-physical mapping a conversion uses.
    /// </summary>
    public enum ConversionType
    {
        /// <summary>
        /// The coded value is passed through unchanged.
        /// </summary>
        Identity = 0,

        /// <summary>
        /// DefTextTable
        /// </summary>
        TextTable,

        /// <summary>
        /// DefTableDtc
        /// </summary>
        DtcTable,

        /// <summary>
        /// DefTableGroupOfDtc
        /// </summary>
        GroupOfDtcTable,

        /// <summary>
        /// DefTableValue
        /// </summary>
        ValueTable,

        /// <summary>
        /// DefTableValueInteger
        /// </summary>
        ValueTableInt,

        /// <summary>
        /// A linear scaling of the coded value.
        /// </summary>
        Linear,

        /// <summary>
        /// DefFormula
        /// </summary>
        Formula,

        /// <summary>
        /// CompuMethodRational
        /// </summary>
        Rational,

        /// <summary>
        /// The conversion is performed by a procedure.
        /// </summary>
        Procedural,

        /// <summary>
        /// A mix of several conversion kinds.
        /// </summary>
        Mixed,

        /// <summary>
        /// DefTableOfTable
        /// </summary>
        TableRowTable,
    }
}
