/*
 * Checks how an atom moves between coded streams, which are always in high-low layout, and raw
 * streams, which follow the atom's byte order and bit mask. It also covers partial-byte width
 * checks for a 12-bit atom and how the BitMask property stores its value. The first test changes
 * properties step by step on one atom. The order of its assertions therefore matters: each block
 * depends on the settings made just above it.
 */
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;
using Xunit;
using static Vector.Conversions.Tests.Build;

namespace Vector.Conversions.Tests
{
    /// <summary>
    /// Raw and coded streams of an atom: byte order and bit mask (J4).
    /// </summary>
    public class AtomStreamTests
    {
        private ConvResult mResult;
        private RawByteStream mRaw;
        private CodedByteStream mCoded;

        [Fact]
        public void RawAndCoded_ByteOrderAndMask_RoundTrip()
        {
            var atom = Atom(16, Encoding.uns, Encoding.uns);
            // With the default high-low order, the raw stream equals the coded one.
            Assert.True(atom.GetRawByteStream(Coded("12 34"), out mRaw, out mResult));
            Assert.Equal(new RawByteStream("12 34"), mRaw);

            atom.IsByteOrderHighLow = false;
            // Low-high order reverses the bytes, and converting back from raw restores them.
            Assert.True(atom.GetRawByteStream(Coded("12 34"), out mRaw, out mResult));
            Assert.Equal(new RawByteStream("34 12"), mRaw);
            Assert.True(atom.GetCodedByteStream(mRaw, out mCoded, out mResult));
            Assert.Equal(Coded("12 34"), mCoded);

            atom.BitMask = 0x0FF0;
            atom.ApplyBitMaskInSynthesis = true;
            // The coded value 12 34 masked with 0x0FF0 gives 02 30, which low-high order then
            // writes as 30 02.
            Assert.True(atom.GetRawByteStream(Coded("12 34"), out mRaw, out mResult));
            Assert.Equal(new RawByteStream("30 02"), mRaw);
            // Going from raw, the bytes are first swapped back to 12 34 and then masked, which
            // gives 02 30.
            Assert.True(atom.GetCodedByteStream(new RawByteStream("34 12"), out mCoded, out mResult));
            Assert.Equal(Coded("02 30"), mCoded);

            atom.IsByteOrderHighLow = true;
            atom.ApplyBitMaskInSynthesis = false;
            // Once ApplyBitMaskInSynthesis is off, the coded-to-raw direction leaves the value
            // unmasked, while raw-to-coded below still masks.
            Assert.True(atom.GetRawByteStream(Coded("12 34"), out mRaw, out mResult));
            Assert.Equal(new RawByteStream("12 34"), mRaw);
            Assert.True(atom.GetCodedByteStream(new RawByteStream("12 34"), out mCoded, out mResult));
            Assert.Equal(Coded("02 30"), mCoded);
        }

        [Fact]
        public void LowHigh_PartialBytesAreCheckedInHighLowLayout()
        {
            var unsigned12 = Atom(12, Encoding.uns, Encoding.uns, false);
            // The 12-bit value fits in two bytes; low-high order puts BC first.
            Assert.True(unsigned12.GetRawByteStream(Coded("0A BC"), out mRaw, out mResult));
            Assert.Equal(new RawByteStream("BC 0A"), mRaw);
            // 0x1ABC needs 13 bits. The unused top nibble must be zero, otherwise StreamTooLong is
            // reported.
            Assert.False(unsigned12.GetRawByteStream(Coded("1A BC"), out mRaw, out mResult));
            Assert.Equal(ValidityDetail.StreamTooLong, mResult.ValidityDetail);
            var raw = new RawByteStream("BC 0A");
            // The raw check reads BC 0A in high-low layout as 0A BC, and the assertion after it
            // confirms that the passed stream is not changed.
            Assert.True(FormatChecker.Get.CheckRawStream(unsigned12, raw, out mResult));
            Assert.Equal(new RawByteStream("BC 0A"), raw);
            Assert.False(FormatChecker.Get.CheckRawStream(unsigned12, new RawByteStream("BC 1A"), out mResult));
            Assert.Equal(ValidityDetail.StreamTooLong, mResult.ValidityDetail);

            var signed12 = Atom(12, Encoding.sgn, Encoding.sgn, false);
            signed12.Add(Identical(signed12));
            foreach (var value in new[] { 291, -16 })
            {
                Assert.True(signed12.GetCodedByteStream(value, out mCoded, out mResult));
                Assert.True(signed12.GetRawByteStream(mCoded, out mRaw, out mResult));
                CodedByteStream back;
                Assert.True(signed12.GetCodedByteStream(mRaw, out back, out mResult));
                Assert.Equal(mCoded, back);
            }
        }

        [Fact]
        public void BitMask_CoversAllBitsOnlyWhenItSaysSo()
        {
            var atom = Atom(64, Encoding.uns64, Encoding.uns64);
            // Keeping only the low 32 bits of the 64-bit value leaves 55 66 77 88.
            atom.BitMask = 0x00000000FFFFFFFF;
            Assert.Equal(0x00000000FFFFFFFFul, atom.BitMask);
            Assert.True(atom.GetCodedByteStream(new RawByteStream("11 22 33 44 55 66 77 88"), out mCoded, out mResult));
            Assert.Equal(Coded("00 00 00 00 55 66 77 88"), mCoded);

            var full = Atom(8, Encoding.uns, Encoding.uns);
            full.BitMask = 0xFF;
            // A mask that covers every bit of the 8-bit atom reads back as 0.
            Assert.Equal(0ul, full.BitMask);
        }
    }
}
