/*
 * Checks edge cases of atom decoding and encoding using helpers from Build. It covers text code
 * pages, refused or impossible inverse computations, and ones-complement and sign-magnitude
 * coding. It also covers 64-bit range checks, BCD digit limits, UCS-2 text, and failed decodes
 * inside a range exclusion. Each test builds its own atom and adds intervals before converting.
 * The two fields hold only the latest out results, so each assertion refers to the call just
 * before it.
 */
using Vector.Conversions.ByteStreams;
using Vector.Conversions.CompuMethods;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;
using Vector.Conversions.Utils;
using Xunit;
using static Vector.Conversions.Tests.Build;

namespace Vector.Conversions.Tests
{
    /// <summary>
    /// The rules that atom decoding and encoding rest on: encodings, limits and error results.
    /// </summary>
    public class AtomFaultTests
    {
        private ConvResult mResult;
        private CodedByteStream mCoded;

        [Fact]
        public void AscText_DecodesThroughCodePage1252()
        {
            var atom = Atom(24, Encoding.asc, Encoding.asc);
            atom.Add(Identical(atom));
            string text;
            // 0xE9 is "é" in code page 1252, while 0x41 and 0x42 are plain ASCII letters.
            Assert.True(atom.GetSymbolicValue(Coded("41 42 E9"), out text, out mResult));
            Assert.Equal("ABé", text);
        }

        [Fact]
        public void PhysicalComputation_RefusedByCompuMethod_HandsOnItsResult()
        {
            var atom = Atom(8, Encoding.uns, Encoding.dbl);
            var codedToPhysOnly = new CompuMethodFormula(atom, "x*2", true);
            atom.Add(new P2IIntervalComputation(atom, codedToPhysOnly, codedToPhysOnly) { LowerLimit = 0, UpperLimit = 100 });
            // The interval's formula can only go from coded to physical here. Encoding therefore
            // fails, and the detail reports that the inverse is not allowed.
            Assert.False(atom.GetCodedByteStream(20.0, out mCoded, out mResult));
            Assert.Equal(ValidityDetail.InverseComputationNotAllowed, mResult.ValidityDetail);

            var constant = Atom(8, Encoding.uns, Encoding.dbl);
            // A factor of 0 makes every coded value decode to 5. The assertions below show that
            // encoding 5 returns the lower limit 0A, while any other value reports DivisionByZero.
            constant.Add(Linear(constant, 5, 0, "0A", "14"));
            Assert.True(constant.GetCodedByteStream(5.0, out mCoded, out mResult));
            Assert.Equal(Coded("0A"), mCoded);
            Assert.False(constant.GetCodedByteStream(6.0, out mCoded, out mResult));
            Assert.Equal(Validity.DivisionByZero, mResult.Validity);
        }

        [Fact]
        public void OnesComplementAndSignMagnitude_EncodeFromEveryType()
        {
            var magnitude = Atom(8, Encoding.sgnSm, Encoding.dbl);
            magnitude.Add(Linear(magnitude, 0, 0.5, null, null));
            double value;
            // In sign-magnitude, the top bit of 0x8F is the sign and the low bits give 15. So 15 ·
            // 0.5 = 7.5, made negative.
            Assert.True(magnitude.GetPhysicalValue(Coded("8F"), out value, out mResult));
            Assert.Equal(-7.5, value);
            Assert.True(magnitude.GetCodedByteStream(-7.5, out mCoded, out mResult));
            Assert.Equal(Coded("8F"), mCoded);

            var complement = Atom(8, Encoding.sgn1c, Encoding.sgn1c);
            complement.Add(Identical(complement));
            // In ones complement, −5 is the inverted bit pattern of 5: ~0x05 = 0xFA. The following
            // calls check that the double, float, long, uint and ulong overloads all agree.
            Assert.True(complement.GetCodedByteStream(-5.0, out mCoded, out mResult));
            Assert.Equal(Coded("FA"), mCoded);
            Assert.True(complement.GetCodedByteStream(-5.0f, out mCoded, out mResult));
            Assert.Equal(Coded("FA"), mCoded);
            Assert.True(complement.GetCodedByteStream(-5L, out mCoded, out mResult));
            Assert.Equal(Coded("FA"), mCoded);
            Assert.True(complement.GetCodedByteStream(5u, out mCoded, out mResult));
            Assert.Equal(Coded("05"), mCoded);
            Assert.True(complement.GetCodedByteStream(5ul, out mCoded, out mResult));
            Assert.Equal(Coded("05"), mCoded);
        }

        [Fact]
        public void SixtyFourBitAtoms_RangeChecksAndShortLengths()
        {
            var unsigned64 = Atom(64, Encoding.uns64, Encoding.uns64);
            unsigned64.Add(Identical(unsigned64));
            // −5 is below zero, and 1e20 is above the largest ulong (about 1.8e19). The float
            // overload, given a negative value, reports OverFlow.
            Assert.False(unsigned64.GetCodedByteStream(-5.0, out mCoded, out mResult));
            Assert.Equal(Validity.UnderFlow, mResult.Validity);
            Assert.False(unsigned64.GetCodedByteStream(1e20, out mCoded, out mResult));
            Assert.Equal(Validity.OverFlow, mResult.Validity);
            Assert.False(unsigned64.GetCodedByteStream(-5.0f, out mCoded, out mResult));
            Assert.Equal(Validity.OverFlow, mResult.Validity);

            var signed64 = Atom(64, Encoding.sgn64, Encoding.sgn64);
            signed64.Add(Identical(signed64));
            Assert.True(signed64.GetCodedByteStream(3000000000ul, out mCoded, out mResult));
            // 3000000000 = 0xB2D05E00, which fits a signed 64-bit value and is written big-endian
            // in 8 bytes.
            Assert.Equal(Coded("00 00 00 00 B2 D0 5E 00"), mCoded);
            // −1e19 is below long.MinValue (about −9.22e18).
            Assert.False(signed64.GetCodedByteStream(-1e19, out mCoded, out mResult));
            Assert.Equal(Validity.UnderFlow, mResult.Validity);

            var short64 = Atom(40, Encoding.uns64, Encoding.uns64);
            short64.Add(Identical(short64));
            // A 40-bit atom with a 64-bit encoding yields 5 bytes, not 8.
            Assert.True(short64.GetCodedByteStream(5.0, out mCoded, out mResult));
            Assert.Equal(Coded("00 00 00 00 05"), mCoded);

            var value64 = Atom(8, Encoding.uns, Encoding.uns64);
            value64.Add(new I2PIntervalValue(value64, 7u) { LowerUpper = Coded("03") });
            Assert.True(value64.GetCodedByteStream(7ul, out mCoded, out mResult));
            Assert.Equal(Coded("03"), mCoded);
        }

        [Fact]
        public void Bcd_LimitsAreDecimal()
        {
            var bcd = Atom(32, Encoding.bcd, Encoding.dbl);
            bcd.Add(Linear(bcd, 0, 1, null, null));
            // 32 bits of packed BCD hold 8 decimal digits, so 99999999 is the largest value that
            // encodes.
            Assert.True(bcd.GetCodedByteStream(99999999.0, out mCoded, out mResult));
            Assert.Equal(Coded("99 99 99 99"), mCoded);
            // 2576980377 is 0x99999999 as a binary number. It still overflows, because the limit
            // is checked in decimal digits.
            Assert.False(bcd.GetCodedByteStream(2576980377.0, out mCoded, out mResult));
            Assert.Equal(Validity.OverFlow, mResult.Validity);
            Assert.Equal(ValidityDetail.ComputationFailed, mResult.ValidityDetail);

            var unpacked = Atom(32, Encoding.bcdu, Encoding.dbl);
            unpacked.Add(Linear(unpacked, 0, 1, null, null));
            // Unpacked BCD puts one digit per byte, so 4 bytes reach only 9999.
            Assert.True(unpacked.GetCodedByteStream(9999.0, out mCoded, out mResult));
            Assert.Equal(Coded("09 09 09 09"), mCoded);
            Assert.False(unpacked.GetCodedByteStream(10000.0, out mCoded, out mResult));
            Assert.Equal(ValidityDetail.ComputationFailed, mResult.ValidityDetail);
        }

        [Fact]
        public void Ucs2_TextFromAscAndUtf8IsConvertedOnce()
        {
            var fromAsc = Atom(16, Encoding.ucs2, Encoding.asc);
            fromAsc.Add(Identical(fromAsc));
            // "é" becomes the single UCS-2 code unit 00 E9 from both asc and utf8 input, not its
            // two UTF-8 bytes C3 A9.
            Assert.True(fromAsc.GetCodedByteStream("é", out mCoded, out mResult));
            Assert.Equal(Coded("00 E9"), mCoded);

            var fromUtf8 = Atom(16, Encoding.ucs2, Encoding.utf8);
            fromUtf8.Add(Identical(fromUtf8));
            Assert.True(fromUtf8.GetCodedByteStream("é", out mCoded, out mResult));
            Assert.Equal(Coded("00 E9"), mCoded);
        }

        [Fact]
        public void FailedDecodeInRangeExclusion_IsAnErrorAlsoFromTheCache()
        {
            var atom = Atom(8, Encoding.uns, Encoding.asc);
            atom.Add(new I2PIntervalText(atom, "Low") { LowerLimit = Coded("00"), UpperLimit = Coded("0F") });
            atom.AddRangeExclusion(new I2PIntervalExclusion(atom, Validity.NotAvailable, "n/a") { LowerLimit = Coded("F0"), UpperLimit = Coded("FF") });
            atom.EnableCache();
            string text;
            // F5 lies in the exclusion but outside every interval, so the result level is Error.
            // An excluded value inside a defined range only warns, as in AtomTests.
            Assert.False(atom.GetSymbolicValue(Coded("F5"), out text, out mResult));
            Assert.Equal(Level.Error, mResult.Level);
            // The repeat call runs with the cache enabled and still fails, carrying the exclusion
            // text.
            Assert.False(atom.GetSymbolicValue(Coded("F5"), out text, out mResult));
            Assert.Equal("n/a", mResult.AssignedText);
        }
    }
}
