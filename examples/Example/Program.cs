/*
 * Decodes and encodes sample values through two 8-bit conversions and prints each result. The
 * first is a linear atom whose single interval covers every coded byte. The second is a text table
 * with two entries. Each atom is built in two steps: its properties are set first, and then its
 * intervals are added. The later Get calls are meant to run only after that. The ConvResult
 * outputs are received but not inspected, so the printed lines show only the converted values.
 */
using System;
using System.Collections.Generic;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.CompuMethods;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;

/// <summary>
/// Decodes and encodes through an 8-bit linear atom (phys = 0.5 x + 10) and an 8-bit text table.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        var linear = new ConversionAtom
        {
            BitLength = 8, RawEncoding = Encoding.uns, PhysicalEncoding = Encoding.dbl, ConversionType = ConversionType.Linear
        };
        // The numerator coefficients {10, 0.5} over the denominator {1} give phys = 10 + 0.5·x,
        // which matches the class summary.
        var rational = new CompuMethodRational(linear, new List<double> { 10, 0.5 }, new List<double> { 1 }, true);
        // Limits 00 and FF span the whole 8-bit range, so every coded byte falls into this one
        // interval.
        linear.Add(new I2PIntervalComputation(linear, rational, rational)
        {
            LowerLimit = new CodedByteStream("00"), UpperLimit = new CodedByteStream("FF")
        });

        var table = new ConversionAtomTextTable
        {
            BitLength = 8, RawEncoding = Encoding.uns, PhysicalEncoding = Encoding.asc, ConversionType = ConversionType.TextTable
        };
        table.Add("Off", new I2PIntervalText(table, "Off") { LowerUpper = new CodedByteStream("00") });
        table.Add("On", new I2PIntervalText(table, "On") { LowerUpper = new CodedByteStream("01") });

        // Coded "14" is 20 decimal, so the two lines print 10 (10 + 0.5·0) and 20 (10 + 0.5·20).
        foreach (var coded in new[] { "00", "14" })
        {
            double value;
            ConvResult result;
            linear.GetPhysicalValue(new CodedByteStream(coded), out value, out result);
            Console.WriteLine("linear decode {0} -> {1}", coded, value);
        }
        // Encoding inverts the formula: (20.5 − 10) / 0.5 = 21 = 0x15, and 10.0 gives 0 = 0x00.
        foreach (var phys in new[] { 10.0, 20.5 })
        {
            CodedByteStream coded;
            ConvResult result;
            linear.GetCodedByteStream(phys, out coded, out result);
            Console.WriteLine("linear encode {0} -> {1}", phys, coded.ToString(OutputFormat.ShortX));
        }
        foreach (var coded in new[] { "00", "01" })
        {
            string text;
            ConvResult result;
            table.GetSymbolicValue(new CodedByteStream(coded), out text, out result);
            Console.WriteLine("table decode {0} -> {1}", coded, text);
        }
        // Encoding goes by the text key, so "On" gives 01 and "Off" gives 00, as added above.
        foreach (var text in new[] { "On", "Off" })
        {
            CodedByteStream coded;
            ConvResult result;
            table.GetCodedByteStream(text, out coded, out result);
            Console.WriteLine("table encode {0} -> {1}", text, coded.ToString(OutputFormat.ShortX));
        }
    }
}
