using Vector.Conversions.Conversions;

namespace Vector.Conversions.CompuMethods
{
    /// <summary>
    /// The interface describing a CompuMethod using a scalar formula to convert the values
    /// </summary>
    public interface ICompuMethodFormula: ICompuMethod
    {
        /// <summary>
        /// The formula
        /// </summary>
        string FormulaStr { get; }
    }
}
