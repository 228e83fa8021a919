using System;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
   /// <summary>
   /// This class represents all raw values between an arbitrary lower limit and an upper limit,
   /// which --- in addition --- have a discrete text.
   /// </summary>
   /// <remarks>
   /// The GetPhysicalValue(string) method returns the Text of the interval. The numeric GetPhysicalValue()
   /// methods return the InternalNumber, or an error if no InternalNumber is set.
   /// <para>
   /// The GetCodedByteStream(string value) method compares only the given input text to the 
   /// Text of the interval. The numeric GetCodedByteStream() methods compare the given value to the InternalNumber.
   /// </para>
   /// <para>
   /// On a match, the byte stream which is contained in the member "InverseValue" is returned
   /// --- BUT only if the InverseValue is <b>not equal</b> to null!
   /// Otherwise a valid value of the interval is searched; if none is found, the LowerLimit
   /// and a reference to an error instance are returned.
   /// </para>
   /// </remarks>
   public class I2PIntervalText : I2PInterval, II2PIntervalText
   {
      /// <summary>
      /// This constructor is used to create an instance of type <see cref="I2PIntervalText"/>.
      /// </summary>
      /// <param name="conversion">
      /// This is the parent <see cref="IConversion"/>.
      /// </param>
      /// <param name="text">is used for the physical value</param>
      public I2PIntervalText(IConversion conversion,
                             string      text)
         : base(conversion)
      {
         // AdditionalInfo starts null and is only set through its public setter; the conversion
         // methods here never read it.
         Text = text;
         AdditionalInfo = null;
      }

      /// <summary>
      /// This text string specifies the exact match to the physical value~.
      /// </summary>
      public string Text { get; private set; }

      /// <summary>
      /// This is additional information elemnt for the physical value string.
      /// </summary>
      public string AdditionalInfo { get; set; }

      /// <summary>
      /// This property is used to initialize the internal decimal number value.
      /// </summary>
      public double? InternalNumber { private get; set; }

      ///<inheritdoc />
      public override void Accept(IIntervalVisitor visitor)
      {
         // Accept is overridden per type so the visitor receives the concrete I2PIntervalText
         // overload.
         visitor.Visit(this);
      }

      ///<inheritdoc />
      public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
      {
         // Like the exclusion interval, the coded stream is ignored: the interval was already
         // chosen by its range, so only its Text is returned.
         symb = Text;
         convResult = null;
         return true;
      }

      /// <summary>
      /// This method implements the point to physical conversion (from raw to physical).
      /// </summary>
      /// <remarks>
      /// If an internal number is set, the return value is true and the out parameter "value" 
      /// contains the internal number.
      /// </remarks>
      /// <param name="coded">This parameter is ignored.</param>
      /// <param name="value">
      /// This parameter contains the concrete value of type uint. The out value type walks up the type hierarchy.
      /// </param>
      /// <param name="convResult">
      /// This out parameter contains additional information --- or NULL if not available. If result is false, it will 
      /// never be null.
      /// </param>
      public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
      {
         // Set the number of concrete data type
         if (null == InternalNumber)
         {
            // Without an InternalNumber this interval is purely symbolic, so numeric reads fail
            // with the same error as a text-only interval.
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         else
         {
            // The cast truncates toward zero and, in the default unchecked context, gives an
            // unspecified result for values outside uint range; for example 3.9 becomes 3, and a
            // negative number does not fail.
            value = (uint) (InternalNumber.Value);
            convResult = null;
            return true;
         }
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
      {
         // Set the number of concrete data type
         if (null == InternalNumber)
         {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         else
         {
            // Truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2; out-of-range values are
            // not reported as errors.
            value = (int) (InternalNumber.Value);
            convResult = null;
            return true;
         }
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
      {
         // Set the number of concrete data type
         if (null == InternalNumber)
         {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         else
         {
            // Negative or oversized InternalNumber values are not rejected before this unsigned
            // cast.
            value = (ulong) (InternalNumber.Value);
            convResult = null;
            return true;
         }
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
      {
         // Set the number of concrete data type
         if (null == InternalNumber)
         {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         else
         {
            value = (long) (InternalNumber.Value);
            convResult = null;
            return true;
         }
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
      {
         // Set the number of concrete data type
         if (null == InternalNumber)
         {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         else
         {
            // Narrowing to float can drop precision, for example 16777217.0 becomes 16777216.
            value = (float) (InternalNumber.Value);
            convResult = null;
            return true;
         }
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
      {
         // Set the number of concrete data type
         if (null == InternalNumber)
         {
            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         else
         {
            value = (double) (InternalNumber.Value);
            convResult = null;
            return true;
         }
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// </summary>
      /// <param name="value">
      /// This parameter contains the physical input value as text of type string. 
      /// </param>
      /// <param name="coded">
      ///  This value is equal to <see cref="I2PInterval.InverseValue">InverseValue</see> --- 
      /// <b>  if</b> the input text matches the Text of the current interval and the InverseValue is set.
      /// </param>
      /// <param name="convResult">
      /// This out parameter contains additional information in case of an error.
      /// </param>
      /// <remarks>
      /// Inverse computation: First, a check is performed if
      /// the text of the interval matches the input text string. If this is true, 
      /// the member "coded" contains the byte stream of the interval.
      /// <para>
      /// If the text did not match with the input text, the method returns false.
      /// </para>
      /// </remarks>
      public override bool GetCodedByteStream(string value, out CodedByteStream coded, out ConvResult convResult)
      {
         // Outputs start null so a text mismatch returns false without an error object, letting
         // the caller move on to the next interval.
         coded = null;
         convResult = null;

         // Check, if the input text matches to the text of the current limit
         if (Text == value)
            return GetCodedByteStream(out coded, out convResult);
         else
            return false;
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// See description above for details.
      /// </summary>
      /// <param name="value"> 
      /// The concrete input value of type uint. The input value type walks up the type hierarchy and
      /// might produce several overloaded versions of the class member functions.
      /// </param>
      /// <param name="coded">This byte stream contains the result from the physical to point calculation.</param>
      /// <param name="convResult">This out parameter contains additional information.</param>
      public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
      {
         // Every numeric overload widens to double and shares one comparison; a ulong or long
         // beyond 2^53 loses precision in that step and may match a nearby InternalNumber.
         return GetCodedByteStream_T(value, out coded, out convResult);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// See detailed description above for details.
      /// </summary>
      /// <param name="value"> 
      /// The concrete input value of type ulong. The input value type walks up the type hierarchy and
      /// might produce several overloaded versions of the class member functions.
      /// </param>
      /// <param name="coded">This byte stream contains the result from the physical to point calculation.</param>
      /// <param name="convResult">This out parameter contains additional information.</param>
      public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
      {
         return GetCodedByteStream_T(value, out coded, out convResult);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// See detailed description above for details.
      /// </summary>
      /// <param name="value"> 
      /// The concrete input value of type long. The input value type walks up the type hierarchy and
      /// might produce several overloaded versions of the class member functions.
      /// </param>
      /// <param name="coded">This byte stream contains the result from the physical to point calculation.</param>
      /// <param name="convResult">This out parameter contains additional information.</param>
      public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
      {
         return GetCodedByteStream_T(value, out coded, out convResult);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// See detailed description above for details.
      /// </summary>
      /// <param name="value"> 
      /// The concrete input value of type int. The input value type walks up the type hierarchy and
      /// might produce several overloaded versions of the class member functions.
      /// </param>
      /// <param name="coded">This byte stream contains the result from the physical to point calculation.</param>
      /// <param name="convResult">This out parameter contains additional information.</param>
      public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
      {
         return GetCodedByteStream_T(value, out coded, out convResult);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// See detailed description above for details.
      /// </summary>
      /// <param name="value"> 
      /// The concrete input value of type float. The input value type walks up the type hierarchy and
      /// might produce several overloaded versions of the class member functions.
      /// </param>
      /// <param name="coded">This byte stream contains the result from the physical to point calculation.</param>
      /// <param name="convResult">This out parameter contains additional information.</param>
      public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
      {
         return GetCodedByteStream_T(value, out coded, out convResult);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// See detailed description above for details.
      /// </summary>
      /// <param name="value"> 
      /// The concrete input value of type double. The input value type walks up the type hierarchy and
      /// might produce several overloaded versions of the class member functions.
      /// </param>
      /// <param name="coded">This byte stream contains the result from the physical to point calculation.</param>
      /// <param name="convResult">This out parameter contains additional information.</param>
      public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
      {
         return GetCodedByteStream_T(value, out coded, out convResult);
      }

      /// <summary>
      /// Returns the InverseValue if set, otherwise a valid value of the interval;
      /// if none is found, the LowerLimit together with an error.
      /// </summary>
      protected virtual bool GetCodedByteStream(out CodedByteStream coded, out ConvResult convResult)
      {
         // See, if the InverseValue is not NULL - just return the InverseValue 
         if (InverseValue != null)
         {
            // A stored InverseValue takes priority over any range search, so it decides the raw
            // result whenever it is set.
            coded = InverseValue;
            convResult = null;
            return true;
         }

         // Since the interval number will not match necessarily to the "LowerLimit" or "UpperLimit", 
         // but to the ValidityCheckValue(). 
         // first check against the LowerLimit. Find the 'matching' limit.
         var finder = new ValidValueFinder();
         // The finder searches the parent Conversion for a raw value that maps back to this
         // interval, because the limits themselves need not be valid raw values.
         bool bRes = finder.FindValue(Conversion, this, out coded, out convResult);
         if (!bRes)
         {
            // On failure the LowerLimit is still returned in coded, together with the error, so a
            // caller checking only coded could use a value the search rejected.
            coded = LowerLimit;
            return InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.InverseComputationNotAllowed);
         }
         return true;
      }

      /// <summary>
      /// Compares the given numeric value with the InternalNumber and computes the byte stream on a match.
      /// </summary>
      private bool GetCodedByteStream_T(double value, out CodedByteStream coded, out ConvResult convResult)
      {
         // Data type checks
         coded = null;
         // With no InternalNumber the numeric inverse cannot match, so an error is reported; a
         // plain mismatch returns false with convResult null.
         convResult = null;
         bool bRes = false;
         if (null != InternalNumber)
         {
            // Absolute tolerance of 1e-10: 5.00000000001 matches an InternalNumber of 5, but
            // 5.000001 does not; for large magnitudes this is effectively an exact comparison.
            if (Math.Abs(value - InternalNumber.Value) < 1e-10)
            {
               bRes = GetCodedByteStream(out coded, out convResult);
            }
         }
         else
         {
            // The bool result is discarded on purpose; bRes stays false, and only convResult is
            // filled by this call.
            InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
         }
         return bRes;
      }
   }
}
