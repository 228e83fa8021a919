/*
 * Turns conversion enum values into readable text labels, with one static method per enum type.
 * Each method is a switch that returns a fixed string for every member it lists. The methods share
 * no state, so they can be called in any order. A value that matches no case, such as an integer
 * cast to the enum type, falls to the default branch and yields an "Unknown ..." label naming the
 * enum type instead of throwing.
 */
namespace Vector.Conversions.Conversions
{
	/// <summary>
	/// Stateless and static, so callers need no instance. The labels are fixed literals, so
	/// renaming an enum member does not change its label here.
	/// </summary>
	public static class EnumMapper
	{
		/// <summary>
		/// Returns the member's own name as text, e.g. ConversionType.Linear gives "Linear". A
		/// member added to the enum later needs its own case here, or it reports "Unknown
		/// ConversionType".
		/// </summary>
		public static string GetConversionType(ConversionType conversionType)
		{
			switch (conversionType)
			{
				case ConversionType.Identity:
					return "Identity";
				case ConversionType.TextTable:
					return "TextTable";
				case ConversionType.DtcTable:
					return "DtcTable";
				case ConversionType.GroupOfDtcTable:
					return "GroupOfDtcTable";
				case ConversionType.ValueTable:
					return "ValueTable";
				case ConversionType.ValueTableInt:
					return "ValueTableInt";
				case ConversionType.Linear:
					return "Linear";
				case ConversionType.Formula:
					return "Formula";
				case ConversionType.Rational:
					return "Rational";
				case ConversionType.Procedural:
					return "Procedural";
				case ConversionType.Mixed:
					return "Mixed";
				case ConversionType.TableRowTable:
					return "TableRowTable";
				default:
					return "Unknown ConversionType";
			}
		}

		/// <summary>
		/// Unlike most mappers here, these labels are short words rather than member names, e.g.
		/// HexNoPrefix gives "hex no prefix". Code that compares against these strings must use the
		/// same spelling.
		/// </summary>
		public static string GetDisplayFormat(DisplayFormat displayFormat)
		{
			switch (displayFormat)
			{
				case DisplayFormat.n:
					return "none";
				case DisplayFormat.x:
					return "hex";
				case DisplayFormat.HexNoPrefix:
					return "hex no prefix";
				case DisplayFormat.d:
					return "dec";
				case DisplayFormat.o:
					return "oct";
				case DisplayFormat.b:
					return "bin";
				case DisplayFormat.f:
					return "flt";
				case DisplayFormat.s:
					return "text";
				default:
					return "Unknown DisplayFormat";
			}
		}

		/// <summary>
		/// Labels are display spellings rather than member names, e.g. Encoding.ucs2 gives "UCS-2"
		/// and Encoding.utf8 gives "UTF-8". The three 64-bit members each get their own label.
		/// </summary>
		public static string GetEncoding(Encoding encoding)
		{
			switch (encoding)
			{
				case Encoding.none:
					return "None";
				case Encoding.uns:
					return "Unsigned";
				case Encoding.sgn:
					return "Signed";
				case Encoding.sgn1c:
					return "Signed-1C";
				case Encoding.sgnSm:
					return "Signed-Sm";
				case Encoding.bcd:
					return "Bcd";
				case Encoding.bcdu:
					return "BcdUp";
				case Encoding.fp:
					return "Float";
				case Encoding.dbl:
					return "Double";
				case Encoding.asc:
					return "ASCII";
				case Encoding.ucs2:
					return "UCS-2";
				case Encoding.utf8:
					return "UTF-8";
				case Encoding.uns64:
					return "Unsigned64";
				case Encoding.sgn64:
					return "Signed64";
				case Encoding.bcd64:
					return "BCD64";
				default:
					return "Unknown Encoding";
			}
		}

		/// <summary>
		/// Returns the member name for each of the seven indices that UnitDefinition keeps an
		/// exponent for. Any other index gives "Unknown PhysicalDimensionIndex".
		/// </summary>
		public static string GetPhysicalDimensionIndex(PhysicalDimensionIndex physicalDimensionIndex)
		{
			switch (physicalDimensionIndex)
			{
				case PhysicalDimensionIndex.LengthExp:
					return "LengthExp";
				case PhysicalDimensionIndex.MassExp:
					return "MassExp";
				case PhysicalDimensionIndex.TimeExp:
					return "TimeExp";
				case PhysicalDimensionIndex.CurrentExp:
					return "CurrentExp";
				case PhysicalDimensionIndex.TemperatureExp:
					return "TemperatureExp";
				case PhysicalDimensionIndex.MolarAmountExp:
					return "MolarAmountExp";
				case PhysicalDimensionIndex.LuminousIntensityExp:
					return "LuminousIntensityExp";
				default:
					return "Unknown PhysicalDimensionIndex";
			}
		}

		/// <summary>
		/// Returns the member name unchanged for each listed Validity, so the Validity part of a
		/// ConvResult can be logged as text.
		/// </summary>
		public static string GetValidity(Validity validity)
		{
			switch (validity)
			{
				case Validity.Valid:
					return "Valid";
				case Validity.InvalidSignal:
					return "InvalidSignal";
				case Validity.NotImplemented:
					return "NotImplemented";
				case Validity.UnexpectedResult:
					return "UnexpectedResult";
				case Validity.NoSignal:
					return "NoSignal";
				case Validity.Undefined:
					return "Undefined";
				case Validity.NotValid:
					return "NotValid";
				case Validity.NotAvailable:
					return "NotAvailable";
				case Validity.NotDefined:
					return "NotDefined";
				case Validity.DivisionByZero:
					return "DivisionByZero";
				case Validity.UndefinedRange:
					return "UndefinedRange";
				case Validity.IncorrectInputFormat:
					return "IncorrectInputFormat";
				case Validity.IncorrectOutputFormat:
					return "IncorrectOutputFormat";
				case Validity.OverFlow:
					return "OverFlow";
				case Validity.UnderFlow:
					// Reached for any value without a case, so a ConvResult holding an unexpected
					// code still prints.
					return "UnderFlow";
				default:
					return "Unknown Validity";
			}
		}

		/// <summary>
		/// Returns the member name for each listed detail. This includes StreamTooLong,
		/// StreamTooShort and ByteStreamProcessingFailure, which the conversion fields report from
		/// their length and UCS-2 byte-count checks.
		/// </summary>
		public static string GetValidityDetail(ValidityDetail validityDetail)
		{
			switch (validityDetail)
			{
				case ValidityDetail.NoDetail:
					return "NoDetail";
				case ValidityDetail.ComputationFailed:
					return "ComputationFailed";
				case ValidityDetail.ByteStreamProcessingFailure:
					return "ByteStreamProcessingFailure";
				case ValidityDetail.DatatypeNotNumeric:
					return "DatatypeNotNumeric";
				case ValidityDetail.DatatypeNotTextual:
					return "DatatypeNotTextual";
				case ValidityDetail.InvalidPhysTypeUsed:
					return "InvalidPhysTypeUsed";
				case ValidityDetail.ValueInRangeExclusion:
					return "ValueInRangeExclusion";
				case ValidityDetail.StreamTooLong:
					return "StreamTooLong";
				case ValidityDetail.StreamTooShort:
					return "StreamTooShort";
				case ValidityDetail.ZeroTermMissing:
					return "ZeroTermMissing";
				case ValidityDetail.LeadingLengthInfoInvalid:
					return "LeadingLengthInfoInvalid";
				case ValidityDetail.ZeroTermTooEarly:
					return "ZeroTermTooEarly";
				case ValidityDetail.NoIntervalDefined:
					return "NoIntervalDefined";
				case ValidityDetail.InverseComputationNotAllowed:
					return "InverseComputationNotAllowed";
				case ValidityDetail.ResultWasRounded:
					return "ResultWasRounded";
				default:
					return "Unknown ValidityDetail";
			}
		}
	}
}
