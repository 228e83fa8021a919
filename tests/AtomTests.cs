/*
 * Exercises ConversionAtom through each interval kind, using the Build helpers. Decoding uses
 * identical, value, text, table-row and fault-code intervals. Encoding covers coded-side and
 * physical-side intervals, range exclusions, the symbolic cache, ODX physical strings, and
 * fault-code properties. Each test adds intervals before it converts and checks the shared result
 * field right after each call. Linear(atom, 10, 0.5, …) gives phys = 10 + 0.5·coded, as the encode
 * and decode numbers below show.
 */
using System.Collections.Generic;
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
    /// Decoding and encoding through ConversionAtom (J1, J2, J3, J6, J7, J14).
    /// </summary>
    public class AtomTests
    {
        private ConvResult mResult;

        [Fact]
        public void Decode_ThroughIdenticalValueTextTableRowAndDtcIntervals()
        {
            var identical = Atom(8, Encoding.uns, Encoding.uns);
            identical.Add(Identical(identical, "00", "FF"));
            uint number;
            // With identical conversion, coded 0x2A is 42.
            Assert.True(identical.GetPhysicalValue(Coded("2A"), out number, out mResult));
            Assert.Equal(42u, number);

            var value = Atom(8, Encoding.uns, Encoding.dbl);
            value.Add(new I2PIntervalValue(value, 7.5) { LowerUpper = Coded("05") });
            double real;
            Assert.True(value.GetPhysicalValue(Coded("05"), out real, out mResult));
            Assert.Equal(7.5, real);

            var text = Atom(8, Encoding.uns, Encoding.asc);
            text.Add(new I2PIntervalText(text, "On") { LowerUpper = Coded("01") });
            string symbol;
            Assert.True(text.GetSymbolicValue(Coded("01"), out symbol, out mResult));
            Assert.Equal("On", symbol);

            var table = Atom(8, Encoding.uns, Encoding.asc);
            table.Add(new I2PIntervalTableRow(table, Atom(8, Encoding.uns, Encoding.uns), "Q", "Row3", "3", true) { LowerUpper = Coded("03") });
            Assert.True(table.GetSymbolicValue(Coded("03"), out symbol, out mResult));
            Assert.Equal("Row3", symbol);
            // The physical value of a table row comes from its "3" text, while the symbolic value
            // is the "Row3" text.
            Assert.True(table.GetPhysicalValue(Coded("03"), out number, out mResult));
            Assert.Equal(3u, number);

            var dtc = Atom(24, Encoding.uns, Encoding.uns);
            dtc.Add(new I2PIntervalDtc(dtc, 0x123456, "Sensor open") { LowerUpper = Coded("12 34 56") });
            Assert.True(dtc.GetSymbolicValue(Coded("12 34 56"), out symbol, out mResult));
            Assert.Equal("Sensor open", symbol);
            // A fault-code interval matches only its exact coded value, so a value one above it is
            // an undefined range.
            Assert.False(dtc.GetSymbolicValue(Coded("12 34 57"), out symbol, out mResult));
            Assert.Equal(Validity.UndefinedRange, mResult.Validity);
        }

        [Fact]
        public void Decode_LinearIntervalInEveryNumericType()
        {
            var atom = Atom(8, Encoding.uns, Encoding.dbl);
            atom.Add(Linear(atom, 10, 0.5, "00", "FF"));
            var coded = Coded("14");
            uint u; int i; ulong ul; long l; float f; double d; string s;
            // 0x14 = 20, and 10 + 0.5·20 = 20. Every numeric out type receives that same value.
            Assert.True(atom.GetPhysicalValue(coded, out u, out mResult) && u == 20);
            Assert.True(atom.GetPhysicalValue(coded, out i, out mResult) && i == 20);
            Assert.True(atom.GetPhysicalValue(coded, out ul, out mResult) && ul == 20);
            Assert.True(atom.GetPhysicalValue(coded, out l, out mResult) && l == 20);
            Assert.True(atom.GetPhysicalValue(coded, out f, out mResult) && f == 20f);
            Assert.True(atom.GetPhysicalValue(coded, out d, out mResult) && d == 20.0);
            Assert.True(atom.GetPhysicalValue(coded, out s, out mResult));
            // The string overload formats the double with six decimals.
            Assert.Equal("20.000000", s);
            // An empty coded stream is rejected as an input format error before any interval is
            // tried.
            Assert.False(atom.GetPhysicalValue(new CodedByteStream(), out d, out mResult));
            Assert.Equal(Validity.IncorrectInputFormat, mResult.Validity);
        }

        [Fact]
        public void Encode_ThroughCodedAndPhysicalIntervals()
        {
            var linear = Atom(8, Encoding.uns, Encoding.dbl);
            linear.Add(Linear(linear, 10, 0.5, "00", "FF"));
            CodedByteStream coded;
            // (20.5 − 10) / 0.5 = 21 = 0x15, 20 gives 20 = 0x14, and the string "12" is parsed as
            // 12, which gives 4.
            Assert.True(linear.GetCodedByteStream(20.5, out coded, out mResult));
            Assert.Equal(Coded("15"), coded);
            Assert.True(linear.GetCodedByteStream(20, out coded, out mResult));
            Assert.Equal(Coded("14"), coded);
            Assert.True(linear.GetCodedByteStream("12", out coded, out mResult));
            Assert.Equal(Coded("04"), coded);
            // (200 − 10) / 0.5 = 380, which is above the FF limit.
            Assert.False(linear.GetCodedByteStream(200.0, out coded, out mResult));

            var twelveBits = Atom(12, Encoding.uns, Encoding.uns);
            twelveBits.Add(Identical(twelveBits));
            // 4000 = 0xFA0 fits in 12 bits, while 5000 = 0x1388 exceeds 4095.
            Assert.True(twelveBits.GetCodedByteStream(4000u, out coded, out mResult));
            Assert.Equal(Coded("0F A0"), coded);
            Assert.False(twelveBits.GetCodedByteStream(5000u, out coded, out mResult));
            Assert.Equal(Validity.OverFlow, mResult.Validity);
            Assert.Equal(ValidityDetail.StreamTooLong, mResult.ValidityDetail);

            var reserved = Atom(8, Encoding.uns, Encoding.uns);
            // Reserving capacity before adding intervals does not change the result: 16 still
            // encodes as 10.
            reserved.ReserveCodedRanges(1);
            reserved.ReservePhysRanges(0);
            reserved.Add(Identical(reserved));
            Assert.True(reserved.GetCodedByteStream(16u, out coded, out mResult));
            Assert.Equal(Coded("10"), coded);

            var table = new ConversionAtomTextTable { BitLength = 8, RawEncoding = Encoding.uns, PhysicalEncoding = Encoding.asc };
            table.Add("Off", new I2PIntervalText(table, "Off") { LowerUpper = Coded("00") });
            table.Add("On", new I2PIntervalText(table, "On") { LowerUpper = Coded("01") });
            // The text table looks up the key passed to Add and returns 01 for "On".
            Assert.True(table.GetCodedByteStream("On", out coded, out mResult));
            Assert.Equal(Coded("01"), coded);

            var phys = Atom(8, Encoding.uns, Encoding.dbl);
            phys.ConversionType = ConversionType.Linear;
            // Coefficients {−20, 2} give coded = −20 + 2·phys, so 15 maps to 10 = 0x0A.
            var toCoded = new CompuMethodRational(phys, new List<double> { -20, 2 }, new List<double> { 1 }, false);
            phys.Add(new P2IIntervalComputation(phys, null, toCoded) { LowerLimit = 10, UpperLimit = 100 });
            phys.Add(new P2IIntervalValue(phys, Coded("07")) { LowerLimit = 1, UpperLimit = 2 });
            phys.Add(new P2IIntervalText(phys, Coded("09")) { LowerLimit = "Nine" });
            Assert.True(phys.GetCodedByteStream(15.0, out coded, out mResult));
            Assert.Equal(Coded("0A"), coded);
            // 1.5 lies in the value interval [1, 2], so it maps to the fixed coded value 07.
            Assert.True(phys.GetCodedByteStream(1.5f, out coded, out mResult));
            Assert.Equal(Coded("07"), coded);
            Assert.True(phys.GetCodedByteStream("Nine", out coded, out mResult));
            Assert.Equal(Coded("09"), coded);
            // 5 lies in neither the 10–100 nor the 1–2 interval, so no physical interval matches.
            Assert.False(phys.GetCodedByteStream(5.0, out coded, out mResult));
        }

        [Fact]
        public void RangeExclusion_ReportsValidityAndTextAndEncodingFindsValidValue()
        {
            var atom = Atom(8, Encoding.uns, Encoding.asc);
            atom.Add(new I2PIntervalText(atom, "Low") { LowerLimit = Coded("00"), UpperLimit = Coded("0F") });
            atom.AddRangeExclusion(new I2PIntervalExclusion(atom, Validity.NotAvailable, "n/a") { LowerLimit = Coded("00"), UpperLimit = Coded("05") });

            string symbol;
            // 03 is inside the "Low" range but also inside the excluded range 00–05. The result is
            // only a warning, carrying the exclusion's validity and text.
            Assert.False(atom.GetSymbolicValue(Coded("03"), out symbol, out mResult));
            Assert.Equal(Level.Warning, mResult.Level);
            Assert.Equal(Validity.NotAvailable, mResult.Validity);
            Assert.Equal("n/a", mResult.AssignedText);
            Assert.True(atom.GetSymbolicValue(Coded("06"), out symbol, out mResult));
            Assert.Equal("Low", symbol);

            CodedByteStream coded;
            // Encoding "Low" skips the excluded coded values and returns the first one left, 06.
            Assert.True(atom.GetCodedByteStream("Low", out coded, out mResult));
            Assert.Equal(Coded("06"), coded);

            var value = Atom(8, Encoding.uns, Encoding.uns);
            value.Add(new I2PIntervalValue(value, 5u) { LowerLimit = Coded("10"), UpperLimit = Coded("12") });
            value.AddRangeExclusion(new I2PIntervalExclusion(value, Validity.NotAvailable, "n/a") { LowerUpper = Coded("10") });
            // With 10 excluded, the lowest remaining coded value in 10–12 is 11.
            Assert.True(value.GetCodedByteStream(5u, out coded, out mResult));
            Assert.Equal(Coded("11"), coded);
        }

        [Fact]
        public void SymbolicCache_HitOpenMissAndSealedMiss()
        {
            var atom = Atom(8, Encoding.uns, Encoding.asc);
            atom.Add(new I2PIntervalText(atom, "On") { LowerUpper = Coded("01") });
            atom.EnableCache();
            // The cached entry for 00 is returned even though no interval covers 00.
            atom.CacheResult(Coded("00"), new SymbolicResult("Cached"));

            string symbol;
            Assert.True(atom.GetSymbolicValue(Coded("00"), out symbol, out mResult));
            Assert.Equal("Cached", symbol);
            // While the cache is open, a miss on 01 still falls through to the intervals.
            Assert.True(atom.GetSymbolicValue(Coded("01"), out symbol, out mResult));
            Assert.Equal("On", symbol);

            atom.SealCache();
            Assert.True(atom.GetSymbolicValue(Coded("01"), out symbol, out mResult));
            Assert.Equal("On", symbol);
            // After sealing, 02 fails with UndefinedRange and the out text is the empty string.
            Assert.False(atom.GetSymbolicValue(Coded("02"), out symbol, out mResult));
            Assert.Equal(Validity.UndefinedRange, mResult.Validity);
            Assert.Equal(string.Empty, symbol);
        }

        [Fact]
        public void PhysicalStringForOdx_NumberAndText()
        {
            var number = Atom(8, Encoding.uns, Encoding.uns);
            number.Add(Identical(number, "00", "FF"));
            string text;
            Assert.True(number.GetPhysicalStringForOdx(Coded("2A"), out text, out mResult));
            Assert.Equal("42", text);

            var table = Atom(8, Encoding.uns, Encoding.asc);
            table.Add(new I2PIntervalTableRow(table, Atom(8, Encoding.uns, Encoding.uns), "Q", "Row", "7", false) { LowerUpper = Coded("07") });
            // For a table row, the ODX string is its "7" text, not the display text "Row".
            Assert.True(table.GetPhysicalStringForOdx(Coded("07"), out text, out mResult));
            Assert.Equal("7", text);
        }

        /// <summary>
        /// Counts how often the fault code asks for its info items.
        /// </summary>
        private class InfoItemFactory : IDtcInfoItemFactory
        {
            internal int Calls;

            public void GetDtcInfoItems(out List<IDtcInfoItem> dtcInfoItems)
            {
                Calls++;
                dtcInfoItems = new List<IDtcInfoItem>();
            }
        }

        [Fact]
        public void Dtc_SaeCodeSpnAndFailureType()
        {
            var atom = Atom(24, Encoding.uns, Encoding.uns);
            var dtc = new I2PIntervalDtc(atom, 0x123456, "Sensor open") { LowerUpper = Coded("12 34 56") };
            atom.Add(dtc);

            // This is the SAE form of 0x123456, as asserted: the top two bits 00 select P.
            Assert.Equal("P123456", dtc.SAECode);
            Assert.Equal(0x23412u, dtc.SPNCode);
            byte failureType;
            // Before FailureTypeInfo is set, there is no failure type byte.
            Assert.False(dtc.TryGetFailureTypeByte(out failureType));

            dtc.FailureTypeInfo = new FailureTypeInfo("open circuit", "E-56", null, null);
            // With null bytes in FailureTypeInfo, the category bytes 12 34 and failure type 56 are
            // taken from the lower limit.
            Assert.True(dtc.TryGetFailureTypeByte(out failureType));
            Assert.Equal(0x56, failureType);
            Assert.Equal(Coded("12 34"), dtc.FailureCategoryBytes);
            Assert.Equal("open circuit", dtc.FailureTypeText);

            CodedByteStream coded;
            // Encoding accepts the error text "E-56" as well as the numeric code.
            Assert.True(atom.GetCodedByteStream("E-56", out coded, out mResult));
            Assert.Equal(Coded("12 34 56"), coded);
            Assert.True(atom.GetCodedByteStream(0x123456u, out coded, out mResult));

            var factory = new InfoItemFactory();
            dtc.DtcInfoItemFactory = factory;
            // The collection is built once: two reads call the factory only a single time.
            Assert.Empty(dtc.DtcInfoItemCollection);
            Assert.Empty(dtc.DtcInfoItemCollection);
            Assert.Equal(1, factory.Calls);

            var p16 = new I2PIntervalDtc(Atom(16, Encoding.uns, Encoding.uns), 0xC123, "");
            // In 0xC123 the top bits 11 select U, and the remaining 0x0123 gives "0123". A 12-bit
            // atom gets no SAE code.
            Assert.Equal("U0123", p16.SAECode);
            Assert.Equal(string.Empty, new I2PIntervalDtc(Atom(12, Encoding.uns, Encoding.uns), 0x123, "").SAECode);

            var wide = Atom(32, Encoding.uns, Encoding.uns);
            wide.Add(new I2PIntervalDtc(wide, 0xC0001234, "Bus off") { LowerUpper = Coded("C0 00 12 34") });
            long number;
            // 0xC0001234 is read as a positive long, since it exceeds the range of int.
            Assert.True(wide.GetPhysicalValue(Coded("C0 00 12 34"), out number, out mResult));
            Assert.Equal(0xC0001234L, number);
        }
    }
}
