using System.Collections.Generic;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.CompuMethods;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;

namespace Vector.Conversions.Tests
{
    /// <summary>
    /// Builds conversions the way a caller of the library does.
    /// </summary>
    internal static class Build
    {
        internal static ConversionAtom Atom(int bits, Encoding raw, Encoding phys, bool highLow = true)
        {
            return new ConversionAtom { BitLength = bits, RawEncoding = raw, PhysicalEncoding = phys, IsByteOrderHighLow = highLow };
        }

        /// <summary>
        /// An identical coded interval over [lower, upper] (or the whole range when null).
        /// </summary>
        internal static I2PIntervalComputation Identical(IConversion conversion, string lower = null, string upper = null)
        {
            var compu = new CompuMethodIdentical(conversion);
            return Limits(new I2PIntervalComputation(conversion, compu, compu), lower, upper);
        }

        /// <summary>
        /// A linear coded interval, phys = offset + factor * x, over [lower, upper].
        /// </summary>
        internal static I2PIntervalComputation Linear(IConversion conversion, double offset, double factor, string lower, string upper)
        {
            conversion.ConversionType = ConversionType.Linear;
            var compu = new CompuMethodRational(conversion, new List<double> { offset, factor }, new List<double> { 1 }, true);
            return Limits(new I2PIntervalComputation(conversion, compu, compu), lower, upper);
        }

        internal static T Limits<T>(T interval, string lower, string upper) where T : I2PInterval
        {
            if (lower != null) interval.LowerLimit = new CodedByteStream(lower);
            if (upper != null) interval.UpperLimit = new CodedByteStream(upper);
            return interval;
        }

        internal static CodedByteStream Coded(string text)
        {
            return new CodedByteStream(text);
        }
    }
}
