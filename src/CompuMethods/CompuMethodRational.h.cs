/*
 * Implements a rational computation method: a ratio of two polynomials whose coefficients are
 * given in ascending powers. The constructor binds the general polynomial evaluation (Compute1) to
 * one direction and a closed-form linear inverse (Compute2) to the other, as chosen by
 * isInternalToPhys. Atom conversions read the source as double, run the bound delegate,
 * range-check the result and write it with Set. Field conversions are always rejected as
 * NotImplemented.
 */
using System.Collections.Generic;

using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;
using System;

namespace Vector.Conversions.CompuMethods
{
	public class CompuMethodRational : CompuMethod, ICompuMethodRational
	{
		/// <summary>
		/// Constructor of a CompuMethodRational
		/// </summary>
		/// <param name="conversion">the conversion this CompuMethod belongs to</param>
		/// <param name="numerators">list of numerators for computation</param>
		/// <param name="denominators">list of denominators for computation</param>
		/// <param name="isInternalToPhys">true if numerators and denominators are given for physical to internal values</param>
		public CompuMethodRational(IConversion conversion, List<double> numerators, List<double> denominators, bool isInternalToPhys)
			: base(conversion)
		{
			Numerators = numerators;
			Denominators = denominators;

			// When true, internal-to-physical evaluates the polynomials directly and
			// physical-to-internal uses the linear inverse; when false, the roles swap.
			if (isInternalToPhys)
			{
				mComputeInternalToPhys = Compute1;
				mComputePhysToInternal = Compute2;
			}
			else
			{
				mComputeInternalToPhys = Compute2;
				mComputePhysToInternal = Compute1;
			}
		}

		public List<double> Numerators { get; private set; }
		public List<double> Denominators { get; private set; }
		
		protected override bool Coded2Phys_Atom(IValue codedValue, ref IValue physValue, out ConvResult convResult)
		{
			double actualValue;
			if (!codedValue.Get(out actualValue, out convResult))
				return false;

			return CalculateI2P(actualValue, ref physValue, out convResult);
		}

		protected override bool Coded2Phys_Field(IValue codedValue, ref IValue physValue, out ConvResult convResult)
		{
			return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
				ValidityDetail.DatatypeNotNumeric);
		}

		protected override bool Phys2Coded_Atom(IValue physValue, ref IValue codedValue, out ConvResult convResult)
		{
			double actualValue;
			if (!physValue.Get(out actualValue, out convResult))
				return false;

			return CalculateP2I(actualValue, ref codedValue, out convResult);
		}

		protected override bool Phys2Coded_Field(IValue physValue, ref IValue codedValue, out ConvResult convResult)
		{
			return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented,
				ValidityDetail.DatatypeNotNumeric);
		}

		/// <summary>
		/// Chains compute and Set: Set sees the compute result by ref, and Set is skipped when
		/// computing fails.
		/// </summary>
		private bool CalculateI2P(double value, ref IValue physValue, out ConvResult convResult)
		{
			double retVal = 0;
			return (
				   mComputeInternalToPhys(value, ref retVal, out convResult)
				&& physValue.Set(retVal, ref convResult)
				);
		}

		private bool CalculateP2I(double value, ref IValue codedValue, out ConvResult convResult)
		{
			double retVal = 0;
			// The DivisionByZero result of a constant method's inverse is kept through Set, which
			// replaces the result for the integer encodings, so the caller can search a value.
			if (!mComputePhysToInternal(value, ref retVal, out convResult))
				return false;
			ConvResult computeResult = convResult;
			if (!codedValue.Set(retVal, ref convResult))
				return false;
			if (computeResult != null && computeResult.Validity == Validity.DivisionByZero)
				convResult = computeResult;
			return true;
		}

		private bool Compute1(double value, ref double resultValue, out ConvResult convResult)
		{
			double retVal = 0;

			// computation numerator
			for (int i = 0; i < Numerators.Count; i++)
			{
				var pow = Math.Pow(value, i);
				retVal += Numerators[i] * pow;
			}

			// computation denominator
			double divider = 0;
			for (int i = 0; i < Denominators.Count; i++)
			{
				var pow = Math.Pow(value, i);
				divider += Denominators[i] * pow;
			}

			// A denominator near zero is an error unless there are no coefficients at all, in
			// which case the sum is taken as 1, so numerators [1, 2] with no denominators still
			// give 7 at value 3.
			if (Math.Abs(divider) < 1E-10)
			{
				if (Denominators.Count == 0)
				{
					divider = 1.0;	//no denominators means divider = 1.0
				}
				else
				{
					return InternalUtils.Error(out convResult, Level.Error, Validity.DivisionByZero, ValidityDetail.ComputationFailed);
				}
			}

			resultValue = retVal / divider;

			return IsInRange(resultValue, out convResult);
		}

		private bool Compute2(double value, ref double resultValue, out ConvResult convResult)
		{
			// The inverse assumes the form (n1 + n2·x) / d1, so it is refused for any other
			// conversion type.
			if (Conversion.ConversionType != ConversionType.Linear
				&& Conversion.ConversionType != ConversionType.ValueTableInt)
			{
				return InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange,
					ValidityDetail.InverseComputationNotAllowed);
			}

			int nCount = Numerators.Count;
			var n1 = (nCount > 0) ? Numerators[0] : 0;
			var n2 = (nCount > 1) ? Numerators[1] : 0;

			int dCount = Denominators.Count;
			// d1 is used only when there is exactly one denominator; otherwise it is 1, and
			// numerator terms beyond the second are ignored.
			var d1 = (dCount == 1) ? Denominators[0] : 1;
			// A zero slope makes the method constant: only an input equal to n1 / d1 succeeds,
			// with the DivisionByZero result set below and resultValue left as the caller passed
			// it.
			if (Math.Abs(n2) < 1E-10)
			{
				InternalUtils.Error(out convResult, Level.Error, Validity.DivisionByZero, ValidityDetail.InverseComputationNotAllowed);
				if (Math.Abs(d1) > 1E-10)
				{
					double start_value = n1 / d1;
					if (Math.Abs(value - start_value) < 1E-10)
					{
						return true; // exception!
					}
				}
				return false;
			}
			// Solves value = (n1 + n2·x) / d1 for x; numerators [10, 2], denominators [4] and
			// value 5 give (5·4 − 10) / 2 = 5.
			resultValue = ((value * d1) - n1) / n2;

			return IsInRange(resultValue, out convResult);
		}

		
		/// <summary>
		/// Only infinities exceed double.MaxValue or fall below double.MinValue, so this check
		/// flags overflow to ±Infinity; a passing value leaves convResult null.
		/// </summary>
		private bool IsInRange(double value, out ConvResult convResult)
		{
			if (value > double.MaxValue)
			{
				return InternalUtils.Error(out convResult, Level.Error, Validity.OverFlow, ValidityDetail.ComputationFailed);
			}
			if (value < double.MinValue)
			{
				return InternalUtils.Error(out convResult, Level.Error, Validity.UnderFlow, ValidityDetail.ComputationFailed);
			}

			convResult = null;
			return true;
		}

		#region private members

		/// <summary>
		/// Both delegates are assigned once in the constructor and never change afterwards.
		/// </summary>
		private delegate bool ComputeFunc( double val1, ref double val2, out ConvResult convResult);
		private readonly ComputeFunc mComputeInternalToPhys;
		private readonly ComputeFunc mComputePhysToInternal;

		#endregion
	}
}
