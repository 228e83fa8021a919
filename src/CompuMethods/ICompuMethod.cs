using System.Linq;
using Vector.Conversions.Conversions;

namespace Vector.Conversions.CompuMethods
{
    /// <summary>
    /// The interface describing a CompuMethod
    /// </summary>
    public interface ICompuMethod
    {
        /// <summary>
        /// The conversion
        /// </summary>
        IConversion Conversion { get; }

        /// <summary>
        /// Converts from coded to physical
        /// <param name="codedValue">The coded value</param>
        /// <param name="physValue">Output the physical value (fixed or calculated)</param>
        /// <param name="convResult">Output the conv result</param>
        /// </summary>
        /// <returns><code>true</code> if ok</returns>
        bool Coded2Phys(IValue codedValue, ref IValue physValue, out ConvResult convResult);

        /// <summary>
        /// Converts from physical to coded
        /// <param name="physValue">The physical value</param>
        /// <param name="codedValue">Output the coded value (fixed or calculated)</param>
        /// <param name="convResult">Output the conv result</param>
        /// </summary>
        /// <returns><code>true</code> if ok</returns>
        bool Phys2Coded(IValue physValue, ref IValue codedValue, out ConvResult convResult);
    }

}
