using System;
using System.Diagnostics;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Intervals;

namespace Vector.Conversions.Utils
{
	/// <summary>
	/// Utility class for <see cref="IConversion"/>, which is able to compute minimum and 
	/// maximum values. The calculation is dependant to the selected conversion.
	/// </summary>
	public class LimitUtil : ILimitUtil
	{
		#region Member

		/// <summary>
		/// Holds the singleton instance
		/// </summary>
		private static LimitUtil mInstance;
		/// <summary>
		/// Provides the singleton instance
		/// </summary>
		public static LimitUtil Instance
		{
			// Lazy creation without a lock; two threads racing here may each build an instance,
			// which is harmless because the class holds no state.
			get { return mInstance ?? (mInstance = new LimitUtil()); }
		}

		#endregion

		#region Construction

		/// <summary>
		/// Hide ctor due to singleton pattern
		/// </summary>
		private LimitUtil() { }

		#endregion

		#region ILimitUtil

		#region Getter

		/// <summary>
		/// If the conversion has an uint 32 encoding, we can use this method to get the minimum value <br/>
		/// If the conversions 'MinBitLength' is greater as 32, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint32 encoder</param>
		/// <param name="minValue">out parameter, containing the minimum value</param>
		/// <returns>true if success, false if minimum bitlength greater than 32</returns>
		internal bool GetMinValue(IConversion conversion, out uint minValue)
		{
			int minBitLength = conversion.MinBitLength;
            // For unsigned encodings the minimum is always 0; only the bit length is checked.
            if (minBitLength > 32)
			{
				Trace.TraceWarning("Conversion {0} has encoding UINT32, but the minimum bitlength is > 32 (is: {1})", conversion.Qualifier, minBitLength);
				minValue = 0;
				return false;
			}
			minValue = 0;
			return true;
		}

		/// <summary>
		/// If the conversion has an signed int 32 encoding, we can use this method to get the minimum value <br/>
		/// If the conversions 'MinBitLength' is greater as 32, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the sint32 encoder</param>
		/// <param name="minValue">out parameter, containing the minimum value</param>
		/// <returns>true if success, false if minimum bitlength greater than 32</returns>
		internal bool GetMinValue(IConversion conversion, out int minValue)
		{
			int minBitLength = conversion.MinBitLength;
			if (minBitLength > 32)
			{
				Trace.TraceWarning("Conversion {0} has encoding signed int 32, but the minimum bitlength is > 32 (is: {1})", conversion.Qualifier, minBitLength);
				minValue = 0;
				return false;
			}

			// Worked example for 8 bits, if the map gives 255: 255/2 + 1 = 128, which is negated
			// to -128. One's complement and sign-magnitude cannot represent -128, so they get
			// -127.
			minValue = (int)(LimitValueMap.Get.Map[minBitLength] / 2 + 1);
			if (minValue > 0) minValue = -minValue;
			if (conversion.RawEncoding.Equals(Encoding.sgn1c) || conversion.RawEncoding.Equals(Encoding.sgnSm))
				minValue = minValue + 1;
			return true;
		}

		/// <summary>
		/// If the conversion has an uint 64 encoding, we can use this method to get the minimum value <br/>
		/// If the conversions 'MinBitLength' is greater as 64, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint64 encoder</param>
		/// <param name="minValue">out parameter, containing the minimum value</param>
		/// <returns>true if success, false if minimum bitlength greater than 64</returns>
		internal bool GetMinValue(IConversion conversion, out ulong minValue)
		{
			int minBitLength = conversion.MinBitLength;
			if (minBitLength > 64)
			{
				Trace.TraceWarning("Conversion {0} has encoding UINT64, but the minimum bitlength is > 64 (is: {1})", conversion.Qualifier, minBitLength);
				minValue = 0;
				return false;
			}
			minValue = 0;
			return true;
		}

		/// <summary>
		/// If the conversion has an signed int 64 encoding, we can use this method to get the minimum value <br/>
		/// If the conversions 'MinBitLength' is greater as 64, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the sint64 encoder</param>
		/// <param name="minValue">out parameter, containing the minimum value</param>
		/// <returns>true if success, false if minimum bitlength greater than 64</returns>
		internal bool GetMinValue(IConversion conversion, out long minValue)
		{
			int minBitLength = conversion.MinBitLength;
			if (minBitLength > 64)
			{
				Trace.TraceWarning("Conversion {0} has encoding signed int 64, but the minimum bitlength is > 64 (is: {1})", conversion.Qualifier, minBitLength);
				minValue = 0;
				return false;
			}
			// Here the +1 is applied after the cast, which differs from the 32-bit overload; the
			// result matches as long as the halved value fits in Int64.
			minValue = (Int64)(LimitValueMap.Get.Map[minBitLength] / 2) + 1;
			if (minValue > 0) minValue = -minValue;
			if (conversion.RawEncoding.Equals(Encoding.sgn1c) || conversion.RawEncoding.Equals(Encoding.sgnSm))
				minValue = minValue + 1;
			return true;
		}



		/// <summary>
		/// If the conversion has an uint 32 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 32, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint32 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 32</returns>
		internal bool GetMaxValue(IConversion conversion, out uint maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 32)
			{
				Trace.TraceWarning("Conversion {0} has encoding UINT32, but the maximum bitlength is > 32 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			maxValue = (uint)LimitValueMap.Get.Map[maxBitLength];
			return true;
		}

		/// <summary>
		/// If the conversion has an signed int 32 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 32, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the sint32 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 32</returns>
		internal bool GetMaxValue(IConversion conversion, out int maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 32)
			{
				Trace.TraceWarning("Conversion {0} has encoding signed int 32, but the maximum bitlength is > 32 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			// With 8 bits and a map value of 255, integer division gives 127, the largest value
			// with two's complement.
			maxValue = (Int32)(LimitValueMap.Get.Map[maxBitLength] / 2);
			return true;
		}

		/// <summary>
		/// If the conversion has an uint 64 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 64, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint64 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 64</returns>
		internal bool GetMaxValue(IConversion conversion, out ulong maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 64)
			{
				Trace.TraceWarning("Conversion {0} has encoding UINT64, but the maximum bitlength is > 64 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			maxValue = LimitValueMap.Get.Map[maxBitLength];
			return true;
		}

		/// <summary>
		/// If the conversion has an signed int 64 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 64, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the sint64 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 64</returns>
		internal bool GetMaxValue(IConversion conversion, out long maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 64)
			{
				Trace.TraceWarning("Conversion {0} has encoding signed int 64, but the maximum bitlength is > 64 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			maxValue = (Int64)(LimitValueMap.Get.Map[maxBitLength] / 2);
			return true;
		}

		/// <summary>
		/// If the conversion has an BCD 32 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 32, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint32 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 32</returns>
		internal bool GetMaxValueBCD(IConversion conversion, out uint maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 32)
			{
				Trace.TraceWarning("Conversion {0} has encoding BCD32, but the maximum bitlength is > 32 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			// convert a 0xFF FF FF FF into a 0x99999999

			UInt32 data = uint.MaxValue;
			// Shifting by 32 - maxBitLength keeps the low maxBitLength bits; each digit is then the
			// smaller of 9 and its nibble's mask, so 12 bits give 0x999 and 7 bits 0x79. A
			// maxBitLength of 0 shifts by 32, which C# masks to 0, so nothing is cleared.
			data >>= 32 - maxBitLength;
			maxValue = (uint)BcdDigits(data);
			return true;
		}

		/// <summary>
		/// If the conversion has an BCD-U 32 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 32, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint32 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 32</returns>
		internal bool GetMaxValueBCDU(IConversion conversion, out uint maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 32)
			{
				Trace.TraceWarning("Conversion {0} has encoding BCD-UP32, but the maximum bitlength is > 32 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			// convert a 0x0f0f0f0f into a 0x09090909
			UInt32 data = 0x0f0f0f0f;
			// Only the low nibble of each byte carries a digit; the pattern is masked to the bit
			// length and each digit is the smaller of 9 and its nibble's mask, so 16 bits give
			// 0x0909, 12 bits 0x909 and 11 bits 0x709.
			data &= (UInt32)((1UL << maxBitLength) - 1);
			maxValue = (uint)BcdDigits(data);
			return true;
		}

		/// <summary>
		/// If the conversion has an BCD 64 encoding, we can use this method to get the maximum value <br/>
		/// If the conversions 'MaxBitLength' is greater as 64, this method fails.
		/// </summary>
		/// <param name="conversion">The conversion, conversion must have the uint64 encoder</param>
		/// <param name="maxValue">out parameter, containing the maximum value</param>
		/// <returns>true if success, false if maximum bitlength greater than 64</returns>
		internal bool GetMaxValueBCD(IConversion conversion, out ulong maxValue)
		{
			int maxBitLength = conversion.MaxBitLength;
			if (maxBitLength > 64)
			{
				Trace.TraceWarning("Conversion {0} has encoding BCD64, but the maximum bitlength is > 64 (is: {1})", conversion.Qualifier, maxBitLength);
				maxValue = 0;
				return false;
			}
			// convert a 0xFF FF FF FF FF FF FF FF into a 0x9999999999999999
			UInt64 data = ulong.MaxValue;
			// Same masking and digits as the 32-bit variant, now in 64 bits; a maxBitLength of 0
			// shifts by 64, which C# masks to 0.
			data >>= 64 - maxBitLength;
			maxValue = BcdDigits(data);
			return true;
		}

		/// <summary>
		/// Each digit of the result is the smaller of 9 and the matching nibble of the mask.
		/// </summary>
		private static ulong BcdDigits(ulong mask)
		{
			ulong digits = 0;
			for (int shift = 0; shift < 64; shift += 4)
				digits |= Math.Min(9ul, (mask >> shift) & 0xF) << shift;
			return digits;
		}


		#endregion

		#region Algorithm
		/// <summary>
		/// Get the minimal value within the valid coded ranges <br/>
		/// Round methods are NOT considered, the result is the "true" minimum value <br/>
		/// of the conversion coded ranges.
		/// </summary>
		/// <param name="conversion"></param>
		/// <param name="allOk">True, if all tests passed</param>
		/// <returns>the minimal coded value</returns>
		public CodedByteStream GetMinStream(IConversion conversion, out bool allOk)
		{
			// The visitor flag picks the direction: true collects the minimum, false collects the
			// maximum.
			LimitUtilInternal check = new LimitUtilInternal(true);
			conversion.Accept(check);
			return check.GetResult(out allOk);
		}

		/// <summary>
		/// Get the maximal value within the valid coded ranges <br/>
		/// Round methods are NOT considered, the result is the "true" maximum value <br/> 
		/// of the conversion coded ranges.
		/// </summary>
		/// <param name="conversion"></param>
		/// <param name="allOk">True, if all tests passed</param>
		/// <returns>the maximal coded value</returns>
		public CodedByteStream GetMaxStream(IConversion conversion, out bool allOk)
		{
			LimitUtilInternal check = new LimitUtilInternal(false);
			conversion.Accept(check);
			return check.GetResult(out allOk);
		}

		/// <summary>
		/// Find the interval within the intervaltree. The coded stream <br/>
		/// must be surrounded by exact one interval. If the valid coded <br/>
		/// ranges overlaps, or there are holes, the interval <br/>
		/// determination can not be done. <br/>
		/// The convResult out parameter is set if the interval was not found. <br/>
		/// It can  therefore contain the failure cause. <br/>
		/// <br/>
		/// If the validity is used to find an interval, additionally to the raw data limits, <br/>
		/// it is also checked if any overlapping validity limits contains the raw value.
		/// </summary>
		/// <param name="coded">the coded data</param>
		/// <param name="intervalTree">the interval tree to search</param>
		/// <param name="convResult">the failure reason</param>
		/// <returns></returns>
		public II2PInterval FindInterval(CodedByteStream coded, I2PIntervalTree intervalTree, out ConvResult convResult)
		{
			convResult = null;
			if (intervalTree == null)
				return null;

			// Candidates come from the tree and are then checked one at a time; the first one
			// whose IsInLimits holds wins, so overlap resolves in the order of the list.
			var list = intervalTree.FindIntervals(coded);
			ConvResult formatError = null;
			foreach (II2PInterval limit in list)
			{
				ConvResult tmp;
				if (limit.IsInLimits(coded, out tmp))
				{
					return limit;
				}
				// The first format error is kept, but the search goes on: candidates whose limits
				// differ in length may still hold the value.
				if (formatError == null && tmp != null && tmp.Validity == Validity.IncorrectInputFormat)
				{
					formatError = tmp;
				}
			}
			// When no candidate holds the value, the first format error is returned. Otherwise an
			// empty candidate list, or one where no candidate holds the value, both end here as an
			// undefined range.
			if (formatError != null)
			{
				convResult = formatError;
				return null;
			}
			InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.NoIntervalDefined);
			return null;
		}
		#endregion

		#endregion
	}
}
