/*
 * Copies the text of one value into another in a target text form, choosing the read method and
 * the TextConverter call from the source value's encoding. Each method reads with GetW for ucs2
 * and with Get for utf8 and asc, then writes to oValue. Because of the &&, a failed read skips the
 * write and leaves the read's ConvResult. Encodings other than these three fail with
 * IncorrectInputFormat.
 */
namespace Vector.Conversions.Utils
{
  using Conversions;

  public static class Utf8Utils
  {
    /// <summary>
    /// For the ANSI target, ucs2 text goes through ConvertW2A and utf8 text through ConvertU2A,
    /// while asc text is copied as read. Each result is written with Set.
    /// </summary>
    public static bool ToAnsi(IValue iValue, ref IValue oValue, out ConvResult convResult)
    {
      switch (iValue.Encoding)
      {
        case Encoding.ucs2:
        {
          string valW;
          // Set receives convResult by ref, so it sees the result of the successful read and may
          // replace it.
          return iValue.GetW(out valW, out convResult) &&
                 oValue.Set(TextConverter.ConvertW2A(valW), ref convResult);
        }

        case Encoding.utf8:
        {
          string valU8;
          return iValue.Get(out valU8, out convResult) &&
                 oValue.Set(TextConverter.ConvertU2A(valU8), ref convResult);

        }

        case Encoding.asc:
        {
          string valA;
          return iValue.Get(out valA, out convResult) &&
                 oValue.Set(valA, ref convResult);
        }

        default:
          return InternalUtils.Error(out convResult, Level.Error,
                                     Validity.IncorrectInputFormat,
                                     ValidityDetail.NoDetail);
      }
    }

    /// <summary>
    /// For the UTF-8 target, utf8 text is copied as read, while ucs2 and asc text go through
    /// ConvertW2U and ConvertA2U before Set.
    /// </summary>
    public static bool ToUtf8(IValue iValue, ref IValue oValue, out ConvResult convResult)
    {
      switch (iValue.Encoding)
      {
        case Encoding.ucs2:
        {
          string valW;
          return iValue.GetW(out valW, out convResult) &&
                 oValue.Set(TextConverter.ConvertW2U(valW), ref convResult);
        }

        case Encoding.utf8:
        {
          string valU8;
          return iValue.Get(out valU8, out convResult) &&
                 oValue.Set(valU8, ref convResult);

        }

        case Encoding.asc:
        {
          string valA;
          return iValue.Get(out valA, out convResult) &&
                 oValue.Set(TextConverter.ConvertA2U(valA), ref convResult);
        }

        default:
          return InternalUtils.Error(out convResult, Level.Error,
                                     Validity.IncorrectInputFormat,
                                     ValidityDetail.NoDetail);
      }
    }

    /// <summary>
    /// Writes the text of iValue into oValue as wide text with SetW; utf8 and asc input is
    /// converted to wide text first.
    /// </summary>
    public static bool ToUtf16(IValue iValue, ref IValue oValue, out ConvResult convResult)
    {
      switch (iValue.Encoding)
      {
        case Encoding.ucs2:
        {
          string valW;
          return iValue.GetW(out valW, out convResult) &&
                 oValue.SetW(valW, ref convResult);
        }

        // utf8 text is passed through ConvertU2W before SetW; ConvertU2W encodes its characters as
        // code page 1252 bytes and decodes those bytes as UTF-8.
        case Encoding.utf8:
        {
          string valU8;
          return iValue.Get(out valU8, out convResult) &&
                 oValue.SetW(TextConverter.ConvertU2W(valU8), ref convResult);

        }

        case Encoding.asc:
        {
          string valA;
          return iValue.Get(out valA, out convResult) &&
                 oValue.SetW(TextConverter.ConvertA2W(valA), ref convResult);
        }

        default:
          return InternalUtils.Error(out convResult, Level.Error,
                                     Validity.IncorrectInputFormat,
                                     ValidityDetail.NoDetail);
      }
    }
  }
}
