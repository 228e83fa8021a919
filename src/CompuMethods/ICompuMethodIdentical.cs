using Vector.Conversions.Conversions;

namespace Vector.Conversions.CompuMethods
{
    /// <summary>
    /// The interface describing an identical CompuMethod (no conversion, or bcd to decimal and back)
    /// </summary>
    public interface ICompuMethodIdentical: ICompuMethod
    {
    }
}
