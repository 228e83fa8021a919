/*
 * Defines an abstract interval that turns coded byte streams into physical values and back, and
 * checks whether a coded value lies between its lower and upper limits. Subclasses supply both
 * conversion directions. The base class holds the limits, their boundary kinds and the conversion
 * whose raw encoding chooses how values are compared. IsInLimits decodes the value and each
 * non-null limit with the same decoder, then runs generic lower and upper checks that honour open
 * or closed boundaries. A null limit leaves that side unbounded. Decode failures are reported
 * through InternalUtils.Error, while an out-of-range value returns false with a null convResult.
 */
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
	public abstract class I2PInterval : II2PInterval
	{
		/// <summary>
		/// Lets a visitor dispatch on the concrete interval type, so callers can handle each
		/// subclass without type tests.
		/// </summary>
		public abstract void Accept(IIntervalVisitor visitor);

		/// <summary>
		/// IsInLimits reads RawEncoding and BitLength from this, so it must be set before any limit
		/// check unless it is an IConversionField.
		/// </summary>
		protected IConversion Conversion { get; set; }
		protected I2PInterval(IConversion conversion)
		{
			Conversion = conversion;
		}

		public CodedByteStream LowerLimit { get; set; }
		public CodedByteStream UpperLimit { get; set; }
		/// <summary>
		/// Write-only shortcut that gives both limits a CodedByteStream built from the same bytes,
		/// making a single-point interval. With both boundaries Closed, only a value equal to that
		/// point passes. With either boundary Open, no value passes, because the value would have
		/// to be both above and below the same limit. An empty stream leaves both limits unchanged,
		/// and a null value fails at the Length read.
		/// </summary>
		public CodedByteStream LowerUpper
		{
			set
			{
				if (value.Length > 0)
				{
					LowerLimit = new CodedByteStream((ByteStream)value);
					UpperLimit = new CodedByteStream((ByteStream)value);
				}
			}
		}

		/// <summary>
		/// Closed includes the limit and Open excludes it. Any other value makes the range check
		/// fail and log a trace error. A boundary is only consulted when its matching limit is
		/// non-null.
		/// </summary>
		public IntervalBoundary LowerLimitBoundary { get; set; }
		public IntervalBoundary UpperLimitBoundary { get; set; }

		public CodedByteStream InverseValue { get; set; }

		/// <summary>
		/// Each overload decodes coded into a physical value of its out type, returns whether that
		/// worked, and reports problems through convResult.
		/// </summary>
		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out string symb,
			out ConvResult convResult
		);

		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out uint value,
			out ConvResult convResult
		);

		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out int value,
			out ConvResult convResult
		);

		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out ulong value,
			out ConvResult convResult
		);

		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out long value,
			out ConvResult convResult
		);

		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out float value,
			out ConvResult convResult
		);

		public abstract bool GetPhysicalValue(
			CodedByteStream coded,
			out double value,
			out ConvResult convResult
		);

		/// <summary>
		/// Inverse of GetPhysicalValue: each overload encodes a physical value of its type into a
		/// coded stream, with the same success flag and convResult reporting.
		/// </summary>
		public abstract bool GetCodedByteStream(
			string value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		public abstract bool GetCodedByteStream(
			uint value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		public abstract bool GetCodedByteStream(
			ulong value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		public abstract bool GetCodedByteStream(
			long value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		public abstract bool GetCodedByteStream(
			int value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		public abstract bool GetCodedByteStream(
			float value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		public abstract bool GetCodedByteStream(
			double value,
			out CodedByteStream coded,
			out ConvResult convResult
		);

		/// <summary>
		/// Chooses how to compare by the conversion. Field conversions are always compared as raw
		/// streams, whatever their encoding. Otherwise the raw encoding picks a numeric type, so
		/// that limits and value decode the same way. An unknown encoding returns false with a null
		/// convResult, which looks the same to a caller as an out-of-range value.
		/// </summary>
		public virtual bool IsInLimits(CodedByteStream value, out ConvResult convResult)
		{
			if (Conversion as IConversionField != null)
			{
				return IsInLimits_Stream(value, out convResult);
			}

			// The three 32-bit signed encodings differ only in their ByteStreamUtil decoder and
			// pass the conversion's BitLength. The unsigned 32-bit, unsigned 64-bit, float and
			// double paths decode without a bit length, while sgn64 passes it.
			var encoding = Conversion.RawEncoding;
			switch (encoding)
			{
				case Encoding.sgn:
					return IsInLimits_Int(value, out convResult);
				case Encoding.sgn1c:
					return IsInLimits_Int1C(value, out convResult);
				case Encoding.sgnSm:
					return IsInLimits_IntSM(value, out convResult);

				case Encoding.fp:
					return IsInLimits_Float(value, out convResult);
				case Encoding.dbl:
					return IsInLimits_Double(value, out convResult);

				case Encoding.uns:
				case Encoding.bcd:
				case Encoding.bcdu:
					return IsInLimits_Uint(value, out convResult);
				case Encoding.sgn64:
					return IsInLimits_Long(value, out convResult);
				case Encoding.uns64:
				case Encoding.bcd64:
					return IsInLimits_Ulong(value, out convResult);

				case Encoding.asc:
				case Encoding.ucs2:
				case Encoding.utf8:
					return IsInLimits_Stream(value, out convResult);
				default:
					convResult = null; return false;
			}
		}

		/// <summary>
		/// Length checks run before content comparison. For example, with a 2-byte lower limit, a
		/// 1-byte value fails with StreamTooShort and is never compared. A value longer than the
		/// upper limit fails with StreamTooLong. Content order comes from CodedByteStream's own
		/// CompareTo, through the IComparable constraint of the range helpers.
		/// </summary>
		private bool IsInLimits_Stream(CodedByteStream codedValue, out ConvResult convResult)
		{
			// Assigned up front so the plain false returns from the range checks leave convResult
			// null, which marks out-of-range apart from a format error.
			convResult = null;
			int valueLength = codedValue.Length;

			if (LowerLimit != null)
			{
				var lowerLimitLength = LowerLimit.Length;
				if (valueLength < lowerLimitLength)
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.StreamTooShort
					);
				}

				// Called with a CodedByteStream as T, so the ordering is whatever
				// CodedByteStream.CompareTo defines.
				if (!IsInLowerRange(codedValue, LowerLimit, LowerLimitBoundary))
				{
					return false;
				}
			}

			if (UpperLimit != null)
			{
				var upperLimitLength = UpperLimit.Length;
				if (valueLength > upperLimitLength)
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.StreamTooLong
					);
				}

				if (!IsInUpperRange(codedValue, UpperLimit, UpperLimitBoundary))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Decodes the value first, then each present limit, all with the same BitLength, so limits
		/// must be stored in the same coded form as values. Example: with Closed limits 0 and 10, a
		/// value of 10 passes; with the upper boundary Open, 10 fails because 10 &gt;= 10.
		/// </summary>
		private bool IsInLimits_Int(CodedByteStream codedValue, out ConvResult convResult)
		{
			int value;
			if (!ByteStreamUtil.Convert(codedValue, out value, Conversion.BitLength))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				int lowerLimitValue;
				if (!ByteStreamUtil.Convert(LowerLimit, out lowerLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					// An out-of-range value is not an error: false is returned with no ConvResult,
					// unlike the decode failures above.
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				int upperLimitValue;
				if (!ByteStreamUtil.Convert(UpperLimit, out upperLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			// Success always leaves convResult null.
			convResult = null;
			return true;
		}

		/// <summary>
		/// Same flow as IsInLimits_Int, but value and limits are decoded with Convert1C.
		/// </summary>
		private bool IsInLimits_Int1C(CodedByteStream codedValue, out ConvResult convResult)
		{
			int value;
			if (!ByteStreamUtil.Convert1C(codedValue, out value, Conversion.BitLength))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				int lowerLimitValue;
				if (!ByteStreamUtil.Convert1C(LowerLimit, out lowerLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				int upperLimitValue;
				if (!ByteStreamUtil.Convert1C(UpperLimit, out upperLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Same flow as IsInLimits_Int, but value and limits are decoded with ConvertSM.
		/// </summary>
		private bool IsInLimits_IntSM(CodedByteStream codedValue, out ConvResult convResult)
		{
			int value;
			if (!ByteStreamUtil.ConvertSM(codedValue, out value, Conversion.BitLength))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				int lowerLimitValue;
				if (!ByteStreamUtil.ConvertSM(LowerLimit, out lowerLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				int upperLimitValue;
				if (!ByteStreamUtil.ConvertSM(UpperLimit, out upperLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Handles uns, bcd and bcdu. All three are decoded by this same uint Convert overload,
		/// without a bit length.
		/// </summary>
		private bool IsInLimits_Uint(CodedByteStream codedValue, out ConvResult convResult)
		{
			uint value;
			if (!ByteStreamUtil.Convert(codedValue, out value))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				uint lowerLimitValue;
				if (!ByteStreamUtil.Convert(LowerLimit, out lowerLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				uint upperLimitValue;
				if (!ByteStreamUtil.Convert(UpperLimit, out upperLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Handles sgn64 with the 64-bit signed decoder, passing BitLength as the 32-bit signed
		/// path does.
		/// </summary>
		private bool IsInLimits_Long(CodedByteStream codedValue, out ConvResult convResult)
		{
			long value;
			if (!ByteStreamUtil.Convert(codedValue, out value, Conversion.BitLength))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				long lowerLimitValue;
				if (!ByteStreamUtil.Convert(LowerLimit, out lowerLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				long upperLimitValue;
				if (!ByteStreamUtil.Convert(UpperLimit, out upperLimitValue, Conversion.BitLength))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Handles uns64 and bcd64 with the unsigned 64-bit decoder, without a bit length.
		/// </summary>
		private bool IsInLimits_Ulong(CodedByteStream codedValue, out ConvResult convResult)
		{
			ulong value;
			if (!ByteStreamUtil.Convert(codedValue, out value))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				ulong lowerLimitValue;
				if (!ByteStreamUtil.Convert(LowerLimit, out lowerLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				ulong upperLimitValue;
				if (!ByteStreamUtil.Convert(UpperLimit, out upperLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Float comparison uses float.CompareTo, which orders NaN below every number. A NaN value
		/// therefore fails any Closed lower limit, and passes a Closed upper limit unless that
		/// limit is also NaN.
		/// </summary>
		private bool IsInLimits_Float(CodedByteStream codedValue, out ConvResult convResult)
		{
			float value;
			if (!ByteStreamUtil.Convert(codedValue, out value))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				float lowerLimitValue;
				if (!ByteStreamUtil.Convert(LowerLimit, out lowerLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				float upperLimitValue;
				if (!ByteStreamUtil.Convert(UpperLimit, out upperLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Same flow as the float path, using double.CompareTo with the same NaN ordering.
		/// </summary>
		private bool IsInLimits_Double(CodedByteStream codedValue, out ConvResult convResult)
		{
			double value;
			if (!ByteStreamUtil.Convert(codedValue, out value))
			{
				return InternalUtils.Error(
					out convResult,
					Level.Error,
					Validity.IncorrectInputFormat,
					ValidityDetail.ByteStreamProcessingFailure
				);
			}
			if (LowerLimit != null)
			{
				double lowerLimitValue;
				if (!ByteStreamUtil.Convert(LowerLimit, out lowerLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInLowerRange(value, lowerLimitValue, LowerLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			if (UpperLimit != null)
			{
				double upperLimitValue;
				if (!ByteStreamUtil.Convert(UpperLimit, out upperLimitValue))
				{
					return InternalUtils.Error(
						out convResult,
						Level.Error,
						Validity.IncorrectInputFormat,
						ValidityDetail.ByteStreamProcessingFailure
					);
				}
				if (!IsInUpperRange(value, upperLimitValue, UpperLimitBoundary))
				{
					convResult = null; return false;
				}
			}
			convResult = null;
			return true;
		}

		/// <summary>
		/// Closed passes when value &gt;= limit, and Open when value &gt; limit. For example, value
		/// 5 against limit 5 passes Closed and fails Open. The non-generic IComparable constraint
		/// means CompareTo takes an object, so value types are boxed; both arguments share T, so
		/// the types always match.
		/// </summary>
		private bool IsInLowerRange<T>(T value, T limit, IntervalBoundary boundary) where T : System.IComparable
		{
			switch (boundary)
			{
				case IntervalBoundary.Closed:
					if (value.CompareTo(limit) < 0) 
					{ 
						return false; 
					}
					break;
				case IntervalBoundary.Open:
					if (value.CompareTo(limit) <= 0)
					{
						return false;
					}
					break;
				default:
					// An unrecognised boundary is treated as a failed check, not an exception,
					// after logging it.
					System.Diagnostics.Trace.TraceError("Unknown limit boundary set: {0}", boundary);
					return false;
			}
			return true;
		}

		/// <summary>
		/// Mirror of IsInLowerRange. Closed passes when value &lt;= limit, and Open when value &lt;
		/// limit. For example, value 10 against limit 10 passes Closed and fails Open.
		/// </summary>
		private bool IsInUpperRange<T>(T value, T limit, IntervalBoundary boundary) where T : System.IComparable
		{
			switch (boundary)
			{
				case IntervalBoundary.Closed:
					if (value.CompareTo(limit) > 0)
					{
						return false;
					}
					break;
				case IntervalBoundary.Open:
					if (value.CompareTo(limit) >= 0) 
					{
						return false;
					}
					break;
				default:
					System.Diagnostics.Trace.TraceError("Unknown limit boundary set: {0}", boundary);
					return false;
			}
			return true;
		}

	}
}
