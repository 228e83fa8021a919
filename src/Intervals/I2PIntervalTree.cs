/*
 * Indexes intervals in a binary trie over the bits of their coded limits, so a lookup skips
 * intervals whose limits disagree with the query on an already tested bit. Each node tests one
 * bit, starting at bit 7 of byte 0 and moving down to bit 0 before going on to the next byte. An
 * interval whose lower and upper limits share the node's bit moves into the zero or one child; any
 * other interval stays in the node's local list. A lookup follows the query's bits down one path
 * and collects the local lists along it. Results are sorted back into insertion order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Vector.Conversions.ByteStreams;

namespace Vector.Conversions.Intervals
{
    public class I2PIntervalTree : IEnumerable<II2PInterval>
    {
        /// <summary>
        /// Pairs an interval with its insertion number, so results gathered from different nodes
        /// can be sorted back into Add order.
        /// </summary>
        struct IndexedInterval
        {
            public II2PInterval Interval;
            public int Index;

            public IndexedInterval(II2PInterval interval, int index)
            {
                this.Interval = interval;
                this.Index = index;
            }
        }

        /// <summary>
        /// Nodes at byte index 10 or beyond no longer split, so the trie tests at most 80 bits and
        /// intervals that reach that depth stay local.
        /// </summary>
        const int MAX_TREE_BYTE_DEPTH = 10;

        int mShiftBitIndex;
        /// <summary>
        /// Byte length that limits and queries must have to be routed by bit. It is -1 until the
        /// first interval with a limit sets it, and children are created with their parent's value.
        /// </summary>
        int mByteLength;
        int mShiftByteIndex;

        I2PIntervalTree zero;
        I2PIntervalTree one;
        /// <summary>
        /// Incremented only by the public Add, so it counts the intervals added through that node;
        /// children filled through the private Add keep 0.
        /// </summary>
        int mIntervalCount;

        List<IndexedInterval> mlocals = new List<IndexedInterval>();

        public I2PIntervalTree()
            : this(0, 7, -1) 
        {
        }

        public I2PIntervalTree(int byteIndex, int bitIndex, int byteLength)
        {
            // A step past bit 0 arrives as bit index -1 and becomes bit 7 of the next byte, which
            // lets Add create children with just bitIndex - 1.
            if (bitIndex < 0)
            {
                byteIndex++;
                bitIndex = 7;
            }

            mShiftByteIndex = byteIndex;
            mShiftBitIndex = bitIndex;
            mByteLength = byteLength;
        }

        public int Count
        {
            get
            {
                return mIntervalCount;
            }
        }

        public void Add(II2PInterval interval)
        {
            int index = mIntervalCount;
            mIntervalCount += 1;

            Add(interval, index);
        }

        private void Add(II2PInterval interval, int index)
        {
            EnsureByteLengthInit(interval);

            // check, if we have not create a limit for a too large length
            if (mShiftByteIndex >= MAX_TREE_BYTE_DEPTH
                || (interval.LowerLimit != null && interval.UpperLimit != null && interval.LowerLimit.Length != interval.UpperLimit.Length)
                || (interval.LowerLimit == null && interval.UpperLimit == null)
                || (interval.LowerLimit != null && interval.LowerLimit.Length != mByteLength)
                || (interval.UpperLimit != null && interval.UpperLimit.Length != mByteLength))
            {
                // Covers intervals past the depth limit, with limits of unequal or unexpected
                // length, or with no limits at all.
                mlocals.Add(new IndexedInterval(interval, index));
                return;
            }

            int lowerValue;
            int upperValue;
            bool hasValue = GetInterval(interval.LowerLimit, out lowerValue);
            hasValue &= GetInterval(interval.UpperLimit, out upperValue);
            // Routes down only when both limits exist and share this bit. For example, limits 0x40
            // and 0x4F both have 0 at bit 7 and go to zero, but at bit 3 they give 0 and 1 and
            // stay local there. A single null limit makes hasValue false and keeps the interval
            // local.
            if (hasValue && upperValue == lowerValue)
            {
                if (upperValue == 0)
                {
                    if (zero == null)
                    {
                        zero = new I2PIntervalTree(mShiftByteIndex, mShiftBitIndex - 1, mByteLength);
                    }
                    zero.Add(interval, index);
                }
                else
                {
                    if (one == null)
                    {
                        one = new I2PIntervalTree(mShiftByteIndex, mShiftBitIndex - 1, mByteLength);
                    }
                    one.Add(interval, index);
                }

                return;
            }

            mlocals.Add(new IndexedInterval(interval, index));
        }

        private void EnsureByteLengthInit(II2PInterval interval)
        {
            if (mByteLength < 0 && interval.LowerLimit != null)
            {
                mByteLength = interval.LowerLimit.Length;
            }

            if (mByteLength < 0 && interval.UpperLimit != null)
            {
                mByteLength = interval.UpperLimit.Length;
            }
        }

        /// <summary>
        /// Reads the node's bit from a stream; fails for a null stream, one too short for the byte
        /// index, or one whose length differs from mByteLength.
        /// </summary>
        private bool GetInterval(CodedByteStream coded, out int lowerValue)
        {
            lowerValue = 0;

            if (coded == null || coded.Length <= mShiftByteIndex || coded.Length != mByteLength)
            {
                return false;
            }

            lowerValue = (coded.GetBytes[mShiftByteIndex] >> mShiftBitIndex) & 1;
            return true;
        }

        /// <summary>
        /// Returns candidate intervals in insertion order; it does not compare coded against any
        /// interval's limits.
        /// </summary>
        public IEnumerable<II2PInterval> FindIntervals(CodedByteStream coded)
        {
            return GetOrdered(FindIndexedIntervals(coded));
        }

        private static IEnumerable<II2PInterval> GetOrdered(IEnumerable<IndexedInterval> findIndexedIntervals)
        {
            var or = findIndexedIntervals.OrderBy(x => x.Index);
            return or.Select(x => x.Interval);
        }

        private IEnumerable<IndexedInterval> FindIndexedIntervals(CodedByteStream coded)
        {
            int code;
            // For a query of the expected length, yields this node's locals and then descends only
            // into the child matching its bit. For example, 0x45 shares bits 7 to 4 with
            // 0x40..0x4F and so reaches the bit-3 node that holds that interval.
            if (GetInterval(coded, out code))
            {
                foreach (var item in mlocals)
                {
                    yield return item;
                }

                I2PIntervalTree next = code == 0 ? zero : one;
                if (next != null)
                {
                    foreach (var item in next.FindIndexedIntervals(coded))
                    {
                        yield return item;
                    }
                }

                yield break;
            }

            // A query that cannot be routed, such as one whose length differs from mByteLength,
            // returns every interval in this subtree.
            foreach (var item in GetAllIntervalls())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Yields the zero subtree, then the one subtree, then the locals; callers restore
        /// insertion order through GetOrdered.
        /// </summary>
        private IEnumerable<IndexedInterval> GetAllIntervalls()
        {
            if (zero != null)
            {
                foreach (var item in zero.GetAllIntervalls())
                {
                    yield return item;
                }
            }

            if (one != null)
            {
                foreach (var item in one.GetAllIntervalls())
                {
                    yield return item;
                }
            }
        
            foreach (var item in mlocals)
            {
                yield return item;
            }
        }

        public IEnumerator<II2PInterval> GetEnumerator()
        {
            // Enumerates every interval in the tree, in insertion order.
            return GetOrdered(GetAllIntervalls()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
