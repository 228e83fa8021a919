/*
 * Provides the state and the length and encoding checks that the raw and coded format checkers
 * share. A derived Check method resets mCheckWasOk and mConvResult, and a visitor overload then
 * calls one of the CheckStream overloads. After that, CheckBcd, CheckBcdU or CheckInt may run on
 * the same state. A failing check records its error through InternalUtils.Error in mConvResult and
 * clears mCheckWasOk.
 */
using System;
using System.Text;

namespace Vector.Conversions.Utils
{
    using Vector.Conversions.ByteStreams;
    using Vector.Conversions.Conversions;

    internal class FormatCheckerCommon
    {
        /// <summary>
        /// The conversion whose bit lengths and raw encoding drive every check.
        /// </summary>
        protected readonly IConversion mConversion;
        protected ConvResult mConvResult;
        /// <summary>
        /// Verdict of the current check. The encoding checks read it or only clear it, so its value
        /// on entry affects their outcome.
        /// </summary>
        protected Boolean mCheckWasOk;

        protected FormatCheckerCommon(IConversion conversion)
        {
            mConversion= conversion;
            mConvResult = null;
            mCheckWasOk = false;
        }

        protected void CheckStream(IConversionAtom atom, ByteStream stream)
        {
            int strLen = stream.Length;
            int bitLen = atom.BitLength;
            // Bits round up to bytes, so 12 bits need 2 bytes, and the stream length must match
            // exactly.
            int byteLen = (bitLen + 7) / 8;
            if (byteLen != 0)                     // ignore atoms with indeterminate length; required for format checker testing
            {
                if (strLen != byteLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, (strLen < byteLen) ? ValidityDetail.StreamTooShort : ValidityDetail.StreamTooLong);
                    mCheckWasOk = false;
                    return;
                }
                if ((bitLen % 8) != 0)            // check unused bits in last byte of string
                {
                    if (strLen > 0)               // ignore C# and C++ input. Because these types are checked at compile time
                    {
                        // Signed and BCD encodings skip the unused-bit test here. The raw checker
                        // tests signed values separately in CheckInt.
                        switch (mConversion.RawEncoding)
                        {
                            case Encoding.sgn:    // no check necessary
                            case Encoding.sgn1c:
                            case Encoding.sgnSm:
                            case Encoding.bcd:
                            case Encoding.bcdu:
                            case Encoding.sgn64:
                                mCheckWasOk = true;
                                return;
                        }
                        int numOfwholeBytes = bitLen / 8;
                        int numOfBitsInWholeBytes = numOfwholeBytes * 8;
                        int numOfRemainingBits = bitLen - numOfBitsInWholeBytes;
                        // The partial bits are taken from the first byte, so the most significant
                        // byte comes first. With 12 bits the allowed mask is 0x0F, and a first
                        // byte of 0x1F fails as too long.
                        byte vRemainingBits = stream[0];
                        byte vExpectedBits = 0xFF;
                        vExpectedBits >>= (8 - numOfRemainingBits);
                        if (vExpectedBits < vRemainingBits)
                        {
                            InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
                            mCheckWasOk = false;
                            return;
                        }
                    }
                }
            }
            mCheckWasOk = true;
        }

        protected void CheckStream(IConversionFieldNoSizeInfo conversion, ByteStream stream)
        {
            int strLen = stream.Length;
            int minLen = (conversion.MinBitLength + 7) / 8;
            int maxLen = (conversion.MaxBitLength + 7) / 8;
            // A zero bound means no limit. MinBitLength 12 gives a two-byte minimum.
            if (minLen != 0)
                if (strLen < minLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooShort);
                    mCheckWasOk = false;
                    return;
                }
            if (maxLen != 0)
                if (strLen > maxLen)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.StreamTooLong);
                    mCheckWasOk = false;
                    return;
                }
            mCheckWasOk = true;
        }

        protected void CheckBcd(ByteStream stream)
        {
            int strLen = stream.Length;
            byte[] vRaw = stream.GetBytes;
            for (int i = 0; i < strLen; i++)
            {
                // Packed BCD holds one digit per nibble, so 0x19 passes and 0x1A fails. Success
                // leaves mCheckWasOk as it was and never sets it.
                byte highBcd = (byte)(vRaw[i] >> 4);
                byte lowBcd = (byte)(vRaw[i] & 0xF);
                if ((highBcd > 9) || (lowBcd > 9))
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                    mCheckWasOk = false;
                    return;
                }
            }
        }

        protected void CheckBcdU(ByteStream stream)
        {
            int strLen = stream.Length;
            byte[] vRaw = stream.GetBytes;
            for (int i = 0; i < strLen; i++)
            {
                // Unpacked BCD holds one digit per byte, so each byte must be 0 to 9. As in
                // CheckBcd, success does not set the flag.
                if (vRaw[i] > 9)
                {
                    InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
                    mCheckWasOk = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Checks that a signed value occupies only its bit length: the bits above the sign bit in
        /// the partial byte, and any extra leading bytes, must all repeat the sign. The test runs
        /// only when BitLength is not a multiple of 8, and it relies on mCheckWasOk being true on
        /// entry.
        /// </summary>
        protected void CheckInt(ByteStream stream)
        {
            int bitLen = mConversion.BitLength;
            int numOfUnusedBits = bitLen % 8;
            if (numOfUnusedBits > 0)
            {
                byte[] vRaw = stream.GetBytes;
                int strLen = stream.Length;
                int byteLen = (bitLen + 7) / 8;
                // Bytes beyond the needed byte count lie in front and must be pure sign extension,
                // 0x00 or 0xFF. After an exact-length atom check there are none.
                int numOfFrontBytes = strLen - byteLen;
                // The sign bit is the highest used bit of the partial byte. For 12 bits, 4 bits
                // are used and the mask is 0x08.
                byte signmaskOfLastRelevantByte = (byte)(1 << (numOfUnusedBits - 1));
                Boolean negative = (vRaw[0] & signmaskOfLastRelevantByte) > 0;
                byte vExpectedUnusedBits = (byte)(negative ? 0xFF : 0);
                uint i;
                for (i = 0; i < numOfFrontBytes; i++)
                {
                    if (vRaw[i] != vExpectedUnusedBits)
                    {
                        mCheckWasOk = false;
                        break;
                    }
                }
                if (mCheckWasOk)
                {
                    if (negative)
                    {
                        // Example with 12 bits: 0xFA ORed with 0x0F gives 0xFF and passes. 0x0A
                        // gives 0x0F and fails even though its sign bit is set.
                        byte extensionUnusedBits512 = (byte)(0xFF >> (8 - numOfUnusedBits));
                        byte extendedByte = (byte)(vRaw[numOfFrontBytes] | extensionUnusedBits512);
                        mCheckWasOk = extendedByte == 0xFF;
                    }
                    else
                    {
                        // The byte cast drops the bits above 8, so for 12 bits the mask is 0xF0
                        // and a positive byte such as 0x05 passes.
                        byte chopUnusedBits512 = (byte)(0xFF << numOfUnusedBits);
                        byte chopedByte = (byte)(vRaw[numOfFrontBytes] & chopUnusedBits512);
                        mCheckWasOk = chopedByte == 0;
                    }
                }
            }
            // A failure in either the front-byte loop or the last-byte test is reported as a
            // processing failure.
            if (mCheckWasOk == false)
            {
                InternalUtils.Error(out mConvResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
            }
        }
    }
}
