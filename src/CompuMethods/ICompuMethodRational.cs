using System;
using System.Collections.Generic;
using Vector.Conversions.Conversions;

namespace Vector.Conversions.CompuMethods
{
    /// <summary>
    /// The interface describing a rational CompuMethod
    /// </summary>
    public interface ICompuMethodRational: ICompuMethod
    {
        /// <summary>
        /// The numerator coefficients
        /// </summary>
        List<Double> Numerators { get; }

        /// <summary>
        /// The denominator coefficients
        /// </summary>
        List<Double> Denominators { get; }
    }
}
