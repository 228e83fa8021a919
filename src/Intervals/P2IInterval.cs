using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;

namespace Vector.Conversions.Intervals
{
    /// <summary>
    /// Interval that describes a physical value: an interval defined by two limites, or a discrete value.
    /// </summary>
    public abstract class P2IInterval: IP2IInterval
    {
        #region IInterval Members
        /// <summary>
        /// <see cref="IInterval.Accept"/>.
        /// </summary>
        public abstract void Accept(IIntervalVisitor visitor);
        #endregion

        #region IP2IInterval Members

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(string,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(string value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(int,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(int value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(uint,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(uint value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(float,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(float value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(double,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(double value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(ulong,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(ulong value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.IsInLimits(long,out ConvResult)"/>.
        /// </summary>
        public abstract bool IsInLimits(long value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out string,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out uint,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out int,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out ulong,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out long,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out float,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetPhysicalValue(CodedByteStream,out double,out ConvResult)"/>.
        /// </summary>
        /// <remarks>CodedByteStream should have a value in the interval.</remarks>
        public abstract bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(string,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Symbol should exist in this interval.</remarks>
        public abstract bool GetCodedByteStream(string symb, out CodedByteStream coded, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(uint,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Value should be in this interval.</remarks>
        public abstract bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(ulong,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Value should be in this interval.</remarks>
        public abstract bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(long,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Value should be in this interval.</remarks>
        public abstract bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(int,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Value should be in this interval.</remarks>
        public abstract bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(float,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Value should be in this interval.</remarks>
        public abstract bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult);

        /// <summary>
        /// <see cref="IP2IInterval.GetCodedByteStream(double,out CodedByteStream,out ConvResult)"/>.
        /// </summary>
        /// <remarks>Value should be in this interval.</remarks>
        public abstract bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult);
        #endregion

        /// <summary>
        /// Initializes a new instance with the indicated conversion.
        /// </summary>
        /// <param name="conversion">Conversion.</param>
        protected P2IInterval(IConversion conversion)
        {
            // The base class stores only the conversion and the two boundaries. All limit checks
            // and conversions are abstract, so each concrete interval decides how strings and
            // numbers are checked against its range and mapped to coded bytes. Conversion has a
            // protected setter, so derived classes can replace it after construction, and nothing
            // here checks it for null. LowerLimitBoundary and UpperLimitBoundary are public,
            // settable and start as null. No member of this class reads them, so any consistency
            // between the boundaries and the conversion must be kept by the code that sets them.
            // The GetPhysicalValue overloads expect a coded stream whose value already lies in the
            // interval. The GetCodedByteStream overloads expect a symbol or value that belongs to
            // it. Callers should therefore run IsInLimits or an equivalent check first, because
            // the contract does not require implementations to reject out-of-range input.
            Conversion = conversion;
        }

        /// <summary>
        /// Conversion for whom this interval is defined.
        /// </summary>
        protected IConversion Conversion { get; set; }

        /// <summary>
        /// Interval containing the lower bound value.
        /// </summary>
        public IntervalBoundary LowerLimitBoundary { get; set; }

        /// <summary>
        /// Interval containing the upper bound value.
        /// </summary>
        public IntervalBoundary UpperLimitBoundary { get; set; }
    }
}
