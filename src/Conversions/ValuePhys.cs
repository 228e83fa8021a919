namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// ValuePhys
    /// </summary>
    public class ValuePhys : Value
    {
        /// <summary>
        /// Constructor
        /// Access is reduced as the construction only is possible by ValueFactory.
        /// </summary>
        /// <param name="encoding">CANdb++ Value Type</param>
        /// <param name="isField">If value is array or not</param>
        /// <param name="roundBehavior">Rounding behavior</param>
        /// <param name="displayFormat">Display format</param>
        internal ValuePhys(Encoding encoding, bool isField, RoundBehavior roundBehavior, DisplayFormat displayFormat)
            : base(encoding, isField, roundBehavior, displayFormat)
        {
        }

        /// <summary>
        /// Converts scaled value to its corresponding literal representation. The string length is determined according to the value type.
        /// </summary>
        /// <param name="value">Formatted value.</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if conversion was successful else False.</returns> 
        public bool ToString(out string value, out ConvResult convResult)
        {
            // Formatting uses the display format chosen when the value was created.
            return GetW(out value, out convResult);
        }

        /// <summary>
        /// Assigns an literal value to its corresponding physical value. The necessary
        /// type conversion and conversion of e.g. decimal values to hexadecimals will be done inside 
        /// the method.  
        /// </summary>
        /// <param name="value">Literal value</param>
        /// <param name="convResult">Out parameter stating the success of the conversion.</param>
        /// <returns>True, if assignment was successful else False.</returns> 
        public bool FromSymb(string value, out ConvResult convResult)
        {
            // A field value is parsed as a whole list, while an atomic value is parsed as one
            // literal.
            if (IsField)
            {
                return SetFieldW(value, out convResult);
            }

            return SetAtomW(value, out convResult);
        }
    }
}
