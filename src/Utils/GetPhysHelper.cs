using System;
using System.Collections.Generic;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;

namespace Vector.Conversions.Utils
{
	/// <summary>
	/// Get the physical value from the associated associated conversion
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class GetPhysHelper<T>
	{
		#region Members

		/// <summary>
		/// The associated conversion
		/// </summary>
		private readonly IConversion mConversion;

		#endregion

		#region Construction

		/// <summary>Ctor</summary>
		internal GetPhysHelper(IConversion conversion)
		{
			mConversion = conversion;
		}

		#endregion

		#region Getter

		/// <summary>
		/// Compute the physical value out of the coded value within the conversion instance
		/// </summary>
		internal bool GetPhysicalValue(CodedByteStream coded, out T value, out ConvResult convResult, out IInterval interval)
		{
			bool conversionResult = false;
			value = default(T);
			interval = null;
			// Case internal to phys mapping ranges are defined
			I2PIntervalTree tmpTree = mConversion.ValidCodedRanges;
			// An empty coded tree is treated like a missing one, so the physical ranges are tried
			// next.
			if (tmpTree != null && tmpTree.Count > 0)
			{
				conversionResult = GetPhysicalValue_InternalToPhys(coded, out value, out convResult, out interval);
			}

			else
			{
				// Case no mapping table is defined
				List<IP2IInterval> tmpList = mConversion.ValidPhysRanges;
				if (tmpList != null && tmpList.Count > 0)
				{
					conversionResult = GetPhysicalValue_PhysToInternal(coded, out value, out convResult, out interval);
				}
				else
				{
					InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.NoIntervalDefined);
					// Error always creates a new result, so the text can be set without a null
					// check.
					convResult.AssignedText = "The conversion has no interval defined";
				}
			}

			// This runs after every path, so a value found in an exclusion range turns any success
			// into a failure.
			CheckPhysInRangeExclusion(coded, ref conversionResult, ref convResult);

			// At last return the conversion result
			return conversionResult;
		}

		/// <summary>
		/// Get the physical value, the intervals are from coded to phys <br/>
		/// To find out the suitable interval, first the coded value must be detected 
		/// </summary>
		private bool GetPhysicalValue_InternalToPhys(CodedByteStream coded, out T value, out ConvResult convResult, out IInterval interval)
		{
			bool conversionResult = false;
			value = default(T);
			interval = null;
			II2PInterval tmpInterval = GetInterval(coded, out convResult);
			if (tmpInterval != null)
			{
				interval = tmpInterval;
				// This overwrites the null result left by GetInterval, so the interval's own
				// result is returned.
				conversionResult = Interval_GetPhysicalValue(tmpInterval, coded, out value, out convResult);
			}
			return conversionResult;
		}

		/// <summary>
		/// Get the physical value, the intervals are from phys to internal <br/>
		/// raw value can be computed directly
		/// </summary>
		private bool GetPhysicalValue_PhysToInternal(CodedByteStream coded, out T value, out ConvResult convResult, out IInterval interval)
		{
			value = default(T);
			convResult = null;
			interval = null;

			// Unlike the coded direction, intervals here are not checked for limits first; the
			// first one that decodes the value wins.
			List<IP2IInterval> mRangeList = mConversion.ValidPhysRanges;
			// Loop over all suitable intervals and test 
			for (int i = 0; i < mRangeList.Count; i++)
			{
				IP2IInterval ivl = mRangeList[i];
				bool conversionResult = Interval_GetPhysicalValue(ivl, coded, out value, out convResult);
				if (conversionResult)
				{
					interval = ivl;
					return true;
				}
				// Quit loop, because the value has incorrect input format
				if (convResult != null && convResult.Validity == Validity.IncorrectInputFormat)
					return false;
			}
			// An inverse computation that is not allowed keeps its own reason; every other failure
			// is reported as an undefined range.
			if (convResult == null || convResult.ValidityDetail != ValidityDetail.InverseComputationNotAllowed)
			{
				if (convResult == null) convResult = new ConvResult();
				convResult.Level = Level.Error;
				convResult.Validity = Validity.UndefinedRange;
				convResult.ValidityDetail = ValidityDetail.NoIntervalDefined;
			}
			return false;
		}

		/// <summary>
		/// Compute the physical value out of the matching interval
		/// </summary>
		private bool Interval_GetPhysicalValue(II2PInterval interval, CodedByteStream coded, out T value, out ConvResult convResult)
		{
			value = default(T);
			convResult = null;
			bool conversionResult;
			if (typeof(T) == typeof(string))
			{
				String tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				// On failure, the default out value is still converted, so value holds a converted
				// default instead of default(T).
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(int))
			{
				int tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(uint))
			{
				uint tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(long))
			{
				long tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(ulong))
			{
				ulong tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(float))
			{
				float tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(double))
			{
				double tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			return false;
		}
		/// <summary>
		/// Compute the physical value out of the matching interval
		/// </summary>
		private bool Interval_GetPhysicalValue(IP2IInterval interval, CodedByteStream coded, out T value, out ConvResult convResult)
		{
			value = default(T);
			convResult = null;
			bool conversionResult;
			if (typeof(T) == typeof(string))
			{
				String tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(int))
			{
				int tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(uint))
			{
				uint tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(long))
			{
				long tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(ulong))
			{
				ulong tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(float))
			{
				float tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			if (typeof(T) == typeof(double))
			{
				double tmp;
				conversionResult = interval.GetPhysicalValue(coded, out tmp, out convResult);
				value = (T)Convert.ChangeType(tmp, typeof(T));
				return conversionResult;
			}
			return false;
		}


		/// <summary>
		/// Find the suitable interval within the tree <br/>
		/// </summary>
		private II2PInterval GetInterval(CodedByteStream coded, out ConvResult convResult)
		{
			I2PIntervalTree tree = mConversion.ValidCodedRanges;
			ConvResult convInterval;
			II2PInterval interval = LimitUtil.Instance.FindInterval(coded, tree, out convInterval);
			// A format error is passed on unchanged so callers can stop searching; other misses
			// become an undefined-range error.
			if (convInterval != null && convInterval.Validity == Validity.IncorrectInputFormat)
			{
				convResult = convInterval;
				return null;
			}
			if (interval == null)
			{
				InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.NoIntervalDefined);
				return null;
			}
			convResult = null;
			return interval;
		}

		/// <summary>
		/// Check is the phys value in range exclusion
		/// </summary>
		private void CheckPhysInRangeExclusion(CodedByteStream coded, ref bool conversionResult, ref ConvResult convResult)
		{
			I2PIntervalTree tree = mConversion.RangeExclusions;
			if (tree == null) return;
			ConvResult convInterval;
			II2PInterval interval = LimitUtil.Instance.FindInterval(coded, tree, out convInterval);

			if (interval == null)
				return;
			II2PIntervalExclusion tmpInter = interval as II2PIntervalExclusion;

            // A fresh result is made here, so any earlier text or detail from the conversion is
            // dropped.
            convResult = new ConvResult();
            // Is Phys was equal to the minLimit or the maxLimit, conversionResult was also true
            // Now phys == excludedRange, so it is false
            // but not a "computation failed", its just a "warning"; a failed conversion is an error
			convResult.Level = conversionResult ? Level.Warning : Level.Error;
            convResult.ValidityDetail = ValidityDetail.ValueInRangeExclusion;
            if (tmpInter != null)
            {
                convResult.Validity = tmpInter.Validity;
                convResult.AssignedText = tmpInter.AssignedText;
            }
            else
            {
                convResult.Validity = Validity.NotAvailable;
                convResult.AssignedText = "Unknown range exclusion";
            }
			// The caller always gets false here, even when the level is only a warning.
			conversionResult = false;
		}



		#endregion
	}
}
