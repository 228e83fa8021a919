using System;
using System.Collections.Generic;
using System.Linq;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;

namespace Vector.Conversions.Utils
{
	/// <summary>
	/// Get the coded value from the associated physical value
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class GetCodedHelper<T>
	{
		#region Members

		/// <summary>
		/// The associated conversion
		/// </summary>
		private readonly IConversion mConversion;

		/// <summary>
		/// If not null, the list of the valid coded intervals <br/>
		/// Intervals are in coded (raw) space, from lwoer to upper <br/>
		/// Intervals are always properly defined. <br/> 
		/// Is null, if physical to raw ranges are defined.
		/// </summary>
		private readonly II2PInterval[] mValidCodedRanges;

		/// <summary>
		/// If not null, the list of the additional physical ranges <br/>
		/// No additional ranges here means conversion is explicit defined
		/// </summary>
		private readonly List<IP2IInterval> mValidPhysRanges;
		/// <summary>
		/// a temporary stored first hit for interval.
		/// </summary>
		private CodedByteStream mFirstHit;
		/// <summary>
		/// Together with mFirstHit, these hold the first range-exclusion or rounded hit of the
		/// current call; each call starts without one.
		/// </summary>
		private ConvResult mFirstResult;
		private IInterval mFirstInterval;

		#endregion

		#region Construction

		/// <summary>Ctor</summary>
		internal GetCodedHelper(IConversion conversion)
		{
			mConversion = conversion;
			// The coded ranges are copied into an array once here, so later changes to the
			// conversion's tree are not seen by this helper.
			mValidCodedRanges = conversion.ValidCodedRanges != null ? conversion.ValidCodedRanges.ToArray() : null;
			mValidPhysRanges = conversion.ValidPhysRanges;
		}

		#endregion

		#region Getter

		/// <summary>
		/// Compute the coded value
		/// </summary>
		internal bool GetCodedByteStream(T value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
		{
			stream = null;
			interval = null;
			mFirstHit = null;
			// Physical ranges take priority: when both lists are set, the coded ranges are never
			// consulted for this direction. An empty physical list is treated like a missing one,
			// as GetPhysHelper treats an empty coded tree.
			if (mValidPhysRanges != null && mValidPhysRanges.Count > 0)
				return GetCodedByteStream_Phys2Internal(value, out stream, out convResult, out interval);
			if (mValidCodedRanges != null)
				return GetCodedByteStream_Internal2Phys(value, out stream, out convResult, out interval);
			// Neither range list exists, so no interval can be tried; this reports a failed
			// computation instead of an undefined range.
			return InternalUtils.Error(out convResult, Level.Error, Validity.UnexpectedResult, ValidityDetail.ComputationFailed);
		}

		/// <summary>
		/// Internal to phys, the coded value  must be found first.
		/// </summary>
		private bool GetCodedByteStream_Internal2Phys(T value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
		{
			convResult = null;
			// Intervals are tried in array order, and the first clean success wins even if a later
			// interval would also match.
			for (int i = mValidCodedRanges.Length, j = 0; j < i; j++)
			{
				var ivl = mValidCodedRanges[j];
				ConvResult converResult;
				var conversionResult = Interval_GetCodedByteStream(ivl, value, out stream, out converResult);
				convResult = converResult;
				interval = ivl;
				// An excluded or rounded result is remembered as the first hit and the search goes
				// on, so a later interval that gives an exact value is preferred.
				if (IsInRangeExclusion(converResult, ivl, stream))
				{ continue; }
				if (IsRoundedValue(converResult, ivl, stream))
				{
					continue;
				}
				// This is reached only for results that were neither excluded nor rounded.
				if (conversionResult)
					return true;
				// Quit loop, because the value has incorrect input format
				if (converResult != null && converResult.Validity == Validity.IncorrectInputFormat)
					return false;
			}
			// Reached when no interval gave a clean result; the stored first hit, if any, decides
			// the outcome.
			return ReturnCodedResult(out stream, ref convResult, out interval);
		}


		/// <summary>
		/// Phys to internal, the coded can be computed directly
		/// </summary>
		private bool GetCodedByteStream_Phys2Internal(T value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
		{
			convResult = null;
			interval = null;
			for (int i = 0; i < mValidPhysRanges.Count; i++)
			{
				IP2IInterval ivl = mValidPhysRanges[i];
				// The limits check comes first, so only intervals whose physical range holds the
				// value are asked to encode it.
				if (Interval_IsInLimits(ivl, value, out convResult))
				{
					if (Interval_GetCodedByteStream(ivl, value, out stream, out convResult))
					{
						// Interval found

						interval = ivl;
						return true;
					}
					// Case value could not be computed due to the wrong input format ( e.g., float)
					if (convResult.Validity == Validity.IncorrectInputFormat)
						return false;
					// Only exclusions are remembered here; a rounded result in this direction is
					// neither stored nor returned as success.
					if (convResult.ValidityDetail == ValidityDetail.ValueInRangeExclusion)
					{
						interval = ivl;
						if (mFirstHit == null)
						{
							mFirstInterval = ivl;
							// Copies are stored so the saved hit keeps its values after the loop
							// variables are overwritten by later intervals.
							mFirstHit = new CodedByteStream(stream);
							mFirstResult = new ConvResult(convResult);
						}
					}
				}
			}
			return ReturnCodedResult(out stream, ref convResult, out interval);
		}

		/// <summary>
		/// Compute the coded value out of the matching interval
		/// </summary>
		private bool Interval_GetCodedByteStream(II2PInterval interval, T value, out CodedByteStream stream, out ConvResult convResult)
		{
			// T is tested against each supported type and converted through Convert.ChangeType so
			// the matching typed overload is called; any other T yields false with a null result.
			if (typeof(T) == typeof(string))
			{
				String tmp = (String)Convert.ChangeType(value, typeof(String));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(int))
			{
				int tmp = (int)Convert.ChangeType(value, typeof(int));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(uint))
			{
				uint tmp = (uint)Convert.ChangeType(value, typeof(uint));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(long))
			{
				long tmp = (long)Convert.ChangeType(value, typeof(long));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(ulong))
			{
				ulong tmp = (ulong)Convert.ChangeType(value, typeof(ulong));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(float))
			{
				float tmp = (float)Convert.ChangeType(value, typeof(float));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(double))
			{
				double tmp = (double)Convert.ChangeType(value, typeof(double));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			stream = null;
			convResult = null;
			return false;
		}

		/// <summary>
		/// Compute the coded value out of the matching interval
		/// </summary>
		private bool Interval_GetCodedByteStream(IP2IInterval interval, T value, out CodedByteStream stream, out ConvResult convResult)
		{
			if (typeof(T) == typeof(string))
			{
				String tmp = (String)Convert.ChangeType(value, typeof(String));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(int))
			{
				int tmp = (int)Convert.ChangeType(value, typeof(int));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(uint))
			{
				uint tmp = (uint)Convert.ChangeType(value, typeof(uint));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(long))
			{
				long tmp = (long)Convert.ChangeType(value, typeof(long));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(ulong))
			{
				ulong tmp = (ulong)Convert.ChangeType(value, typeof(ulong));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(float))
			{
				float tmp = (float)Convert.ChangeType(value, typeof(float));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			if (typeof(T) == typeof(double))
			{
				double tmp = (double)Convert.ChangeType(value, typeof(double));
				return interval.GetCodedByteStream(tmp, out stream, out convResult);
			}
			stream = null;
			convResult = null;
			return false;
		}

		/// <summary>
		/// Test if the intervals are valid for the phys type
		/// </summary>
		private bool Interval_IsInLimits(IP2IInterval interval, T value, out ConvResult convResult)
		{
			// Follows the same type dispatch as the encoding overloads; an unsupported T is
			// treated as out of limits.
			if (typeof(T) == typeof(string))
			{
				String tmp = (String)Convert.ChangeType(value, typeof(String));
				return interval.IsInLimits(tmp, out convResult);
			}
			if (typeof(T) == typeof(int))
			{
				int tmp = (int)Convert.ChangeType(value, typeof(int));
				return interval.IsInLimits(tmp, out convResult);
			}
			if (typeof(T) == typeof(uint))
			{
				uint tmp = (uint)Convert.ChangeType(value, typeof(uint));
				return interval.IsInLimits(tmp, out convResult);
			}
			if (typeof(T) == typeof(long))
			{
				long tmp = (long)Convert.ChangeType(value, typeof(long));
				return interval.IsInLimits(tmp, out convResult);
			}
			if (typeof(T) == typeof(ulong))
			{
				ulong tmp = (ulong)Convert.ChangeType(value, typeof(ulong));
				return interval.IsInLimits(tmp, out convResult);
			}
			if (typeof(T) == typeof(float))
			{
				float tmp = (float)Convert.ChangeType(value, typeof(float));
				return interval.IsInLimits(tmp, out convResult);
			}
			if (typeof(T) == typeof(double))
			{
				double tmp = (double)Convert.ChangeType(value, typeof(double));
				return interval.IsInLimits(tmp, out convResult);
			}
			convResult = null;
			return false;
		}

		/// <summary>
		/// Return the result of the algo of coded byte stream getter
		/// </summary>
		private bool ReturnCodedResult(out CodedByteStream stream, ref ConvResult convResult, out IInterval interval)
		{
			stream = null;
			interval = null;
			// A stored rounded hit counts as success with its stream; a stored exclusion returns
			// its stream but reports failure.
			if (mFirstHit != null)
			{
				stream = mFirstHit;
				interval = mFirstInterval;
				convResult = mFirstResult;
				if (convResult.ValidityDetail == ValidityDetail.ResultWasRounded)
				{ return true; }
				// neither ranges nor roundings
				return false;
			}
			// A null or Ok result means no interval gave a reason, so it is replaced by an
			// undefined-range error; an existing error is kept as it is.
			if (convResult == null || convResult.Level == Level.Ok)
			{
				if (convResult == null) convResult = new ConvResult();
				convResult.Level = Level.Error;
				convResult.Validity = Validity.UndefinedRange;
				convResult.ValidityDetail = ValidityDetail.NoIntervalDefined;
			}
			return false;

		}
		/// <summary>
		/// Internal help function, to check if result is true.
		/// </summary>
		/// <param name="result"></param>
		/// <param name="interval"></param>
		/// <param name="stream"></param>
		/// <returns></returns>
		private bool IsInRangeExclusion(ConvResult result, IInterval interval, CodedByteStream stream)
		{
			// Only the first exclusion or rounding is stored; later ones are still skipped but do
			// not replace it.
			if (result != null && result.ValidityDetail == ValidityDetail.ValueInRangeExclusion)
			{
				if (mFirstHit == null)
				{
					mFirstInterval = interval;
					mFirstHit = new CodedByteStream(stream);
					mFirstResult = new ConvResult(result);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Internal help function, to check if the result is rounded
		/// </summary>
		/// <param name="result"></param>
		/// <param name="interval"></param>
		/// <param name="stream"></param>
		/// <returns></returns>
		private bool IsRoundedValue(ConvResult result, IInterval interval, CodedByteStream stream)
		{
			if (result != null && result.ValidityDetail == ValidityDetail.ResultWasRounded)
			{
				if (mFirstHit == null)
				{
					mFirstInterval = interval;
					mFirstHit = new CodedByteStream(stream);
					mFirstResult = new ConvResult(result);
				}
				return true;
			}
			return false;
		}

		#endregion
	}
}
