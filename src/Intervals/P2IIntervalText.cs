/*
 * Stands for one text entry of a value conversion: a single coded byte stream paired with its
 * physical text. IsInLimits decides whether a string belongs to this entry, GetPhysicalValue turns
 * the matching coded stream back into text, and GetCodedByteStream(string) hands out the stored
 * stream. The stream is fixed by the constructor, while LowerLimit, InverseValue and
 * AdditionalInfo are set afterwards and start as null. All numeric overloads reject their input
 * with an error result, since this entry deals only in text.
 */
using System;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;

namespace Vector.Conversions.Intervals
{
	/// <summary>
	/// This class represents the physical to internal (including the negative direction) interval limit for an interval of a Type Value
	/// Conversion using text as Value field type in the physical signal.
	/// Use the general <see cref="IntervalResult.IsInLimits"/> method to test if a <see cref="AtomConversions.IsInPhysInternalLimits"/>  value is a valid input
	/// </summary>
	public class P2IIntervalText : P2IInterval, IP2IIntervalText
	{
		/// <summary>
		/// The one coded stream this entry stands for. GetPhysicalValue uses it as the key to
		/// match, and GetCodedByteStream(string) returns it as the output.
		/// </summary>
		protected CodedByteStream mCodedValue;

		/// <summary>
		/// Simple constructor to create a new <see cref="P2IIntervalText"/>
		/// </summary>
		public P2IIntervalText(IConversion conversion, CodedByteStream codedValue)
			: base(conversion)
		{
			// public
			LowerLimit = null;
			// While these stay null, IsInLimits accepts every string and GetPhysicalValue finds no
			// text. Callers have to set them after construction for the entry to do anything.
			InverseValue = null;
			AdditionalInfo = null;
			// internal
			mCodedValue = codedValue;
		}

		#region IP2IIntervalText Members

		/// <inheritdoc />
		public string LowerLimit { get; set; }

		/// <inheritdoc />
		public string AdditionalInfo { get; set; }

		/// <inheritdoc />
		public string InverseValue { get; set; }
		#endregion

		#region override for IInterval
		/// <inheritdoc />
		public override void Accept(IIntervalVisitor visitor)
		{
			// Double dispatch: passing this typed reference makes the visitor pick its overload
			// for text intervals.
			visitor.Visit(this);
		}

		#region IsInLimits-overloads
		/// <inheritdoc />
		public override bool IsInLimits(string value, out ConvResult convResult)
		{
			// No error is reported on either path. A false result only means the string does not
			// belong to this entry.
			convResult = null;
			// C# string == compares by value and case. With LowerLimit "On", the input "On" passes
			// but "on" fails. A null input fails unless LowerLimit is null too.
			if (LowerLimit == null)
				return true; // all values are allowed
			else
				return (LowerLimit == value);
		}

		/// <inheritdoc />
		public override bool IsInLimits(int value, out ConvResult convResult)
		{
			// A textual entry cannot check numbers. The uint, float, double, ulong and long
			// overloads below report the same error.
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectInputFormat, ValidityDetail.DatatypeNotTextual);
		}

		/// <inheritdoc />
		public override bool IsInLimits(uint value, out ConvResult convResult)
		{
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectInputFormat, ValidityDetail.DatatypeNotTextual);
		}

		/// <inheritdoc />
		public override bool IsInLimits(float value, out ConvResult convResult)
		{
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectInputFormat, ValidityDetail.DatatypeNotTextual);
		}

		/// <inheritdoc />
		public override bool IsInLimits(double value, out ConvResult convResult)
		{
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectInputFormat, ValidityDetail.DatatypeNotTextual);
		}

		/// <inheritdoc />
		public override bool IsInLimits(ulong value, out ConvResult convResult)
		{
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectInputFormat, ValidityDetail.DatatypeNotTextual);
		}

		/// <inheritdoc />
		public override bool IsInLimits(long value, out ConvResult convResult)
		{
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectInputFormat, ValidityDetail.DatatypeNotTextual);
		}

		#endregion
		#endregion

		#region override for P2IInterval
		/// <inheritdoc />
		public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
		{
			// Both out values are set first so that every path leaves them assigned. A miss
			// returns false with convResult still null, which is not an error.
			symb = null;
			convResult = null;

			// init
			bool foundInverseValue = false;

			// do we have this value?
			if (mCodedValue == coded)
			{
                // InverseValue wins over LowerLimit. With InverseValue "Active" and LowerLimit
                // "1", the output is "Active".
                if (InverseValue != null) 
                {
					// value 
					foundInverseValue = true;
					// When both are null, nothing is set here and the method returns false even
					// though the stream matched.
					symb = InverseValue;
				}
				else if (LowerLimit != null)
				{
					// default case, that means LowerLimit is the only existing info
					foundInverseValue = true;
					// symbol
					symb = LowerLimit;
				}
			}

			// False when the stream differs from mCodedValue or when no text is configured. The
			// caller can then try another interval.
			return foundInverseValue;
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
		{
			// Zeroed only to satisfy the out contract. Numeric output is never produced by a text
			// entry.
			value = 0;

			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
		}

		/// <summary>
		/// Same rejection as the uint overload. Only the out type differs.
		/// </summary>
		public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
		{
			value = 0;

			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
		{
			value = 0;

			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
		{
			value = 0;

			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
		{
			value = 0;

			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
		}

		public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
		{
			value = 0;

			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
		}

		/// <inheritdoc />
		public override bool GetCodedByteStream(string symb, out CodedByteStream coded, out ConvResult convResult)
		{
			// The symbol is not compared here, so any string yields the stored stream. Checking
			// the text is left to IsInLimits.
			coded = mCodedValue;
			convResult = null;
			return true;
		}

		/// <summary>
		/// A number cannot be encoded through a text entry. coded stays null and the error result
		/// is returned. The overloads below behave the same way.
		/// </summary>
		public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = null;
			// IncorrectOutputFormat with DatatypeNotTextual: the requested conversion toward the
			// coded side is refused because the input is not text.
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
		}

		public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = null;
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
		}

		public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = null;
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
		}

		public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = null;
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
		}

		public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = null;
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
		}

		public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
		{
			coded = null;
			return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Level.Error,
				Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotTextual);
		}
		#endregion

	}
}
