using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
   /// <summary>
   /// <c> [THIS CLASS IS A PLACE HOLDER - IT IS NOT IMPLEMENTED YET] </c>
   /// <para>
   /// This class supports a function callback to decode the physical value~.
   /// </para>
   /// </summary>
   public class I2PIntervalProcedure : I2PInterval, II2PIntervalProcedure
   {
      /// <inheritdoc />
      /// <param name="conversion">This is the parent conversion.</param>
      public I2PIntervalProcedure(IConversion conversion)
         : base(conversion)
      {
      }

      ///<inheritdoc />
      public override void Accept(IIntervalVisitor visitor)
      {
         // Each interval type implements Accept itself so the visitor's Visit overload for
         // I2PIntervalProcedure is selected, not a base-type overload.
         visitor.Visit(this);
      }

      ///<inheritdoc />
      public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
      {
         // The symbol is null rather than empty so a caller cannot mistake this result for a
         // decoded empty text.
         symb = null;
         // Every overload of this class fails with NotImplemented / ComputationFailed, and
         // convResult is never null on return.
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
      {
         // Numeric outputs are zeroed only to satisfy the out-parameter rule; the false return is
         // what signals failure.
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the point to physical (p2p) computation.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
      {
         value = 0;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method implements the physical to point (p2p) inverse computation (from physical to raw).
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(string value, out CodedByteStream coded, out ConvResult convResult)
      {
         // Inverse computation fails the same way for text and numeric input, so callers see one
         // uniform error for this interval type.
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method is not implemented. always returns false.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method is not implemented. always returns false.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method is not implemented. always returns false.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method is not implemented. always returns false.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method is not implemented. always returns false.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }

      /// <summary>
      /// This method is not implemented. always returns false.
      /// </summary>
      /// <remarks>
      /// This method is not implemented - See class description for details
      /// </remarks>
      public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
      {
         coded = null;
         return InternalUtils.Error(out convResult, Level.Error, Validity.NotImplemented, ValidityDetail.ComputationFailed);
      }
   }
}
