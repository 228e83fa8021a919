using System;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
	/// <summary>
	/// This class represents the physical to internal (including the negative direction) interval limit for an interval of a Type Value
	/// Conversion using number as Value field type in the physical signal.
	/// Use the general <see cref="IntervalResult.IsInLimits"/> method to test if a <see cref="AtomConversions.IsInPhysInternalLimits"/>  value is a valid input
	/// </summary>
	/// <remarks>
	/// SYNCHRONIZED WITH "cYIntervals.cls" Rev.: ALIGNED WITH RELEASE #1169498 (25.08.2017)
	/// </remarks>
	public class P2IIntervalValue : P2IInterval, IP2IIntervalValue
	{
		/// <summary>
		/// Stays null until a physical value is assigned; while null, every GetPhysicalValue
		/// overload returns false without producing a value.
		/// </summary>
		protected double? mInverseValue;
		/// <summary>
		/// Captured from the conversion when InverseValue is set, so a later change of the
		/// conversion's precision does not affect the text produced here.
		/// </summary>
		protected int mPrecision;

		/// <summary>
		/// Simple constructor to create a new <see cref="P2IIntervalValue"/>
		/// </summary>
		public P2IIntervalValue(IConversion conversion, CodedByteStream codedValue)
			: base(conversion)
		{
			// This single coded value is returned by every GetCodedByteStream overload, whatever
			// input is passed, and it is the only stream GetPhysicalValue answers for.
			CodedValue = codedValue;

			// init
			LowerLimit = double.MinValue;
			// With these defaults the interval accepts every finite double until real limits are
			// assigned.
			UpperLimit = double.MaxValue;
		}

		#region IP2IIntervalValue Members
		/// <inheritdoc />
		public double LowerLimit { get; set; }

		/// <inheritdoc />
		public double UpperLimit { get; set; }

		/// <inheritdoc />
		public double? InverseValue
		{
			get { return mInverseValue; }
			set
			{
				mInverseValue = value;
				// Precision is only taken from an atom conversion; for any other conversion the
				// previous precision stays in place.
				var conv = Conversion as IConversionAtom;
				if (conv != null)
				{
					mPrecision = conv.Precision;
				}
			}
		}

		/// <inheritdoc />
		public CodedByteStream CodedValue { get; private set; }
		#endregion

		#region Overrides of Interval
		/// <inheritdoc />
		public override void Accept(IIntervalVisitor visitor)
		{
			visitor.Visit(this);
		}
	    #endregion

        #region Overrides of Interval

        /// <inheritdoc />
        public override bool IsInLimits(string value, out ConvResult convResult)
        {
            // convert to a number
            double numericValue;
            // Text that does not parse as a number is reported as a format error instead of being
            // treated as out of range.
            if (StringUtil.Convert(value, out numericValue))
            {
                // do a numeric check
                return IsInLimits(numericValue, out convResult);
            }

            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat,
                ValidityDetail.DatatypeNotNumeric);
        }

        /// <inheritdoc />
        public override bool IsInLimits(int value, out ConvResult convResult)
        {
            // A numeric input never produces a result object; false only means the value lies
            // outside the limits.
            convResult = null;
            return IsInLimits(value);
        }

        /// <inheritdoc />
        public override bool IsInLimits(uint value, out ConvResult convResult)
        {
            convResult = null;
            return IsInLimits(value);
        }

        /// <inheritdoc />
        public override bool IsInLimits(float value, out ConvResult convResult)
        {
            convResult = null;
            return IsInLimits(value);
        }

        /// <inheritdoc />
        public override bool IsInLimits(double value, out ConvResult convResult)
        {
            // All numeric overloads widen to double before the check, so long and ulong values
            // beyond 2^53 can round and land on the other side of a limit.
            convResult = null;
            return IsInLimits(value);
        }

        /// <inheritdoc />
        public override bool IsInLimits(ulong value, out ConvResult convResult)
        {
            convResult = null;
            return IsInLimits(value);
        }

        /// <inheritdoc />
        public override bool IsInLimits(long value, out ConvResult convResult)
        {
            convResult = null;
            return IsInLimits(value);
        }

        #endregion

        #region Overrides of P2IInterval

        /// <inheritdoc />
        public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
		{
			// always string output
			symb = string.Empty;

			// Returning false with a null result means this interval does not cover the coded
			// value, which is different from an error.
			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
                // symbol - construct from inverse value
                StringUtil.ToDoubleString(InverseValue.Value, out symb, mPrecision);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The casts in these overloads truncate toward zero; for example an inverse value of 12.7
		/// yields 12.
		/// </summary>
		public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
		{
			value = 0;

			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
				// physical value
				value = (uint) InverseValue.Value;
				return true;
			}
			return false;
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
		{
			value = 0;

			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
				// physical value
				value = (int) InverseValue.Value;
				return true;
			}

			return false;
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
		{
			value = 0;

			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
				// physical value
				value = (ulong) InverseValue.Value;
				return true;
			}

			return false;
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
		{
			value = 0;

			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
				// physical value
				value = (long) InverseValue.Value;
				return true;
			}

			return false;
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
		{
			value = 0;

			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
				// physical value
				value = (float) InverseValue.Value;
				return true;
			}

			return false;
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
		{
			value = 0;

			convResult = null;

			// do we have a inverse value and is this the requested one?
			if ((InverseValue != null) && (coded == CodedValue))
			{
				// physical value
				value = (double) InverseValue.Value;
				return true;
			}

			return false;
		}

		/// <inheritdoc />
		public override bool GetCodedByteStream(string symb, out CodedByteStream coded, out ConvResult convResult)
		{
			// The input is not examined; the caller has to establish membership through IsInLimits
			// beforehand.
			coded = CodedValue;
			convResult = null;
			return true;
		}

		public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = CodedValue;
			convResult = null;
			return true;
		}

		public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = CodedValue;
			convResult = null;
			return true;
		}

		public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = CodedValue;
			convResult = null;
			return true;
		}

		public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = CodedValue;
			convResult = null;
			return true;
		}

		public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = CodedValue;
			convResult = null;
			return true;
		}

		public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = CodedValue;
			convResult = null;
			return true;
		}
		#endregion

		#region private methods
		/// <summary>
		/// This method checks whether the value lies between lower and upper limits
		/// </summary>
		private bool IsInLimits(double value)
		{
			// lower limit check
			if ((value >= LowerLimit) && (value <= UpperLimit))
			{
				// in limits, check boundaries
				var inner = true;
				// The range check above already includes both limits, so an open side only has to
				// remove the exact limit value itself.
				if (LowerLimitBoundary == IntervalBoundary.Open)
				{
					inner = (value > LowerLimit);
				}
				if (UpperLimitBoundary == IntervalBoundary.Open)
				{
					// The earlier result is combined here so that an open lower limit is not
					// overridden.
					inner = inner && (value < UpperLimit);
				}

				return inner;
			}

			return false;
		}
		#endregion
	}
}
