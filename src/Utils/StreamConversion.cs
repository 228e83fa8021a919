/*
 * Trims a coded byte stream to the whole-byte length of an atom conversion. It rejects streams
 * whose dropped leading bytes would change the value. Field conversions and floating-point atoms
 * pass unchanged, and the overload without a result argument discards the ConvResult.
 */
namespace Vector.Conversions.Utils
{
  using System;
  using System.Text;

  using Vector.Conversions.ByteStreams;

  public static class StreamConversion
  {
    #region Member Functions
    /// <summary>
    /// Do the byte stream trimming only for non FP encodings
    /// </summary>
    public static bool DoTrimByteStream(Conversions.IConversion conversion, ref CodedByteStream codedByteStream, out Conversions.ConvResult convResult)
    {
      convResult = null;
      // Field conversions are accepted as they are; only atoms are trimmed.
      var field = conversion.AsField;
      if (field != null)
      {
        return true;
      }

      Conversions.IConversionAtom atom = conversion.AsAtom;

      // For example, BitLength 12 needs (12 + 7) / 8 = 2 bytes.
      int neededByteLength = (atom.BitLength + 7) / 8;
      Conversions.Encoding encoding = conversion.RawEncoding;

      // don't trim any floating point encodings
      if (encoding == Conversions.Encoding.fp || encoding == Conversions.Encoding.dbl)
      {
        return true;
      }

      int actByteLength = codedByteStream.Length;
      byte[] data = codedByteStream.GetBytes;

      // For uns and uns64, a set bit above the bit length in the first kept byte is an overflow,
      // as a non-zero dropped byte is. Example: 13 88 on 12 bits.
      int unusedBits = neededByteLength * 8 - atom.BitLength;
      // The actByteLength >= neededByteLength test keeps the index in range. The first kept byte
      // sits at actByteLength - neededByteLength, and its top unusedBits must all be zero.
      if ((encoding == Conversions.Encoding.uns || encoding == Conversions.Encoding.uns64) && unusedBits > 0
          && actByteLength >= neededByteLength && (data[actByteLength - neededByteLength] >> (8 - unusedBits)) != 0)
      {
        return InternalUtils.Error(out convResult, Conversions.Level.Error, Conversions.Validity.OverFlow,
                                   Conversions.ValidityDetail.StreamTooLong);
      }

      // A stream of exactly the needed length returns here, after the unsigned check and without
      // resizing.
      if (actByteLength == neededByteLength)
      {
        return true;
      }

      // An empty stream is accepted only for an atom whose byte length is zero.
      if (actByteLength == 0)
      {
        return neededByteLength == 0 || InternalUtils.Error(out convResult, Conversions.Level.Error, Conversions.Validity.IncorrectInputFormat,
                                                            Conversions.ValidityDetail.StreamTooShort);
      }

      // The all-zero reference for the dropped leading bytes, as long as the stream.
      byte[] compBytes = new byte[actByteLength];

      Conversions.Validity validity = Conversions.Validity.Valid;

      // A stream shorter than needed skips this block, keeps Valid, and is resized below.
      if (neededByteLength < actByteLength)
      {
        int diff = actByteLength - neededByteLength;

        switch (encoding)
        {
          case Conversions.Encoding.sgn:
          case Conversions.Encoding.sgn1c:
          case Conversions.Encoding.sgnSm:
          case Conversions.Encoding.sgn64:
            // A signed value fits only if every dropped byte is sign extension, meaning all 0x00
            // or all 0xFF, and the top bit of the first kept byte matches. Example: 00 00 00 80
            // trimmed to 1 byte has a zero fill, but 0x80 would read as negative, so the result is
            // OverFlow. FF FF FF 7F trimmed the same way gives UnderFlow.
            byte[] compBytesSigned = new ByteStream(actByteLength, 0xFF).GetBytes;
            bool equalZero = ByteArrUtil.Equals(compBytes, data, diff);
            bool equal1 = ByteArrUtil.Equals(compBytesSigned, data, diff);
            if (!equalZero && !equal1)
            {
              validity = Conversions.Validity.NotValid;
            }
            else if (equalZero && data[diff] >= 0x80)
            {
              validity = Conversions.Validity.OverFlow;
            }
            else if (equal1 && data[diff] <= 0x7F)
            {
              validity = Conversions.Validity.UnderFlow;
            }
      
            break;
          case Conversions.Encoding.uns:
          case Conversions.Encoding.bcd:
          case Conversions.Encoding.bcdu:
          case Conversions.Encoding.uns64:
          case Conversions.Encoding.bcd64:
          case Conversions.Encoding.asc:
          case Conversions.Encoding.ucs2:
          case Conversions.Encoding.utf8:
            // Unsigned, BCD and text streams may drop only zero bytes; a non-zero dropped byte is
            // an OverFlow.
            if (!ByteArrUtil.Equals(compBytes, data, diff))
            {
              validity = Conversions.Validity.OverFlow;
            }
            break;
          // Encodings not listed here, such as none, cannot be trimmed and are reported as
          // NotValid.
          default:
            validity = Conversions.Validity.NotValid;
            break;
        }
      }

      if (validity != Conversions.Validity.Valid)
      {
        return InternalUtils.Error(out convResult, Conversions.Level.Error, validity,
                                   Conversions.ValidityDetail.StreamTooLong);
      }

      // Resizes the stream to neededByteLength, whether it was longer or shorter.
      ByteStreamUtil.AdaptCodedByteStream(ref codedByteStream, neededByteLength);
      

      return true;
    }

    /// <summary>
    /// Runs the same check for callers that need only the boolean.
    /// </summary>
    public static bool DoTrimByteStream(Conversions.IConversion conversion, ref CodedByteStream codedByteStream)
    {
      Conversions.ConvResult convResult;
      return DoTrimByteStream(conversion, ref codedByteStream, out convResult);
    }
    #endregion
  }
}
