/*
 * Converts between coded byte streams and physical values through a pair of compu-methods, and
 * checks physical numbers against an interval whose bounds can each be open or closed. Decoding
 * checks that Conversion is an IConversionAtom, builds a ValuePhys, and passes it to the private
 * GetPhysicalValue. That method either sets the fixed InverseValue or decodes the stream and runs
 * Internal2Phys forward, falling back to Phys2Internal, before the limit check. Encoding refuses
 * struct fields and zero bit lengths, loads the value into a ValuePhys, and passes it to the
 * private GetCodedByteStream. That method prefers Phys2Internal, writes the bytes, trims them and
 * rejects range exclusions.
 */
using System;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.CompuMethods;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
    /// <summary>
    /// Holds one interval of a conversion: its two optional compu-methods, its numeric limits and
    /// an optional fixed result; the open/closed state of each bound comes from LowerLimitBoundary
    /// and UpperLimitBoundary.
    /// </summary>
    public class P2IIntervalComputation : P2IInterval, IP2IIntervalComputation
    {
        #region CONSTRUCTION

        /// <summary>
        /// Either compu-method may be null, and the private conversions give up only when both are.
        /// The limits start at double.MinValue and double.MaxValue, so a new interval accepts any
        /// finite double, while NaN and the infinities fail the &gt;= and &lt;= tests.
        /// </summary>
        public P2IIntervalComputation(IConversion iConversion,
            ICompuMethod internal2Phys, ICompuMethod phys2Internal)
            : base(iConversion)
        {
            Internal2Phys = internal2Phys;
            Phys2Internal = phys2Internal;

            LowerLimit = double.MinValue;
            UpperLimit = double.MaxValue;
        }

        #endregion

        #region ACCESSOR

        public ICompuMethod Internal2Phys { get; private set; }

        public ICompuMethod Phys2Internal { get; private set; }

        public Double LowerLimit { get; set; }

        public Double UpperLimit { get; set; }

        /// <summary>
        /// When set, decoding ignores the coded stream and returns this value as the physical
        /// result, skipping both the formula and the limit check.
        /// </summary>
        public Double? InverseValue { get; set; }

        #endregion

        #region FUNCTIONS

        #region INTERFACE IP2IIntervalComputation

        /// <summary>
        /// Double dispatch: the visitor's Visit overload for this concrete interval type is chosen
        /// at compile time.
        /// </summary>
        public override void Accept(IIntervalVisitor visitor)
        {
            visitor.Visit(this);
        }

        #region Limit Estimation

        // string
        public override Boolean IsInLimits(String value, out ConvResult convResult)
        {
            Double physicValue;
            // Text that StringUtil.Convert can't read as a number is reported as
            // IncorrectInputFormat with DatatypeNotNumeric, not as out of limits.
            if (StringUtil.Convert(value, out physicValue))
            {
                return IsInLimits(physicValue, out convResult);
            }

            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                ValidityDetail.DatatypeNotNumeric);
        }

        // int
        public override Boolean IsInLimits(int value, out ConvResult convResult)
        {
            convResult = null;
            // The numeric overloads widen to double and leave convResult null, so a false return
            // only means the value lies outside the interval.
            return InLimits(value);
        }

        // uint
        public override Boolean IsInLimits(UInt32 value, out ConvResult convResult)
        {
            convResult = null;
            return InLimits(value);
        }

        // float
        public override Boolean IsInLimits(Single value, out ConvResult convResult)
        {
            convResult = null;
            return InLimits(value);
        }

        public override Boolean IsInLimits(Double value, out ConvResult convResult)
        {
            convResult = null;
            return InLimits(value);
        }

        public override Boolean IsInLimits(UInt64 value, out ConvResult convResult)
        {
            convResult = null;
            // Values above 2^53 lose precision when widened: 9007199254740993 becomes
            // 9007199254740992, so a value one above a limit can compare as equal to it.
            return InLimits(value);
        }

        public override Boolean IsInLimits(Int64 value, out ConvResult convResult)
        {
            convResult = null;
            return InLimits(value);
        }

        #endregion

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out String symb,
            out ConvResult convResult)
        {
            symb = String.Empty;

            // Non-atom conversions are rejected before the stream is read. On any failure before
            // the final Get, symb and the numeric out values keep their empty or zero defaults.
            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            // The ValuePhys carries the physical encoding, display format and rounding rule that
            // the final Get uses to produce the requested type.
            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out symb, out convResult);
        }

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out UInt32 value,
            out ConvResult convResult)
        {
            value = 0;

            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out value, out convResult);
        }

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out Int32 value,
            out ConvResult convResult)
        {
            value = 0;

            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out value, out convResult);
        }

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out UInt64 value,
            out ConvResult convResult)
        {
            value = 0;

            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out value, out convResult);
        }

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out Int64 value,
            out ConvResult convResult)
        {
            value = 0;

            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out value, out convResult);
        }

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out Single value,
            out ConvResult convResult)
        {
            value = 0;

            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out value, out convResult);
        }

        public override Boolean GetPhysicalValue(
            CodedByteStream coded,
            out Double value,
            out ConvResult convResult)
        {
            value = 0;

            var atom = Conversion as IConversionAtom;
            if (!CheckIfAtom(atom, out convResult))
            {
                return false;
            }

            IValue physValue = PreparePhysValue(Conversion);
            if (!GetPhysicalValue(coded, ref physValue, out convResult))
            {
                return false;
            }

            return physValue.Get(out value, out convResult);
        }

        public override Boolean GetCodedByteStream(
            String symb,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            // The string overload parses through FromSymb and skips the struct and zero-bit-length
            // check that the numeric overloads make.
            var physValue = PreparePhysValue(Conversion);
            if (!physValue.FromSymb(symb, out convResult))
            {
                coded = null;
                return false;
            }

            return GetCodedByteStream(physValue, out coded, out convResult);
        }

        public override Boolean GetCodedByteStream(
            UInt32 value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            // A conversion with AsField set, or with a bit length of 0, is refused before any
            // formula runs.
            var isStruct = (Conversion.AsField != null);
            var bitLength = Conversion.BitLength;
            if (isStruct || bitLength == 0)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                    ValidityDetail.ComputationFailed);
            }

            // convResult is seeded as valid because Set takes it by ref. The && short-circuit
            // means encoding runs only after Set has succeeded.
            InternalUtils.ResultValid(out convResult);
            var physValue = PreparePhysValue(Conversion);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }

        public override Boolean GetCodedByteStream(
            UInt64 value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            var isStruct = (Conversion.AsField != null);
            var bitLength = Conversion.BitLength;
            if (isStruct || bitLength == 0)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                    ValidityDetail.ComputationFailed);
            }

            InternalUtils.ResultValid(out convResult);
            var physValue = PreparePhysValue(Conversion);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }

        public override Boolean GetCodedByteStream(
            Int64 value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            var isStruct = (Conversion.AsField != null);
            var bitLength = Conversion.BitLength;
            if (isStruct || bitLength == 0)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                    ValidityDetail.ComputationFailed);
            }

            InternalUtils.ResultValid(out convResult);
            var physValue = PreparePhysValue(Conversion);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }

        public override Boolean GetCodedByteStream(
            Int32 value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            var isStruct = (Conversion.AsField != null);
            var bitLength = Conversion.BitLength;
            if (isStruct || bitLength == 0)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                    ValidityDetail.ComputationFailed);
            }

            InternalUtils.ResultValid(out convResult);
            var physValue = PreparePhysValue(Conversion);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }

        public override Boolean GetCodedByteStream(
            Single value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            var isStruct = (Conversion.AsField != null);
            var bitLength = Conversion.BitLength;
            if (isStruct || bitLength == 0)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                    ValidityDetail.ComputationFailed);
            }

            InternalUtils.ResultValid(out convResult);
            var physValue = PreparePhysValue(Conversion);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }

        public override Boolean GetCodedByteStream(
            Double value,
            out CodedByteStream coded,
            out ConvResult convResult)
        {
            coded = null;
            var isStruct = (Conversion.AsField != null);
            var bitLength = Conversion.BitLength;
            if (isStruct || bitLength == 0)
            {
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                    ValidityDetail.ComputationFailed);
            }

            InternalUtils.ResultValid(out convResult);
            var physValue = PreparePhysValue(Conversion);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }

        #endregion

        /// <summary>
        /// Reads the value as a double and then applies the interval test. If that read fails, its
        /// convResult is handed back with false.
        /// </summary>
        internal Boolean IsInLimits(Value value, out ConvResult convResult)
        {
            Double physicValue;
            if (value.Get(out physicValue, out convResult))
            {
                return IsInLimits(physicValue, out convResult);
            }
            return false;
        }

        /// <summary>
        /// Discards the result detail; the private decode path uses this form for its final check.
        /// </summary>
        internal Boolean IsInLimits(Value value)
        {
            ConvResult convResult;
            return IsInLimits(value, out convResult);
        }

        /// <summary>
        /// Applies the closed test first, then tightens it for open bounds. With limits 0..10,
        /// lower open and upper closed: 0 passes the first test but fails 0 &gt; 0; 10 is accepted;
        /// 10.5 fails outright.
        /// </summary>
        private Boolean InLimits(Double value)
        {
            if (value >= LowerLimit && value <= UpperLimit)
            {
                var inLimits = true;

                if (LowerLimitBoundary == IntervalBoundary.Open)
                {
                    inLimits = (value > LowerLimit);
                }

                if (UpperLimitBoundary == IntervalBoundary.Open)
                {
                    inLimits = inLimits && (value < UpperLimit);
                }

                return inLimits;
            }

            return false;
        }

        /// <summary>
        /// Returns false with a null convResult when neither compu-method is set, so the public
        /// caller receives no error detail in that case.
        /// </summary>
        private Boolean GetPhysicalValue(CodedByteStream coded, ref IValue physValue, out ConvResult convResult)
        {
            convResult = null;
            if (Internal2Phys == null && Phys2Internal == null)
            {
                return false;
            }

            InternalUtils.ResultValid(out convResult);
            if (InverseValue != null)
            {
                return physValue.Set((Double)InverseValue, ref convResult);
            }

            // PrepareCodedValue also copies the atom's precision onto physValue for dbl and fp
            // encodings, so it has to run before the formula fills physValue.
            var codedValue = PrepareCodedValue(Conversion, ref physValue);
            if (!codedValue.FromCoded(coded, out convResult))
            {
                return false;
            }

            // Decoding prefers the forward formula; Phys2Internal is used only when Internal2Phys
            // is absent.
            if (Internal2Phys != null)
            {
                if (!Internal2Phys.Coded2Phys(codedValue, ref physValue, out convResult))
                {
                    return false;
                }
            }
            else
            {
                // The fallback's result is collected separately and copied into a new ConvResult
                // only on failure. A failure with no result leaves the valid result seeded
                // earlier.
                ConvResult computeResult;
                if (!Phys2Internal.Coded2Phys(codedValue, ref physValue, out computeResult))
                {
                    if (computeResult != null)
                    {
                        convResult = new ConvResult(computeResult);
                    }
                    return false;
                }

                // A division-by-zero status from a successful fallback is treated as a hit on the
                // lower bound. The value becomes LowerLimit and is returned without the limit
                // check.
                if (computeResult != null
                    && computeResult.Validity == Validity.DivisionByZero)
                {
                    return physValue.Set(LowerLimit, ref convResult);
                }
            }

            // A decoded value outside the interval makes the call return false, even though
            // physValue already holds it.
            return IsInLimits((ValuePhys)physValue);
        }

        /// <summary>
        /// Encoding prefers Phys2Internal, the opposite of decoding, and uses Internal2Phys only
        /// when Phys2Internal is absent.
        /// </summary>
        private Boolean GetCodedByteStream(IValue physValue, out CodedByteStream coded, out ConvResult convResult)
        {
            coded = null;
            convResult = null;
            if (Internal2Phys == null && Phys2Internal == null)
            {
                return false;
            }

            IValue codedValue = PrepareCodedValue(Conversion, ref physValue);

            if (Phys2Internal != null)
            {
                // A failed formula hands on the compu-method's result.
                if (!Phys2Internal.Phys2Coded(physValue, ref codedValue, out convResult))
                {
                    // A failed formula hands on the compu-method's result.
                    return false;
                }
            }
            else if (Internal2Phys != null)
            {
                if (!Internal2Phys.Phys2Coded(physValue, ref codedValue, out convResult))
                {
                    return false;
                }
            }

            if (!((ValueCoded)codedValue).ToCoded(out coded, out convResult))
            {
                return false;
            }

            // The written stream is passed to StreamConversion.DoTrimByteStream for this
            // Conversion, and any failure there ends the call.
            if (!StreamConversion.DoTrimByteStream(Conversion, ref coded, out convResult))
            {
                return false;
            }

            // A true answer from IsInRangeExclusion rejects the encoded stream. Its convResult is
            // what the caller sees, while coded still holds the produced bytes.
            if (FormatChecker.Get.IsInRangeExclusion(Conversion, coded, out convResult))
            {
                return false;
            }

            // Success always ends with a null convResult, dropping any status left by the earlier
            // steps.
            convResult = null;
            return true;
        }

        /// <summary>
        /// Receives the already-cast atom; null means Conversion is not an IConversionAtom.
        /// </summary>
        private Boolean CheckIfAtom(IConversion atom, out ConvResult convResult)
        {
            if (atom != null)
            {
                convResult = null;
                return true;
            }

            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                ValidityDetail.DatatypeNotNumeric);
        }

        /// <summary>
        /// Only atoms supply their own RoundBehavior.
        /// </summary>
        private static ValuePhys PreparePhysValue(IConversion conversion)
        {
            var conversionAtom = conversion as IConversionAtom;
            var physEncoding = conversion.PhysicalEncoding;
            var format = conversion.DisplayFormat;
            // Non-atomic conversions fall back to AlwaysRoundUnsignedInts. The second ValuePhys
            // argument marks the value as belonging to a non-atomic conversion.
            var roundBehavior = conversionAtom != null ? conversionAtom.RoundBehavior : RoundBehavior.AlwaysRoundUnsignedInts;

            return new ValuePhys(physEncoding, conversionAtom == null, roundBehavior, format);
        }

        /// <summary>
        /// Besides building the coded value from the raw encoding and bit length, this sets
        /// precision on physValue through the ref parameter. That happens only for atoms whose
        /// physical encoding is dbl or fp.
        /// </summary>
        private static ValueCoded PrepareCodedValue(IConversion conversion, ref IValue physValue)
        {
            var physEncoding = conversion.PhysicalEncoding;
            var rawEncoding = conversion.RawEncoding;
            var conversionAtom = conversion as IConversionAtom;
            var roundBehavior = conversionAtom != null ? conversionAtom.RoundBehavior : RoundBehavior.AlwaysRoundUnsignedInts;

            if (conversionAtom != null)
            {
                if (physEncoding == Encoding.dbl || physEncoding == Encoding.fp)
                {
                    physValue.Precision = conversionAtom.Precision;
                }
            }

            return new ValueCoded(rawEncoding, conversionAtom == null, roundBehavior, conversion.BitLength);
        }

        #endregion
    }
}
