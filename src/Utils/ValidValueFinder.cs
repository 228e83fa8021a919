/*
 * Searches a coded interval for a value that lies outside the conversion's range exclusions.
 * ValidValueFinder builds a new ValidValueFinderInternal for each call, so the working limits it
 * holds belong to that one search. The search starts from the interval's lower limit, or from the
 * conversion's minimum stream when that side is open, and returns it if no exclusion holds it.
 * Otherwise it resolves the upper limit and runs a search chosen by field or raw encoding, which
 * looks for the first value just past some exclusion's upper limit that stays within the upper
 * limit and outside every exclusion. If none is found, the lower limit is returned anyway, with a
 * warning taken from the exclusion that holds it.
 */
using System;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;

namespace Vector.Conversions.Utils
{
    /// <summary>
    /// Public entry point. Each call hands the conversion and interval to a new
    /// ValidValueFinderInternal and returns what its FindValue returns, so no state is carried from
    /// one call to the next.
    /// </summary>
    class ValidValueFinder : IValidValueFinder
    {
        /// <summary>
        /// Returns false only when no lower limit can be built. Every other path returns true, even
        /// when the value returned still lies in an exclusion; in that case convResult carries a
        /// warning, so callers must check it as well as the return value.
        /// </summary>
        public bool FindValue(IConversion conversion, II2PInterval i2PInterval, out CodedByteStream validValue, out ConvResult convResult)
        {
            ValidValueFinderInternal vfi = new ValidValueFinderInternal(conversion, i2PInterval);
            return vfi.FindValue(out validValue, out convResult);
        }

        /// <summary>
        /// For callers that need only the value. The ConvResult is dropped, so a true result with a
        /// lower limit that still lies in an exclusion looks the same as a clean result here.
        /// </summary>
        public bool FindValue(IConversion conversion, II2PInterval i2PInterval, out CodedByteStream validValue)
        {
            ConvResult convResult;
            return FindValue(conversion, i2PInterval, out validValue, out convResult);
        }
    } 

    /// <summary>
    /// Holds one search. FindValue must build the lower limit first and the upper limit before any
    /// Check routine runs, because every Check routine reads mCurCodedLower and mCurCodedUpper.
    /// </summary>
    internal class ValidValueFinderInternal
    {
        /// <summary>
        /// Working limits of the search. Each is taken from the interval, or from LimitUtil when
        /// the interval leaves that side open.
        /// </summary>
        private CodedByteStream mCurCodedLower = null;
        private CodedByteStream mCurCodedUpper = null;

        /// <summary>
        /// Streams computed by LimitUtil for an open side. They are assigned only when the interval
        /// gives no limit on that side.
        /// </summary>
        private CodedByteStream mTmpLower;
        private CodedByteStream mTmpUpper;

        internal IConversion Conversion { get; private set; }
        internal II2PInterval Interval { get; private set; }

        internal ValidValueFinderInternal(IConversion conversion, II2PInterval interval)
        {
            Conversion = conversion;
            Interval = interval;

            // The limits stay null until FindValue calls CreateLowerLimit and CreateUpperLimit.
            mCurCodedLower = null;
            mCurCodedUpper = null;
        }

        /// <summary>
        /// On a true result with no warning, convResult is the null set by CreateLowerLimit or
        /// CreateUpperLimit. A warning always carries the validity and assigned text of the
        /// exclusion that holds the lower limit.
        /// </summary>
        internal bool FindValue(out CodedByteStream validValue, out ConvResult convResult)
        {
            validValue = null;

            // The lower limit is the first candidate, and it must exist before any exclusion test.
            if (!CreateLowerLimit(out convResult))
            {
                return false;
            }

            // Without exclusions every value is valid, so the lower limit is the answer.
            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;
            if (rangeExclusions == null)
            {
                validValue = mCurCodedLower;
                return true;
            }
            // The exclusion that holds the lower limit is kept; its validity and text are used for
            // the warning if no better value is found.
            II2PIntervalExclusion isInRangeExclusion = IsInRangeExclusion(mCurCodedLower);
            if (isInRangeExclusion == null)
            {
                validValue = mCurCodedLower;
                return true;
            }

            // The upper limit is built only once the lower limit is known to be excluded. If it
            // cannot be computed, no search is made and the lower limit is returned with the
            // warning.
            if (!CreateUpperLimit(out convResult))
            {
                // no change !
                InternalUtils.Error(out convResult, Level.Warning, isInRangeExclusion.Validity, ValidityDetail.ValueInRangeExclusion);
                convResult.AssignedText = isInRangeExclusion.AssignedText;

                validValue = mCurCodedLower;
                return true;
            }

            bool valueChanged = false;
            // Field conversions use a byte-wise search over the whole stream. All other
            // conversions read the limits as numbers of their raw encoding.
            IConversionField asField = Conversion.AsField;
            if (asField != null)
            {
                valueChanged = CheckIntervalField(out validValue);
            }
            else
            {
                Encoding rawEncoding = Conversion.RawEncoding;
                // Encodings without a case here, such as none, ucs2 and utf8, leave valueChanged
                // false, so the lower limit is returned with the warning. The signed cases pass
                // BitLength so that stream bytes are sign-extended correctly.
                switch (rawEncoding)
                {
                    case Encoding.bcd:
                    case Encoding.bcdu:
                        valueChanged = CheckIntervalBcd(out validValue);
                        break;

                    case Encoding.uns:
                    case Encoding.asc:
                        valueChanged = CheckIntervalUnsignedInt(out validValue);
                        break;

                    case Encoding.sgn:
                        valueChanged = CheckIntervalInt(out validValue, Conversion.BitLength);
                        break;

                    case Encoding.sgn1c:
                        valueChanged = CheckIntervalInt1C(out validValue, Conversion.BitLength);
                        break;

                    case Encoding.sgnSm:
                        valueChanged = CheckIntervalIntSM(out validValue, Conversion.BitLength);
                        break;

                    case Encoding.fp:
                        valueChanged = CheckIntervalFloat(out validValue);
                        break;

                    case Encoding.dbl:
                        valueChanged = CheckIntervalDouble(out validValue);
                        break;

                    case Encoding.bcd64:
                        valueChanged = CheckIntervalBcd64(out validValue);
                        break;

                    case Encoding.uns64:
                        valueChanged = CheckIntervalUnsignedInt64(out validValue);
                        break;

                    case Encoding.sgn64:
                        valueChanged = CheckIntervalInt64(out validValue);
                        break;

                }
            }

            // A Check routine that finds nothing sets validValue to null. Here it is replaced by
            // the lower limit, and the warning names the exclusion that holds that limit.
            if (!valueChanged)
            {
                InternalUtils.Error(out convResult, Level.Warning, isInRangeExclusion.Validity, ValidityDetail.ValueInRangeExclusion);
                convResult.AssignedText = isInRangeExclusion.AssignedText;

                validValue = mCurCodedLower;
            }

            // When a candidate was found, convResult is still the null set by CreateUpperLimit.
            return true;
        }

        /// <summary>
        /// Takes the interval's lower limit as it is. Only an open lower side is filled from the
        /// conversion's minimum stream. A failure to compute that minimum is reported as an error
        /// with IncorrectInputFormat and ComputationFailed.
        /// </summary>
        private bool CreateLowerLimit(out ConvResult convResult)
        {
            mCurCodedLower = Interval.LowerLimit;
            if (mCurCodedLower == null)
            {
                bool okPhysRange;
                mTmpLower = LimitUtil.Instance.GetMinStream(Conversion, out okPhysRange);
                if (!okPhysRange)
                {
                    return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ComputationFailed);
                }

                // A zero-length minimum comes back as null; the field search takes it as an empty
                // lower limit.
                mCurCodedLower = mTmpLower ?? new CodedByteStream();
            }

            convResult = null;
            return true;
        }

        /// <summary>
        /// Mirrors CreateLowerLimit for the upper side, using the conversion's maximum stream. A
        /// null maximum is kept as null here rather than replaced by an empty stream.
        /// </summary>
        private bool CreateUpperLimit(out ConvResult convResult)
        {
            mCurCodedUpper = Interval.UpperLimit;
            if (mCurCodedUpper == null)
            {
                bool okPhysRange;
                mTmpUpper = LimitUtil.Instance.GetMaxStream(Conversion, out okPhysRange);
                if (!okPhysRange)
                {
                    return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ComputationFailed);
                }


                mCurCodedUpper = mTmpUpper;
            }

            convResult = null;
            return true;
        }

        /// <summary>
        /// Byte-wise search for field conversions. For each exclusion it takes the upper limit and
        /// adds one to it as one big number, starting at the last byte. The result is accepted if
        /// it does not exceed the working upper limit and no exclusion holds it once trimmed. The
        /// step is made whether the exclusion's upper boundary is open or closed.
        /// </summary>
        private bool CheckIntervalField(out CodedByteStream validValue)
        {
            Encoding rawEncoding = Conversion.RawEncoding;
            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            CodedByteStream nextValue;
            byte[] bytesValue;
            int maxIndex;

            // Exclusions are tried in the tree's enumeration order, and the first candidate that
            // passes is returned.
            foreach (II2PInterval inter in rangeExclusions)
            {
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;

                // An exclusion without an upper limit gives no starting point for the increment,
                // so it is skipped.
                if (interValUpper == null)
                    continue;

                // With an open lower side, the exclusion is skipped only when it ends below a
                // non-empty lower limit. Against an empty lower limit, every such exclusion is
                // tried.
                if (interValLower == null)
                {
                    if ((mCurCodedLower.Length > 0) && (interValUpper < mCurCodedLower))
                        continue;
                }
                else
                {
                    // Skipped when the whole exclusion lies above the working upper limit.
                    if ((interValLower > mCurCodedUpper) && (interValUpper > mCurCodedUpper))
                        continue;
                    // An exclusion that ends below the lower limit gives no candidate inside the
                    // interval.
                    if ((interValLower < mCurCodedLower) && (interValUpper < mCurCodedLower))
                        continue;
                }

                // The increment works on a new stream built from the exclusion's upper limit.
                nextValue = new CodedByteStream(interValUpper);
                bytesValue = nextValue.GetBytes;

                maxIndex = nextValue.Length - 1;
                if (maxIndex >= 0)
                {
                    int i;
                    // Example with uns: 01 FF cannot step in its last byte, so that byte is reset
                    // to 00; the next byte steps from 01 to 02, giving 02 00. With asc, a
                    // rolled-over byte is reset to a space instead of 0. For an encoding not named
                    // in the condition, no byte can step, so every byte is reset and the exclusion
                    // is skipped below.
                    for (i = maxIndex; i >= 0; i--)
                    {
                        if (((rawEncoding == Encoding.bcd) && GetNextByteBcd(ref bytesValue[i]))
                        ||   ((rawEncoding == Encoding.bcdu) && GetNextByteBcdU(ref bytesValue[i]))
                        ||   ((rawEncoding == Encoding.uns) && GetNextByteUnsigned(ref bytesValue[i]))
                        ||   ((rawEncoding == Encoding.asc) && GetNextByteUnsigned(ref bytesValue[i]))
                        ||   ((rawEncoding == Encoding.ucs2) && GetNextByteUnsigned(ref bytesValue[i]))
                        ||   ((rawEncoding == Encoding.utf8) && GetNextByteUnsigned(ref bytesValue[i]))
                        )
                        {
                            break;
                        }
                        bytesValue[i] = (byte)((rawEncoding == Encoding.asc) ? ' ' : 0);
                    }
                    // Every byte rolled over, so no value above this exclusion can be built.
                    if (i < 0)
                        continue;
                    // The candidate is rebuilt from the stepped bytes.
                    nextValue = new CodedByteStream(bytesValue);

                    // Candidates above the working upper limit are dropped. The trim comes before
                    // the exclusion test, so the value tested is the value returned.
                    if (nextValue <= mCurCodedUpper)
                    {
                        StreamConversion.DoTrimByteStream(Conversion, ref nextValue);
                        if (IsInRangeExclusion(nextValue) == null)
                        {
                            validValue = nextValue;
                            return true;
                        }
                    }
                } 
            }

            // No exclusion gave a free value within the limits.
            validValue = null;
            return false;
        }

        /// <summary>
        /// Numeric search for uns and asc. Limits and exclusion bounds are read as uint. Each
        /// exclusion that overlaps [convMin, convMax] gives one candidate just past its upper
        /// limit. The candidate is trimmed before the exclusion test.
        /// </summary>
        private bool CheckIntervalUnsignedInt(out CodedByteStream validValue)
        {
            // If the lower limit cannot be read as uint, convMin falls back to 2. If the upper
            // limit cannot be read, convMax becomes 0, so only a candidate of 0 can pass the range
            // test below.
            uint convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin))
            {
                convMin = 2;
            }
            uint convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax))
            {
                convMax = UInt32.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            uint interValLowerInt;
            uint interValUpperInt;
            uint newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                // An exclusion with no upper limit is open upward, so no value above it can be
                // built; stepping past the type's maximum would wrap to its minimum.
                if (interValUpper == null)
                    continue;

                // A missing lower limit stands for an open end and takes the minimum of the type.
                interValLowerInt = UInt32.MinValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt);
                }
                ByteStreamUtil.Convert(interValUpper, out interValUpperInt);
                // Example: with limits [10, 20], an exclusion [1, 5] is skipped here, and one of
                // [25, 30] is skipped by the next test.
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                // Example: an exclusion [5, 10] whose upper limit is inside it gives 11. If the
                // limit is outside the exclusion, 10 itself is already valid. An exclusion that
                // ends at UInt32.MaxValue has no value above it; its + 1 wraps to 0 and is skipped.
                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax || newValue < interValUpperInt)
                    continue;// Impossible, out of range or wrapped past the maximum

                // The candidate is written back as a stream and trimmed to the conversion's length
                // before the test.
                ByteStreamUtil.Convert(newValue, out validValue);
                StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                // A candidate may land in another exclusion. For example, with closed exclusions
                // [5, 10] and [11, 12], the candidate 11 is excluded; the loop goes on, and [11,
                // 12] gives 13, which can pass.
                if (IsInRangeExclusion(validValue) == null)
                {
                    return true;
                }
            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// The uint search widened to ulong for uns64, with the same fallbacks, skips and trim
        /// order.
        /// </summary>
        private bool CheckIntervalUnsignedInt64(out CodedByteStream validValue)
        {
            ulong convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin))
            {
                convMin = 2;
            }
            ulong convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax))
            {
                convMax = UInt64.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            UInt64 interValLowerInt;
            UInt64 interValUpperInt;
            UInt64 newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                // An open lower side takes 0.
                interValLowerInt = UInt64.MinValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt);
                }
                ByteStreamUtil.Convert(interValUpper, out interValUpperInt);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax || newValue < interValUpperInt)
                    continue;// Impossible, out of range or wrapped past the maximum

                ByteStreamUtil.Convert(newValue, out validValue);
                StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                if (IsInRangeExclusion(validValue) == null)
                {
                    return true;
                }

            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// Compares BCD limits as uint values but steps in decimal digits. Here the stream is checked
        /// against the exclusions before trimming, and trimmed only once it is accepted.
        /// </summary>
        private bool CheckIntervalBcd(out CodedByteStream validValue)
        {
            // Uses the same fallbacks as the uint search: 2 for an unreadable lower limit and 0
            // for an unreadable upper one.
            uint convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin))
            {
                convMin = 2;
            }
            uint convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax))
            {
                convMax = UInt32.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            uint interValLowerInt;
            uint interValUpperInt;
            uint newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                interValLowerInt = UInt32.MinValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt);
                }
                ByteStreamUtil.Convert(interValUpper, out interValUpperInt);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                // The step past an included upper limit is made in decimal digits, so 0x19 gives
                // 0x20 (bcd) and 01 09 gives 02 00 (bcdu).
                ByteStreamUtil.Convert(interValUpperInt, out validValue);
                if (interBoundary == IntervalBoundary.Closed)
                    validValue = validValue.GetNextCodedByteStream(Conversion.RawEncoding);
                // The stepped stream is read back as uint so it can be compared with convMax.
                ByteStreamUtil.Convert(validValue, out newValue);
                if (newValue > convMax)
                    continue;// Impossible, out of range

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }

            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// 64-bit BCD search. The candidate is the exclusion's upper limit as a ulong, plus one
        /// only when that boundary is closed. It must not exceed convMax and is tested against the
        /// exclusions before it is trimmed.
        /// </summary>
        private bool CheckIntervalBcd64(out CodedByteStream validValue)
        {
            ulong convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin))
            {
                convMin = 2;
            }
            ulong convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax))
            {
                convMax = UInt64.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            UInt64 interValLowerInt;
            UInt64 interValUpperInt;
            UInt64 newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                // An open lower side takes 0.
                interValLowerInt = UInt64.MinValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt);
                }
                ByteStreamUtil.Convert(interValUpper, out interValUpperInt);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax)
                    continue;// Impossible, out of range

                ByteStreamUtil.Convert(newValue, out validValue);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }
            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// Signed search using the conversion's bit length for sign extension. The same candidate
        /// rule applies; a + 1 that overflows at Int32.MaxValue is skipped.
        /// </summary>
        private bool CheckIntervalInt(out CodedByteStream validValue, int bitLength)
        {
            // Every value is read as a signed number of bitLength bits. An unreadable lower limit
            // gives 2, and an unreadable upper limit gives 0 (UInt16.MinValue).
            int convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin, bitLength))
            {
                convMin = 2;
            }
            int convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax, bitLength))
            {
                convMax = UInt16.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            int interValLowerInt;
            int interValUpperInt;
            int newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                // An open lower side takes Int32.MinValue.
                interValLowerInt = Int32.MinValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt, bitLength);
                }
                ByteStreamUtil.Convert(interValUpper, out interValUpperInt, bitLength);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                // Example: with bitLength 8, limits [-10, 10] and a closed exclusion [-5, -1], the
                // candidate is 0, which is written back as an 8-bit signed stream.
                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax || newValue < interValUpperInt)
                    continue;// Impossible, out of range or wrapped past the maximum

                // The candidate is written with the same bit length it was read with, so its sign
                // bit sits where the conversion expects it.
                ByteStreamUtil.Convert(newValue, out validValue, bitLength);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }
            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// One's complement form. All reads and the write-back go through Convert1C with the
        /// conversion's bit length; the candidate rule is the same as in CheckIntervalInt.
        /// </summary>
        private bool CheckIntervalInt1C(out CodedByteStream validValue, int bitLength)
        {
            int convMin;
            if (!ByteStreamUtil.Convert1C(mCurCodedLower, out convMin, bitLength))
            {
                convMin = 2;
            }
            int convMax;
            if (!ByteStreamUtil.Convert1C(mCurCodedUpper, out convMax, bitLength))
            {
                convMax = UInt16.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            int interValLowerInt;
            int interValUpperInt;
            int newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                // Int32.MinValue + 1 is the lowest value a 32-bit one's complement number can
                // hold, because its range is symmetric around zero.
                interValLowerInt = Int32.MinValue + 1;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert1C(interValLower, out interValLowerInt, bitLength);
                }
                ByteStreamUtil.Convert1C(interValUpper, out interValUpperInt, bitLength);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax || newValue < interValUpperInt)
                    continue;// Impossible, out of range or wrapped past the maximum

                ByteStreamUtil.Convert1C(newValue, out validValue, bitLength);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }
            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// Sign-and-magnitude form. All reads and the write-back go through ConvertSM with the
        /// conversion's bit length; the candidate rule is the same as in CheckIntervalInt.
        /// </summary>
        private bool CheckIntervalIntSM(out CodedByteStream validValue, int bitLength)
        {
            int convMin;
            if (!ByteStreamUtil.ConvertSM(mCurCodedLower, out convMin, bitLength))
            {
                convMin = 2;
            }
            int convMax;
            if (!ByteStreamUtil.ConvertSM(mCurCodedUpper, out convMax, bitLength))
            {
                convMax = UInt16.MinValue;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            int interValLowerInt;
            int interValUpperInt;
            int newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                // Sign and magnitude also has a symmetric range, so the open lower side takes
                // Int32.MinValue + 1.
                interValLowerInt = Int32.MinValue + 1;
                if (interValLower != null)
                {
                    ByteStreamUtil.ConvertSM(interValLower, out interValLowerInt, bitLength);
                }
                ByteStreamUtil.ConvertSM(interValUpper, out interValUpperInt, bitLength);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax || newValue < interValUpperInt)
                    continue;// Impossible, out of range or wrapped past the maximum

                ByteStreamUtil.ConvertSM(newValue, out validValue, bitLength);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }
            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// The 64-bit signed form, always converted with 64 bits. A + 1 that overflows at
        /// Int64.MaxValue is skipped.
        /// </summary>
        private bool CheckIntervalInt64(out CodedByteStream validValue)
        {
            // An unreadable lower limit gives 2 and an unreadable upper limit gives 0, as in the
            // other numeric searches.
            Int64 convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin, 64))
            {
                convMin = 2;
            }
            Int64 convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax, 64))
            {
                convMax = 0;
            }

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            Int64 interValLowerInt;
            Int64 interValUpperInt;
            Int64 newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;
                if (interValUpper == null)
                    continue;// Open upward, no value above it

                // An open lower side takes Int64.MinValue.
                interValLowerInt = Int64.MinValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt, 64);
                }
                ByteStreamUtil.Convert(interValUpper, out interValUpperInt, 64);
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + 1 : interValUpperInt;
                if (newValue > convMax || newValue < interValUpperInt)
                    continue;// Impossible, out of range or wrapped past the maximum

                ByteStreamUtil.Convert(newValue, out validValue, 64);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }

            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// Single-precision search. There is no next integer for a float, so a closed upper
        /// boundary is passed by adding an epsilon derived from the atom's precision.
        /// </summary>
        private bool CheckIntervalFloat(out CodedByteStream validValue)
        {
            float convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin))
            {
                convMin = 2f;
            }
            float convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax))
            {
                convMax = 0f;
            }

            IConversionAtom asAtom = Conversion.AsAtom;
            // Without an atom there is no precision, so no search is made.
            if (asAtom == null)
            {
                validValue = null;
                return false;
            }
            // A negative precision is "not set" and means 6 decimals.
            int precision = asAtom.Precision >= 0 ? asAtom.Precision : 6;
            float epsilon = (float)Math.Pow(10.0, -precision);// Not formal, but OK

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            float interValLowerInt;
            float interValUpperInt;
            float newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;

                // An open side takes the extreme float value, so, unlike the integer searches,
                // exclusions without an upper limit are still tried here.
                interValLowerInt = Single.MinValue;
                interValUpperInt = Single.MaxValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt);
                }
                if (interValUpper != null)
                {
                    ByteStreamUtil.Convert(interValUpper, out interValUpperInt);
                }
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                // Example: precision 2 gives epsilon 0.01, so a closed exclusion [1.0, 1.5] yields
                // 1.51, and an open one yields 1.5 itself.
                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + epsilon : interValUpperInt;
                // Written as a negation so that a NaN candidate, which fails every comparison, is
                // also rejected.
                if (!(newValue <= convMax))
                    continue;// Impossible, out of range


                ByteStreamUtil.Convert(newValue, out validValue);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }

            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// Double-precision form of CheckIntervalFloat, with the same precision default, epsilon
        /// step and NaN-rejecting range test.
        /// </summary>
        private bool CheckIntervalDouble(out CodedByteStream validValue)
        {
            double convMin;
            if (!ByteStreamUtil.Convert(mCurCodedLower, out convMin))
            {
                convMin = 2d;
            }
            double convMax;
            if (!ByteStreamUtil.Convert(mCurCodedUpper, out convMax))
            {
                convMax = 0d;
            }

            IConversionAtom asAtom = Conversion.AsAtom;
            if (asAtom == null)
            {
                validValue = null;
                return false;
            }
            int precision = asAtom.Precision >= 0 ? asAtom.Precision : 6;
            double epsilon = Math.Pow(10.0, -precision);// Not formal, but OK

            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;

            IntervalBoundary interBoundary;
            CodedByteStream interValLower;
            CodedByteStream interValUpper;
            double interValLowerInt;
            double interValUpperInt;
            double newValue;

            foreach (II2PInterval inter in rangeExclusions)
            {
                interBoundary = inter.UpperLimitBoundary;
                interValLower = inter.LowerLimit;
                interValUpper = inter.UpperLimit;

                // An open side takes the extreme double value, so exclusions without an upper
                // limit are also tried.
                interValLowerInt = Double.MinValue;
                interValUpperInt = Double.MaxValue;
                if (interValLower != null)
                {
                    ByteStreamUtil.Convert(interValLower, out interValLowerInt);
                }
                if (interValUpper != null)
                {
                    ByteStreamUtil.Convert(interValUpper, out interValUpperInt);
                }
                if ((interValLowerInt < convMin) && (interValUpperInt < convMin))
                    continue;// OK, out of range
                if ((interValLowerInt > convMax) && (interValUpperInt > convMax))
                    continue;// OK, out of range

                newValue = (interBoundary == IntervalBoundary.Closed) ? interValUpperInt + epsilon : interValUpperInt;
                if (!(newValue <= convMax))
                    continue;// Impossible, out of range


                ByteStreamUtil.Convert(newValue, out validValue);

                if (IsInRangeExclusion(validValue) == null)
                {
                    StreamConversion.DoTrimByteStream(Conversion, ref validValue);
                    return true;
                }

            }
            validValue = null;
            return false;
        }

        /// <summary>
        /// Returns the first interval, in enumeration order, that holds the stream, typed as
        /// II2PIntervalExclusion. An interval of another type that holds the stream yields null,
        /// the same as no hit. The ConvResult from IsInLimits is dropped.
        /// </summary>
        private II2PIntervalExclusion IsInRangeExclusion(CodedByteStream codedStream)
        {
            I2PIntervalTree rangeExclusions = Conversion.RangeExclusions;
            if (rangeExclusions == null)
            {
                return null;
            }

            ConvResult convResult;
            foreach (II2PInterval inter in rangeExclusions)
            {
                if (inter.IsInLimits(codedStream, out convResult))
                {
                    return inter as II2PIntervalExclusion;
                }
            }
            return null;
        }

        /// <summary>
        /// Steps a byte by one. At 0xFF it returns false and leaves the byte as it is; the caller
        /// then resets the byte and carries into the byte to its left.
        /// </summary>
        private bool GetNextByteUnsigned(ref byte ioByte)
        {
            if (ioByte < (byte)0xFF)
            {
                ioByte++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps a packed BCD byte, two digits of 0 to 9, by one decimal. Example: 0x45 gives 0x46,
        /// and 0x19 resets the low digit and raises the high one, giving 0x20. At 0x99 both digits
        /// are full, false is returned and ioByte is left unchanged, so the caller resets it and
        /// carries.
        /// </summary>
        private bool GetNextByteBcd(ref byte ioByte)
        {
            byte loByte = (byte)(ioByte & 0xF);
            byte hiByte = (byte)((ioByte & 0xF0) >> 4);

            bool retour = false;
            if (loByte < 0x09)
            {
                loByte++;
                retour = true;
            }
            else
            {
                loByte = 0;
            }

            // The high digit is raised only when the low digit rolled over; a low digit that
            // stepped already ends the carry.
            if ((retour == false) && (hiByte < 0x09))
            {
                hiByte++;
                retour = true;
            }

            // The byte is rebuilt from the high digit shifted into the upper nibble and the low
            // digit in the lower nibble.
            if (retour)
            {
                ioByte = hiByte;
                ioByte = (byte)(ioByte << 4);
                ioByte = (byte)(ioByte | loByte);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps an unpacked BCD byte by one. Returns true while the result is still a digit;
        /// past 9 it returns false so the caller carries and resets the byte. Example: 0x05
        /// becomes 0x06 and returns true.
        /// </summary>
        private bool GetNextByteBcdU(ref byte ioByte)
        {
            ioByte = (byte)(ioByte + 1);
            return (ioByte <= (byte)0x09);
        }
    }
}
