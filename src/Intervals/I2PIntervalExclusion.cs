using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
   /// <summary>
   /// This interval represents all raw values which are not encountered in the IntervalsList of the parent Conversion. 
   /// </summary>
   /// <remarks>
   /// The point to physical computation always returns the AssignedText.
   /// <para>
   /// The I2PIntervalExclusion does not support the inverse computation of CompuMethods
   /// with IntervalType "Text", therefore the method GetCodedByteStream(string value, out CodedByteStream, out ConvResult) 
   /// compares only the given "value" with the property AssignedText.
   /// </para>
   /// </remarks>
   public class I2PIntervalExclusion : I2PInterval, II2PIntervalExclusion
   {
      /// <summary>
      /// This constructor is used to create an instance of type <see cref="I2PIntervalExclusion"/>.
      /// </summary>
      /// <param name="conversion">
      /// This is the parent <see cref="IConversion"/>.
      /// </param>
      /// <param name="validity">
      /// This is the validity of the interval.
      /// </param>
      /// <param name="assignedText">
      /// This is the matching string for a given physical value~.
      /// </param>
      public I2PIntervalExclusion(IConversion conversion,
                                  Validity    validity,
                                  string      assignedText)
         : base(conversion)
      {
         // The validity is stored only for callers to read; the shown conversion methods never
         // consult it, so an interval marked invalid still returns its AssignedText.
         Validity = validity;
         AssignedText = assignedText;
      }

      /// <summary>
      /// This is the validity of the interval. 
      /// See <see cref="Conversions.IConversion">class IConversion</see> for details.
      /// </summary>
      public Validity Validity { get; private set; }

      /// <summary>
      /// This text string specifies the exact match to the physical value~.
      /// </summary>
      public string AssignedText { get; private set; }

      ///<inheritdoc />
      public override void Accept(IIntervalVisitor visitor)
      {
         // Double dispatch: the visitor's overload for I2PIntervalExclusion is chosen at compile
         // time from the static type of this, so each subclass must keep its own Accept override.
         visitor.Visit(this);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation for non-scaled data. 
      /// The out parameter "symb" receives the AssignedText; the method always returns true
      /// and the out parameter "convResult" is null.
      /// </summary>
      /// <param name="coded"><see cref="CodedByteStream"/> contains raw value</param>
      /// <param name="symb">assigned symbolic value</param>
      /// <param name="convResult">always null</param>
      /// <returns>always true</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
      {
         // The coded stream is not inspected at all; any raw value routed to this interval yields
         // the same text, which is what makes it the catch-all for unmatched values.
         symb = AssignedText;
         // A null result on success is the contract callers rely on; a non-null convResult goes
         // with a false return in the error paths below.
         convResult = null;
         return true;
      }

      /// <summary>
      /// This method is NOT IMPLEMENTED because the datatype of a symbolic conversion is a string, not numeric!
      /// </summary>
      ///<returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
      {
         // The out value is zeroed because C# requires every out parameter to be assigned before
         // returning, even on the error path.
         value = 0;
         // All numeric overloads report the same IncorrectOutputFormat / DatatypeNotNumeric pair,
         // so callers can treat a symbolic interval uniformly whatever numeric type they asked
         // for.
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method is NOT IMPLEMENTED since the datatype of a symbolic conversion is a string, not numeric!
      /// </summary>
      ///<returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method is NOT IMPLEMENTED because the datatype of a symbolic conversion is a string, not numeric!
      /// </summary>
      ///<returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method is NOT IMPLEMENTED because the datatype of a symbolic conversion is a string, not numeric!
      /// </summary>
      ///<returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method is NOT IMPLEMENTED because the datatype of a symbolic conversion is a string, not numeric!
      /// </summary>
      ///<returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method is NOT IMPLEMENTED because the datatype of a symbolic conversion is a string, not numeric!
      /// </summary>
      ///<returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// If the given value equals the AssignedText, the method returns the <see cref="LowerLimit"/> stream.
      /// <para>
      /// If the LowerLimit is not defined, the method returns false with an error.
      /// </para>
      /// </summary>
      /// <param name="value">physical value</param>
      /// <param name="coded">contains result of the Physical to point computation if successful, otherwise it contains null</param>
      /// <param name="convResult">contains additional information in case of an error</param>
      /// <returns>true: if no error occurs,false: if the value does not match or the LowerLimit is not defined</returns>
      public override bool GetCodedByteStream(string value, out CodedByteStream coded, out ConvResult convResult)
      {
         // Outputs are cleared first so a mismatch returns false with both coded and convResult
         // null, unlike the error path below, which fills convResult.
         coded = null;
         convResult = null;

         // Is the input string equal to the internal assigned text string?
         if (value != AssignedText)
         {
            // A mismatch is not an error: it returns false with a null convResult so the caller
            // can try the next interval.
            return false;
         }

         // The raw value for the catch-all is taken from LowerLimit; without a defined limit there
         // is no single raw value to hand back, so the inverse is refused.
         if (LowerLimit != null)
         {
            // The LowerLimit instance itself is handed out, so changes the caller makes to the
            // returned stream may reach the interval.
            coded = LowerLimit;
            return true;
         }
         else
         {
            // This failure path still leaves coded null, so a caller must check the return value
            // before using it.
            return InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.InverseComputationNotAllowed);
         }
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// It is not supported for numeric values and always returns false.
      /// </summary>
      /// <param name="value">Physical value</param>
      /// <param name="coded">is equal to null</param>
      /// <param name="convResult">This parameter contains additional information - never null</param>
      /// <returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         // Numeric inverse computation is refused for every numeric type; only the string overload
         // can produce raw data for this interval.
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// It is not supported for numeric values and always returns false.
      /// </summary>
      /// <param name="value">Physical value</param>
      /// <param name="coded">is equal to null</param>
      /// <param name="convResult">This parameter contains additional information - never null</param>
      /// <returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// It is not supported for numeric values and always returns false.
      /// </summary>
      /// <param name="value">Physical value</param>
      /// <param name="coded">is equal to null</param>
      /// <param name="convResult">This parameter contains additional information - never null</param>
      /// <returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// It is not supported for numeric values and always returns false.
      /// </summary>
      /// <param name="value">Physical value</param>
      /// <param name="coded">is equal to null</param>
      /// <param name="convResult">This parameter contains additional information - never null</param>
      /// <returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// It is not supported for numeric values and always returns false.
      /// </summary>
      /// <param name="value">Physical value</param>
      /// <param name="coded">is equal to null</param>
      /// <param name="convResult">This parameter contains additional information - never null</param>
      /// <returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// It is not supported for numeric values and always returns false.
      /// </summary>
      /// <param name="value">Physical value</param>
      /// <param name="coded">is equal to null</param>
      /// <param name="convResult">This parameter contains additional information - never null</param>
      /// <returns>false with error detail DatatypeNotNumeric</returns>
      public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
      }
   }
}
