using Vector.Conversions.Conversions;

namespace Vector.Conversions.Utils
{
	/// <summary>
	///	This class provides methods for manipulating BCD coded data
	/// * BCD <-> non-BCD number conversions
	/// * BCD-check functions
	/// * BCD correction functions (needed if non-BCD bytes are deliverd from RTA)
	/// </summary>
	/// <remarks>
	///	SYNCHRONIZED WITH "cYBcdUtils.cls" 
	///	</remarks>
	public static class BcdUtils
	{
		/// <summary>
		/// Calculate back from coded to decimal (from Intel or Motorola order)
		/// </summary>
		public static bool ToDec_Atom(IValue iValue, ref IValue oValue, out ConvResult convResult)
		{
			// Picks the integer width and signedness used to read the coded value; the three BCD
			// and unsigned encodings share the 32-bit unsigned path.
			switch (iValue.Encoding)
			{
				case Encoding.bcd:
				case Encoding.bcdu:
				case Encoding.uns:
					return SetDirect_uint(iValue, ref oValue, out convResult);

				case Encoding.sgn:
				case Encoding.sgnSm:
				case Encoding.sgn1c:
					return SetDirect_int(iValue, ref oValue, out convResult);

				case Encoding.uns64:
				case Encoding.bcd64:
					return SetDirect_ulong(iValue, ref oValue, out convResult);

				case Encoding.sgn64:
					return SetDirect_long(iValue, ref oValue, out convResult);

				// Any encoding not listed, including sgn64's 64-bit BCD counterparts not named
				// here, is reported as an output format error.
				default:
					return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, 
						ValidityDetail.NoDetail);
			}
		}

		/// <summary>
		/// Calculate back from coded to decimal (from Intel or Motorola order)
		/// </summary>
		public static bool ToDec_Field(IValue iValue, ref IValue oValue, out ConvResult convResult)
		{
			// all already checked
			switch (iValue.Encoding)
			{
				case Encoding.bcd:
				case Encoding.bcdu:
				case Encoding.uns:
				case Encoding.sgn:
				case Encoding.sgnSm:
				case Encoding.sgn1c:
				// Field values are passed on as a whole byte stream, so no width limit applies;
				// uns64 and sgn64 are not accepted here.
				case Encoding.bcd64:
					// these all need a bytestream :)
					ByteStreams.ByteStream decoded;
					if (iValue.Get(out decoded, out convResult))
					{
	                    // Any failure from Set is passed straight back; only a failed Get falls
	                    // through to the generic error below.
	                    return oValue.Set(decoded, ref convResult);
					}
					break;

				default:
					return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat,
						ValidityDetail.NoDetail);
			}
			// something went wrong
			return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat,
						ValidityDetail.NoDetail);
		}

		private static bool SetDirect_uint(IValue iValue, ref IValue oValue, out ConvResult convResult)
		{
			uint decoded;
			if (iValue.Get(out decoded, out convResult))
			{
				return oValue.Set(decoded, ref convResult);
			}
			// This replaces the result that Get reported with a generic one, so the specific
			// failure reason is lost to the caller.
			return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, 
				ValidityDetail.NoDetail);
		}

		private static bool SetDirect_int(IValue iValue, ref IValue oValue, out ConvResult convResult)
		{
			int decoded;
			if (iValue.Get(out decoded, out convResult))
			{
				return oValue.Set(decoded, ref convResult);
			}
			return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat,
				ValidityDetail.NoDetail);
		}

		private static bool SetDirect_ulong(IValue iValue, ref IValue oValue, out ConvResult convResult)
		{
			ulong decoded;
			if (iValue.Get(out decoded, out convResult))
			{
				return oValue.Set(decoded, ref convResult);
			}
			return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat,
				ValidityDetail.NoDetail);
		}

		private static bool SetDirect_long(IValue iValue, ref IValue oValue, out ConvResult convResult)
		{
			long decoded;
			if (iValue.Get(out decoded, out convResult))
			{
				return oValue.Set(decoded, ref convResult);
			}
			return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat,
				ValidityDetail.NoDetail);
		}
	}
}
