using Vector.Conversions.ByteStreams;
using Vector.Conversions.CompuMethods;
using Vector.Conversions.Conversions;
using Vector.Conversions.Formula;
using Vector.Conversions.Intervals;
using Xunit;
using static Vector.Conversions.Tests.Build;

namespace Vector.Conversions.Tests
{
    /// <summary>
    /// The formula language of CompuMethodFormula (J8).
    /// </summary>
    public class FormulaTests
    {
        [Theory]
        [InlineData("x*0.5+10", "14", 20.0)]
        [InlineData("(x-32)*5/9", "D4", 100.0)]
        [InlineData("-x+1", "05", -4.0)]
        [InlineData("pow(x,2)", "03", 9.0)]
        [InlineData("switch(x,0,1,10,2,20)", "02", 20.0)]
        [InlineData("switch(x,0,1,10,2,20)", "07", 0.0)]
        [InlineData("0x10*x", "03", 48.0)]
        [InlineData("x<<2", "03", 12.0)]
        [InlineData("sin(pi/2)*x", "07", 7.0)]
        public void Formula_DecodesThroughAConversion(string formula, string coded, double expected)
        {
            var atom = Atom(8, Encoding.uns, Encoding.dbl);
            var compu = new CompuMethodFormula(atom, formula, true);
            atom.Add(new I2PIntervalComputation(atom, compu, null) { LowerLimit = Coded("00"), UpperLimit = Coded("FF") });
            double value;
            ConvResult result;
            Assert.True(atom.GetPhysicalValue(Coded(coded), out value, out result));
            Assert.Equal(expected, value, 10);
        }

        [Fact]
        public void Formula_EncodesThroughAPhysicalInterval()
        {
            var atom = Atom(8, Encoding.uns, Encoding.dbl);
            var compu = new CompuMethodFormula(atom, "(x-10)*2", false);
            atom.Add(new P2IIntervalComputation(atom, null, compu) { LowerLimit = 10, UpperLimit = 100 });
            CodedByteStream coded;
            ConvResult result;
            Assert.True(atom.GetCodedByteStream(20.5, out coded, out result));
            Assert.Equal(Coded("15"), coded);
        }

        private static double Calc(string formula, double x)
        {
            SyntaxStatus status;
            var parsed = Formula.Formula.CreateFormula(formula, out status);
            Assert.Equal(SyntaxStatus.Success, status);
            return parsed.Calc(x);
        }

        [Theory]
        [InlineData("1+2*3", 7.0)]
        [InlineData("10-4-3", 3.0)]
        [InlineData("1<<2+1", 8.0)]
        [InlineData("6&3|8", 10.0)]
        [InlineData("5^1", 4.0)]
        [InlineData("x>>1", 1.0)]
        [InlineData("2*-x", -6.0)]
        [InlineData("-(x+1)*2", -8.0)]
        [InlineData("- -x", 3.0)]
        [InlineData("pow(-x, 2) + max(x, 1)", 12.0)]
        [InlineData("$1F + %101 + 017 + 1.25", 52.25)]
        [InlineData("e", 2.718281828459045)]
        public void Formula_PrecedenceGroupingUnarySignsAndConstants(string formula, double expected)
        {
            Assert.Equal(expected, Calc(formula, 3), 10);
        }

        [Theory]
        [InlineData("(x+1", SyntaxStatus.MissingBracketOpen)]
        [InlineData("x+1)", SyntaxStatus.BrackedCloseWithoutOpen)]
        [InlineData("y+1", SyntaxStatus.UnknownIdentifier)]
        [InlineData("x*", SyntaxStatus.OperandMissing)]
        [InlineData("*x", SyntaxStatus.OperandMissing)]
        [InlineData("()", SyntaxStatus.OperandMissing)]
        [InlineData("pow(x)", SyntaxStatus.InvalidParameterCountForFunction)]
        [InlineData("switch(x,1,2)", SyntaxStatus.InvalidParameterCountForFunction)]
        [InlineData("sin x", SyntaxStatus.MissingBrackedOpenForParameterList)]
        [InlineData("sin(x", SyntaxStatus.MissingBrackedCloseForParameterList)]
        [InlineData("pow(x,)", SyntaxStatus.ParameterError)]
        [InlineData("pow(x 2)", SyntaxStatus.SyntaxError)]
        [InlineData("x 2", SyntaxStatus.SyntaxError)]
        [InlineData("x # 2", SyntaxStatus.SyntaxError)]
        [InlineData("0x", SyntaxStatus.SyntaxError)]
        public void Formula_MalformedIsRejectedWithItsStatus(string formula, SyntaxStatus expected)
        {
            SyntaxStatus status;
            Assert.Null(Formula.Formula.CreateFormula(formula, out status));
            Assert.Equal(expected, status);

            var atom = Atom(8, Encoding.uns, Encoding.dbl);
            var compu = new CompuMethodFormula(atom, formula, true);
            atom.Add(new I2PIntervalComputation(atom, compu, null) { LowerLimit = Coded("00"), UpperLimit = Coded("FF") });
            double value;
            ConvResult result;
            Assert.False(atom.GetPhysicalValue(Coded("03"), out value, out result));
            Assert.Equal(Level.Error, result.Level);
            Assert.Equal(ValidityDetail.ComputationFailed, result.ValidityDetail);
        }
    }
}
