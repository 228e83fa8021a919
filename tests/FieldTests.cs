using System.Collections.Generic;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Xunit;
using static Vector.Conversions.Tests.Build;

namespace Vector.Conversions.Tests
{
    /// <summary>
    /// Field conversions: lead size, terminated, no size info and length key (J5).
    /// </summary>
    public class FieldTests
    {
        private ConvResult mResult;
        private CodedByteStream mCoded;
        private RawByteStream mRaw;

        private static T Field<T>(T field, Encoding raw, Encoding phys, int minBits, int maxBits, bool highLow = true) where T : ConversionField
        {
            field.RawEncoding = raw;
            field.PhysicalEncoding = phys;
            field.MinBitLength = minBits;
            field.MaxBitLength = maxBits;
            field.IsByteOrderHighLow = highLow;
            field.Add(Identical(field));
            return field;
        }

        public static IEnumerable<object[]> Kinds()
        {
            yield return new object[] { Field(new ConversionFieldLeadSize(8), Encoding.asc, Encoding.asc, 24, 80), "02 41 42" };
            yield return new object[] { Field(new ConversionFieldTerminated(false, false, 0), Encoding.asc, Encoding.asc, 24, 80), "41 42 00" };
            yield return new object[] { Field(new ConversionFieldNoSizeInfo(), Encoding.asc, Encoding.asc, 16, 80), "41 42" };
            yield return new object[] { Field(new ConversionFieldLengthKey("Length"), Encoding.asc, Encoding.asc, 16, 80), "41 42" };
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void Field_DecodeEncodeRawAndPadding(ConversionField field, string raw)
        {
            string text;
            Assert.True(field.GetSymbolicValue(Coded("41 42"), out text, out mResult));
            Assert.Equal("AB", text);
            Assert.True(field.GetCodedByteStream("AB", out mCoded, out mResult));
            Assert.Equal(Coded("41 42"), mCoded);

            Assert.True(field.GetRawByteStream(mCoded, out mRaw, out mResult));
            Assert.Equal(new RawByteStream(raw), mRaw);
            Assert.True(field.GetCodedByteStream(mRaw, out mCoded, out mResult));
            Assert.Equal(Coded("41 42"), mCoded);

            Assert.True(field.GetCodedByteStream("A", '_', out mCoded, out mResult));
            Assert.Equal(Coded("41 5F"), mCoded);
        }

        [Fact]
        public void Ucs2LowHigh_SwappedOddLengthRejectedAndPaddedPerCharacter()
        {
            var terminated = Field(new ConversionFieldTerminated(false, false, 0), Encoding.ucs2, Encoding.ucs2, 0, 80, false);
            Assert.True(terminated.GetCodedByteStream(new RawByteStream("41 00 42 00 00 00"), out mCoded, out mResult));
            string text;
            Assert.True(terminated.GetSymbolicValue(mCoded, out text, out mResult));
            Assert.Equal("AB", text);
            Assert.True(terminated.GetRawByteStream(mCoded, out mRaw, out mResult));
            Assert.Equal(new RawByteStream("41 00 42 00 00 00"), mRaw);

            var leadSize = Field(new ConversionFieldLeadSize(8), Encoding.ucs2, Encoding.ucs2, 0, 80, false);
            Assert.True(leadSize.GetCodedByteStream(new RawByteStream("04 41 00 42 00"), out mCoded, out mResult));
            Assert.Equal(Coded("00 41 00 42"), mCoded);
            Assert.True(leadSize.GetRawByteStream(mCoded, out mRaw, out mResult));
            Assert.Equal(new RawByteStream("04 41 00 42 00"), mRaw);

            var noSize = Field(new ConversionFieldNoSizeInfo(), Encoding.ucs2, Encoding.ucs2, 32, 80, false);
            Assert.False(noSize.GetRawByteStream(Coded("00 41 00 42 00"), out mRaw, out mResult));
            Assert.Equal(ValidityDetail.ByteStreamProcessingFailure, mResult.ValidityDetail);
            Assert.True(noSize.GetCodedByteStream("A", '_', out mCoded, out mResult));
            Assert.Equal(Coded("00 41 00 5F"), mCoded);
        }

        [Fact]
        public void LeadSize_AnyBitCountIsChecked()
        {
            var six = Field(new ConversionFieldLeadSize(6), Encoding.asc, Encoding.asc, 0, 80);
            Assert.True(six.GetCodedByteStream(new RawByteStream("02 41 42"), out mCoded, out mResult));
            Assert.Equal(Coded("41 42"), mCoded);
            Assert.True(six.GetRawByteStream(mCoded, out mRaw, out mResult));

            var ten = Field(new ConversionFieldLeadSize(10), Encoding.asc, Encoding.asc, 0, 80);
            Assert.True(ten.GetRawByteStream(Coded("41 42"), out mRaw, out mResult));
            Assert.Equal(new RawByteStream("00 02 41 42"), mRaw);

            Assert.False(ten.GetRawByteStream(new CodedByteStream(new byte[11]), out mRaw, out mResult));
            Assert.Equal(ValidityDetail.StreamTooLong, mResult.ValidityDetail);

            var eight = Field(new ConversionFieldLeadSize(8), Encoding.asc, Encoding.asc, 0, 0);
            Assert.True(eight.GetRawByteStream(new CodedByteStream(new byte[200]), out mRaw, out mResult));
            Assert.Equal(0xC8, mRaw.GetBytes[0]);
        }

        [Fact]
        public void UnsignedField_DefaultDisplayFormatRoundTrips()
        {
            var field = Field(new ConversionFieldNoSizeInfo(), Encoding.uns, Encoding.uns, 8, 80);
            string text;
            Assert.True(field.GetSymbolicValue(Coded("01 02 FF"), out text, out mResult));
            Assert.Equal("0x01 0x02 0xFF", text);
            Assert.True(field.GetCodedByteStream(text, out mCoded, out mResult));
            Assert.Equal(Coded("01 02 FF"), mCoded);
        }
    }
}
