/*
 * An interval type that carries only its conversion and holds no compu-methods or limits. Every
 * IsInLimits overload returns false with a null result. Every GetPhysicalValue and
 * GetCodedByteStream overload sets its out value to an empty string, 0 or null and reports
 * NotImplemented with ComputationFailed through InternalUtils.Error. Accept is the only member
 * that does more, passing the interval to a visitor.
 */
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
    /// <summary>
    /// Takes part in the same visitor and conversion interfaces as the other interval types, so
    /// callers can hold it through IP2IIntervalProcedure without knowing it has no formula.
    /// </summary>
    public class P2IIntervalProcedure : P2IInterval, IP2IIntervalProcedure
    {
        #region CONSTRUCTION

        /// <summary>
        /// Only hands the conversion to the base class; there is no other state to set up.
        /// </summary>
        public P2IIntervalProcedure(IConversion conversion)
            : base(conversion)
        {
        }

        #endregion

        #region FUNCTIONS

        #region INTERFACE IP2IIntervalProcedure

        /// <summary>
        /// Routes the visitor to its overload for procedure intervals, which is how callers can
        /// tell this type apart from computed intervals.
        /// </summary>
        public override void Accept(IIntervalVisitor visitor)
        {
            visitor.Visit(this);
        }

        // IsInLimits

        #region String or number

        // string
        public override bool IsInLimits(string value, out ConvResult convResult)
        {
            // Text is not parsed here. Every input gives false with a null convResult, the same
            // pair a computed interval returns for a value outside its limits.
            convResult = null;
            return false;
        }

        // int
        public override bool IsInLimits(int value, out ConvResult convResult)
        {
            // The numeric overloads likewise reject every value, whatever its type or size, and
            // give no error detail.
            convResult = null;
            return false;
        }

        // uint
        public override bool IsInLimits(uint value, out ConvResult convResult)
        {
            convResult = null;
            return false;
        }

        // float
        public override bool IsInLimits(float value, out ConvResult convResult)
        {
            convResult = null;
            return false;
        }

        public override bool IsInLimits(double value, out ConvResult convResult)
        {
            convResult = null;
            return false;
        }

        public override bool IsInLimits(ulong value, out ConvResult convResult)
        {
            convResult = null;
            return false;
        }

        public override bool IsInLimits(long value, out ConvResult convResult)
        {
            convResult = null;
            return false;
        }

        #endregion

        // GetPhysicalValue

        #region getPhysicalValue

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out string symb,
            out ConvResult convResult)
        {
            // symb is set to an empty string rather than null before the error is reported, so
            // callers reading it after a failed call get a usable string.
            symb = string.Empty;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out uint value,
            out ConvResult convResult)
        {
            // The numeric decode overloads set their value to 0 and report the same NotImplemented
            // result, whatever the coded stream holds.
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out int value,
            out ConvResult convResult)
        {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out ulong value,
            out ConvResult convResult)
        {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out long value,
            out ConvResult convResult)
        {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out float value,
            out ConvResult convResult)
        {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetPhysicalValue(
            CodedByteStream coded,
            out double value,
            out ConvResult convResult)
        {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        #endregion

        // GetCodedByteStream

        #region getCodedByteStreamm

        public override bool GetCodedByteStream(
            string symb,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            // The encode overloads leave coded as null and report NotImplemented with
            // ComputationFailed for every input, including text that would parse as a number.
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetCodedByteStream(
            uint value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetCodedByteStream(
            ulong value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetCodedByteStream(
            long value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetCodedByteStream(
            int value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetCodedByteStream(
            float value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        public override bool GetCodedByteStream(
            double value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
                ValidityDetail.ComputationFailed);
        }

        #endregion

        #endregion

        #endregion
    }
}
