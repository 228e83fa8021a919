using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;
using Vector.Conversions.Utils;
using Xunit;
using static Vector.Conversions.Tests.Build;

namespace Vector.Conversions.Tests
{
    /// <summary>
    /// Format checks (J9), limits (J10) and the valid value search that encoding uses (J3).
    /// </summary>
    public class LimitTests
    {
        private ConvResult mResult;
        private CodedByteStream mCoded;

        [Fact]
        public void FormatChecker_RawCodedExclusionAndHexText()
        {
            var atom = Atom(12, Encoding.uns, Encoding.uns);
            atom.AddRangeExclusion(new I2PIntervalExclusion(atom, Validity.NotDefined, "reserved") { LowerLimit = Coded("0F 00"), UpperLimit = Coded("0F FF") });
            var checker = FormatChecker.Get;

            Assert.True(checker.CheckRawStream(atom, new RawByteStream("0A BC"), out mResult));
            Assert.False(checker.CheckRawStream(atom, new RawByteStream("1A BC"), out mResult));
            Assert.Equal(ValidityDetail.StreamTooLong, mResult.ValidityDetail);
            Assert.True(checker.CheckCodedStream(atom, Coded("0A BC"), out mResult));
            Assert.False(checker.CheckCodedStream(atom, Coded("BC"), out mResult));
            Assert.Equal(ValidityDetail.StreamTooShort, mResult.ValidityDetail);

            var bcd64 = Atom(40, Encoding.bcd64, Encoding.uns64);
            Assert.False(checker.CheckRawStream(bcd64, new RawByteStream("12 34 56 78 9A"), out mResult));
            Assert.Equal(ValidityDetail.ByteStreamProcessingFailure, mResult.ValidityDetail);
            Assert.False(checker.CheckCodedStream(bcd64, Coded("12 34 56 78 9A"), out mResult));
            Assert.Equal(ValidityDetail.ByteStreamProcessingFailure, mResult.ValidityDetail);
            Assert.True(checker.CheckCodedStream(bcd64, Coded("12 34 56 78 90"), out mResult));

            var bcdLeadSize = new ConversionFieldLeadSize(8) { RawEncoding = Encoding.bcd, MaxBitLength = 160 };
            Assert.True(checker.CheckRawStream(bcdLeadSize, new RawByteStream("0A 12 34 56 78 90 12 34 56 78 90"), out mResult));
            Assert.False(checker.CheckRawStream(bcdLeadSize, new RawByteStream("02 12 3A"), out mResult));
            Assert.Equal(ValidityDetail.ByteStreamProcessingFailure, mResult.ValidityDetail);
            var bcdTerminated = new ConversionFieldTerminated(false, false, 0xFF) { RawEncoding = Encoding.bcd, MaxBitLength = 80 };
            Assert.True(checker.CheckRawStream(bcdTerminated, new RawByteStream("12 34 FF"), out mResult));

            Assert.True(checker.IsInRangeExclusion(atom, Coded("0F 10"), out mResult));
            Assert.Equal("reserved", mResult.AssignedText);
            Assert.False(checker.IsInRangeExclusion(atom, Coded("0E FF"), out mResult));

            Assert.True(checker.IsValidHexString("0x12 AB", true, true));
            Assert.False(checker.IsValidHexString("0x12 AB", true, false));
            Assert.True(checker.IsValidHexString("12AB", false, false));
            Assert.False(checker.IsValidHexString("1", false, false));
        }

        [Fact]
        public void Limits_MinMaxStreamsAndFindIntervalByBoundary()
        {
            bool allOk;
            var signed = Atom(12, Encoding.sgn, Encoding.sgn);
            Assert.Equal(Coded("F8 00"), LimitUtil.Instance.GetMinStream(signed, out allOk));
            Assert.True(allOk);
            Assert.Equal(Coded("07 FF"), LimitUtil.Instance.GetMaxStream(signed, out allOk));

            var field = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.uns, MinBitLength = 8, MaxBitLength = 24 };
            Assert.Equal(Coded("00"), LimitUtil.Instance.GetMinStream(field, out allOk));
            Assert.Equal(Coded("FF FF FF"), LimitUtil.Instance.GetMaxStream(field, out allOk));
            Assert.Equal(Coded("FF FF FF FF"), LimitUtil.Instance.GetMaxStream(Atom(32, Encoding.asc, Encoding.asc), out allOk));
            Assert.Equal(Coded("FF FF FF FF"), LimitUtil.Instance.GetMaxStream(Atom(32, Encoding.ucs2, Encoding.ucs2), out allOk));

            var atom = Atom(8, Encoding.uns, Encoding.uns);
            var open = Identical(atom, "10", "20");
            open.LowerLimitBoundary = IntervalBoundary.Open;
            var infinite = Identical(atom, null, "30");
            infinite.LowerLimitBoundary = IntervalBoundary.Infinite;
            infinite.UpperLimitBoundary = IntervalBoundary.Open;
            var tree = new I2PIntervalTree();
            tree.Add(open);
            tree.Add(infinite);

            Assert.Same(open, LimitUtil.Instance.FindInterval(Coded("20"), tree, out mResult));
            Assert.Same(infinite, LimitUtil.Instance.FindInterval(Coded("10"), tree, out mResult));
            Assert.Same(infinite, LimitUtil.Instance.FindInterval(Coded("00"), tree, out mResult));
            Assert.Null(LimitUtil.Instance.FindInterval(Coded("30"), tree, out mResult));
            Assert.Equal(Validity.UndefinedRange, mResult.Validity);

            var texts = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.asc, PhysicalEncoding = Encoding.asc, MinBitLength = 8, MaxBitLength = 24, ConversionType = ConversionType.TextTable };
            texts.Add(new I2PIntervalText(texts, "two") { LowerLimit = Coded("41 41"), UpperLimit = Coded("41 5A") });
            texts.Add(new I2PIntervalText(texts, "one") { LowerLimit = Coded("41"), UpperLimit = Coded("5A") });
            texts.Add(new I2PIntervalText(texts, "three") { LowerLimit = Coded("41 41 41"), UpperLimit = Coded("5A 5A 5A") });
            string text;
            Assert.True(texts.GetSymbolicValue(Coded("43"), out text, out mResult));
            Assert.Equal("one", text);
            Assert.True(texts.GetSymbolicValue(Coded("42 42 42"), out text, out mResult));
            Assert.Equal("three", text);
        }

        [Fact]
        public void Bcd_MaximumForEveryLength()
        {
            bool allOk;
            Assert.Equal(Coded("09"), LimitUtil.Instance.GetMaxStream(Atom(4, Encoding.bcdu, Encoding.uns), out allOk));
            Assert.Equal(Coded("09 09"), LimitUtil.Instance.GetMaxStream(Atom(12, Encoding.bcdu, Encoding.uns), out allOk));
            Assert.Equal(Coded("09 09 09"), LimitUtil.Instance.GetMaxStream(Atom(20, Encoding.bcdu, Encoding.uns), out allOk));
            Assert.Equal(Coded("07 09"), LimitUtil.Instance.GetMaxStream(Atom(11, Encoding.bcdu, Encoding.uns), out allOk));
            Assert.Equal(Coded("79"), LimitUtil.Instance.GetMaxStream(Atom(7, Encoding.bcd, Encoding.uns), out allOk));
            Assert.Equal(Coded("79 99 99 99 99"), LimitUtil.Instance.GetMaxStream(Atom(39, Encoding.bcd64, Encoding.uns), out allOk));
        }

        /// <summary>
        /// A text interval whose lower limit is excluded encodes to the next value past the
        /// exclusion.
        /// </summary>
        private CodedByteStream EncodeAfterExclusion(Conversion conversion, string lower, string upper, string excludedUpper)
        {
            conversion.Add(new I2PIntervalText(conversion, "Free") { LowerLimit = Coded(lower), UpperLimit = Coded(upper) });
            conversion.AddRangeExclusion(new I2PIntervalExclusion(conversion, Validity.NotAvailable, "n/a") { LowerLimit = Coded(lower), UpperLimit = Coded(excludedUpper) });
            Assert.True(conversion.GetCodedByteStream("Free", out mCoded, out mResult));
            return mCoded;
        }

        [Fact]
        public void ValidValueSearch_StepsInTheEncodingsDigits()
        {
            Assert.Equal(Coded("06"), EncodeAfterExclusion(Atom(8, Encoding.uns, Encoding.asc), "00", "0F", "05"));
            Assert.Equal(Coded("20"), EncodeAfterExclusion(Atom(8, Encoding.bcd, Encoding.asc), "00", "99", "19"));
            Assert.Equal(Coded("02 00"), EncodeAfterExclusion(Atom(16, Encoding.bcdu, Encoding.asc), "00 00", "09 09", "01 09"));

            var text = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.asc, PhysicalEncoding = Encoding.asc, MinBitLength = 16, MaxBitLength = 16 };
            Assert.Equal(Coded("41 46"), EncodeAfterExclusion(text, "41 41", "41 5A", "41 45"));
            var carry = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.asc, PhysicalEncoding = Encoding.asc, MinBitLength = 16, MaxBitLength = 16 };
            Assert.Equal(Coded("42 20"), EncodeAfterExclusion(carry, "41 41", "42 50", "41 FF"));
            var digits = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.bcdu, PhysicalEncoding = Encoding.asc, MinBitLength = 16, MaxBitLength = 16 };
            Assert.Equal(Coded("01 06"), EncodeAfterExclusion(digits, "01 00", "01 09", "01 05"));
            var below = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.asc, PhysicalEncoding = Encoding.asc, MinBitLength = 16, MaxBitLength = 16 };
            below.AddRangeExclusion(new I2PIntervalExclusion(below, Validity.NotAvailable, "low") { LowerLimit = Coded("30 30"), UpperLimit = Coded("30 35") });
            Assert.Equal(Coded("41 46"), EncodeAfterExclusion(below, "41 41", "41 5A", "41 45"));
        }

        [Fact]
        public void ValidValueSearch_NoValueAboveAnExclusionOpenUpward()
        {
            var atom = Atom(8, Encoding.uns, Encoding.asc);
            atom.Add(new I2PIntervalText(atom, "Mid") { LowerLimit = Coded("06"), UpperLimit = Coded("0A") });
            atom.AddRangeExclusion(new I2PIntervalExclusion(atom, Validity.NotAvailable, "hi") { LowerLimit = Coded("05") });
            Assert.False(atom.GetCodedByteStream("Mid", out mCoded, out mResult));
            Assert.Equal(Coded("06"), mCoded);
            Assert.Equal(Level.Warning, mResult.Level);
            Assert.Equal(Validity.NotAvailable, mResult.Validity);
            Assert.Equal(ValidityDetail.ValueInRangeExclusion, mResult.ValidityDetail);
            Assert.Equal("hi", mResult.AssignedText);

            var top = Atom(32, Encoding.uns, Encoding.asc);
            top.Add(new I2PIntervalText(top, "SNA") { LowerUpper = Coded("FF FF FF FF") });
            top.Add(new I2PIntervalText(top, "Low") { LowerLimit = Coded("00 00 00 00"), UpperLimit = Coded("00 00 00 10") });
            top.AddRangeExclusion(new I2PIntervalExclusion(top, Validity.NotAvailable, "sna") { LowerUpper = Coded("FF FF FF FF") });
            Assert.False(top.GetCodedByteStream("SNA", out mCoded, out mResult));
            Assert.Equal(Coded("FF FF FF FF"), mCoded);
            Assert.Equal("sna", mResult.AssignedText);
        }

        [Fact]
        public void ValidValueSearch_DoubleStepsBySixDecimalsWithoutPrecision()
        {
            var atom = Atom(64, Encoding.dbl, Encoding.asc);
            CodedByteStream lower, upper, excludedUpper;
            ByteStreamUtil.Convert(1.0, out lower);
            ByteStreamUtil.Convert(100.0, out upper);
            ByteStreamUtil.Convert(3.5, out excludedUpper);
            var found = EncodeAfterExclusion(atom, lower.ToString(OutputFormat.ShortX), upper.ToString(OutputFormat.ShortX), excludedUpper.ToString(OutputFormat.ShortX));
            double value;
            Assert.True(ByteStreamUtil.Convert(found, out value));
            Assert.Equal(3.500001, value, 9);
        }

        [Fact]
        public void ValidValueSearch_FieldWithZeroLengthMinimum()
        {
            var field = new ConversionFieldNoSizeInfo { RawEncoding = Encoding.asc, PhysicalEncoding = Encoding.asc, MinBitLength = 0, MaxBitLength = 16 };
            field.Add(new I2PIntervalText(field, "Free") { UpperLimit = Coded("41 5A") });
            field.AddRangeExclusion(new I2PIntervalExclusion(field, Validity.NotAvailable, "n/a") { UpperLimit = Coded("41 45") });
            Assert.True(field.GetCodedByteStream("Free", out mCoded, out mResult));
            Assert.Equal(Coded("41 46"), mCoded);
        }
    }
}
