/*
 * Builds a byte stream holding the smallest or largest raw value that a conversion can carry,
 * working as a visitor over atom and field conversions. The constructor flag fixes whether an
 * instance computes minimums or maximums. Each Visit overload hands its conversion to the matching
 * GetMinStream or GetMaxStream overload, which writes the stream and a success flag into shared
 * fields. GetResult reads both fields, so it must be called after a Visit and reports only the
 * most recent one. Atom limits come from LimitUtil and are sized to the atom's byte length. Field
 * limits are built by GetMinStreamField or GetMaxStreamField as filled byte arrays, then cropped
 * to leave room for a terminator or a lead size.
 */
namespace Vector.Conversions.Utils
{
  using System;

  using ByteStreams;
  using Conversions;
  using Intervals;
  using System.Diagnostics;

  /// <summary>
  /// Each visit's result lives in instance fields, so visits running at the same time on one
  /// instance would overwrite each other's mCalculatedStream and mLastConvWorked.
  /// </summary>
  internal class LimitUtilInternal : IConversionVisitor
  {
    #region Construction
    /// <summary>
    /// When calcMinStream is true, every later Visit computes the minimum; when false, every later
    /// Visit computes the maximum. The choice cannot change afterwards because the field is
    /// readonly.
    /// </summary>
    internal LimitUtilInternal(bool calcMinStream)
    {
      mCalcMinStream = calcMinStream;
    }
    #endregion
      
    #region IConversionVisitor Members
    public void Visit(IConversionFieldTerminated conversion)
    {
      if (mCalcMinStream)
      {
        GetMinStream(conversion);
      }
      else
      {
        GetMaxStream(conversion);
      }
    }

    public void Visit(IConversionFieldNoSizeInfo conversion)
    {
      if (mCalcMinStream)
      {
        GetMinStream(conversion);
      }
      else
      {
        GetMaxStream(conversion);
      }
    }
    
    public void Visit(IConversionFieldLeadSize conversion)
    {
      if (mCalcMinStream)
      {
        GetMinStream(conversion);
      }
      else
      {
        GetMaxStream(conversion);
      }
    }

    /// <summary>
    /// Length-key fields are computed as no-size-info fields. The cast throws InvalidCastException
    /// if the object does not also implement IConversionFieldNoSizeInfo.
    /// </summary>
    public void Visit(IConversionFieldLengthKey conversion)
    {
      if (mCalcMinStream)
      {
        GetMinStream((IConversionFieldNoSizeInfo)conversion);
      }
      else
      {
        GetMaxStream((IConversionFieldNoSizeInfo)conversion);
      }
    }
    
    public void Visit(IConversionAtom conversion)
    {
      if (mCalcMinStream)
      {
        GetMinStream(conversion);
      }
      else
      {
        GetMaxStream(conversion);
      }
    }

    /// <summary>
    /// Returns the fields of the last Visit as they stand; before any Visit the stream is null and
    /// allOk is false. Several paths set allOk to true without writing a stream, for example a
    /// field whose length is zero. In those cases a true flag comes with a null stream or with one
    /// left from an earlier Visit.
    /// </summary>
    public CodedByteStream GetResult(out bool allOk)
    {
      allOk = mLastConvWorked;
      return mCalculatedStream;
    }
    #endregion

    #region Member Functions
    /// <summary>
    /// Encodes the lowest value of the atom's encoding and fits it to the atom's byte length. When
    /// a limit lookup fails the method returns early, with the success flag cleared.
    /// </summary>
    private void GetMinStream(IConversionAtom iConversion)
    {
      Encoding encoding = iConversion.RawEncoding;
      // The flag is cleared first, so the early returns and the default branch leave the visit
      // marked as failed.
      mLastConvWorked = false;

      switch (encoding)
      {
        // Floating encodings use the type's own minimum instead of a limit from LimitUtil.
        case Encoding.dbl:
          mLastConvWorked = ByteStreamUtil.Convert(Double.MinValue, out mCalculatedStream);
          break;

        case Encoding.fp:
          mLastConvWorked = ByteStreamUtil.Convert(Single.MinValue, out mCalculatedStream);
          break;

        // Signed encodings get their lowest value from LimitUtil. BitLength is passed so the
        // converter writes the value in that width; sgn1c and sgnSm use their own converters with
        // the same width.
        case Encoding.sgn:
        {
          Int32 sgnMin;
          if (!LimitUtil.Instance.GetMinValue(iConversion, out sgnMin))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(sgnMin, out mCalculatedStream, iConversion.BitLength);
          break;
        }

        case Encoding.sgn1c:
        {
          Int32 sgn1cMin;
          if (!LimitUtil.Instance.GetMinValue(iConversion, out sgn1cMin))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert1C(sgn1cMin, out mCalculatedStream, iConversion.BitLength);
          break;
        }

        case Encoding.sgnSm:
        {
          Int32 sgnSmMin;
          if (!LimitUtil.Instance.GetMinValue(iConversion, out sgnSmMin))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.ConvertSM(sgnSmMin, out mCalculatedStream, iConversion.BitLength);
          break;
        }

        // These three encodings share the UInt32 minimum lookup and the same unsigned conversion.
        case Encoding.uns:
        case Encoding.bcd:
        case Encoding.bcdu:
        {
          UInt32 unsMin;
          if (!LimitUtil.Instance.GetMinValue(iConversion, out unsMin))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(unsMin, out mCalculatedStream);
          break;
        }

        case Encoding.uns64:
        case Encoding.bcd64:
        {
          UInt64 uns64Min;
          if (!LimitUtil.Instance.GetMinValue(iConversion, out uns64Min))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(uns64Min, out mCalculatedStream);
          break;
        }

        // sgn64 always converts with width 64 rather than BitLength.
        case Encoding.sgn64:
        {
          Int64 sgn64Min;
          if (!LimitUtil.Instance.GetMinValue(iConversion, out sgn64Min))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(sgn64Min, out mCalculatedStream, 64);
          break;
        }

        // The smallest text atom starts as one zero byte, or two for ucs2. AdaptCodedByteStream
        // below then gives it the atom's byte length.
        case Encoding.asc:
        case Encoding.utf8:
          mCalculatedStream = new CodedByteStream();
          mCalculatedStream.Append(0x00);
          mLastConvWorked = true;
          break;

        case Encoding.ucs2:
          mCalculatedStream = new CodedByteStream();
          mCalculatedStream.Append(0x00);
          mCalculatedStream.Append(0x00);
          mLastConvWorked = true;

          break;

        default:
          return;
      }

      if (mLastConvWorked)
      {
        // Bits are rounded up to whole bytes; for example, BitLength 12 gives (12 + 7) / 8 = 2
        // bytes. AdaptCodedByteStream then brings the stream to that length.
        int neededByteLength = (iConversion.BitLength + 7) / 8;
        ByteStreamUtil.AdaptCodedByteStream(ref mCalculatedStream, neededByteLength);
      }
    }

    /// <summary>
    /// When padding is allowed, this reports success without building a stream. Otherwise the
    /// terminator takes 2 bytes for ucs2 and 1 byte for any other encoding. If the minimum length
    /// leaves no room for content, success is likewise reported without a stream.
    /// </summary>
    private void GetMinStream(IConversionFieldTerminated iConversion)
    {
      if (iConversion.IsPaddingAllowed)
      {
        mLastConvWorked = true;
        return;
      }

      int mbl = iConversion.MinBitLength;
      int mbyl = (mbl + 7) / 8;
      int termSymbolByteLength = iConversion.RawEncoding == Encoding.ucs2 ? 2 : 1;

      // Example: MinBitLength 8 in asc gives 1 byte, equal to the 1-byte terminator, so there is
      // no content to build.
      if (mbyl <= termSymbolByteLength)
      {
        mLastConvWorked = true;
        return;
      }

      // first get the byte stream without termination symbol
      GetMinStreamField(iConversion);
      if (mLastConvWorked)
      {
        // All bytes except the terminator bytes are kept; for example, MinBitLength 40 in asc
        // builds 5 bytes and crops from offset 0 to length 4. The guard above makes the built
        // length exceed termSymbolByteLength, so the error path below is reached only when
        // GetMinStreamField fails.
        int byteStreamLength = mCalculatedStream.Length;
        if (byteStreamLength > termSymbolByteLength)
        {
          mLastConvWorked = true;
          mCalculatedStream.Crop(0, byteStreamLength - termSymbolByteLength);
          return;
        }
      }

      mLastConvWorked = false;
      Trace.TraceError("Minimum length computation error");
    }

    /// <summary>
    /// A no-size-info field has no terminator or lead size, so its minimum stream is the filled
    /// field content itself. A minimum length of zero yields success with no stream.
    /// </summary>
    private void GetMinStream(IConversionFieldNoSizeInfo iConversion)
    {
      int mbl = iConversion.MinBitLength;

      // here the minLength is always valid
      mLastConvWorked = true;
      if (mbl == 0)
      {
        return;
      }

      GetMinStreamField(iConversion);
    }

    /// <summary>
    /// The lead size occupies the first (LeadSizeBits + 7) / 8 bytes. Only the remaining bytes of
    /// the minimum length are returned as content, and a length that fits within the lead size
    /// yields success with no stream.
    /// </summary>
    private void GetMinStream(IConversionFieldLeadSize iConversion)
    {
      int mbl = iConversion.MinBitLength;
      int mbyl = (mbl + 7) / 8;
      int leadSizeByteLength = (iConversion.LeadSizeBits + 7) / 8;

      if (mbyl <= leadSizeByteLength)
      {
        mLastConvWorked = true;
        return;
      }

      // first get the byte stream that will be used as field content
      GetMinStreamField(iConversion);
      if (mLastConvWorked)
      {
        int byteStreamLength = mCalculatedStream.Length;
        if (byteStreamLength > leadSizeByteLength)
        {
          // The lead-size bytes are dropped from the front; for example, MinBitLength 48 with
          // LeadSizeBits 16 builds 6 bytes and crops from offset 2 with count 4. The flag is
          // already true here, so it is not set again.
          mCalculatedStream.Crop(leadSizeByteLength, byteStreamLength - leadSizeByteLength);
          return;
        }
      }

      mLastConvWorked = false;
      Trace.TraceError("Minimum length computation error");
    }

    /// <summary>
    /// Builds the minimum content of (MinBitLength + 7) / 8 bytes, filled according to the
    /// encoding, and stores it as the current stream. A zero length returns before touching either
    /// field, so the caller's flag value stands.
    /// </summary>
    private void GetMinStreamField(IConversionField iConversion)
    {
      int mbl = iConversion.MinBitLength;

      // here the minLength is always valid
      if (mbl == 0)
      {
        return;
      }

      Encoding encoding = iConversion.RawEncoding;

      int mblb = (mbl + 7) / 8;
      byte[] data = new byte[mblb];

      switch (encoding)
      {
        case Encoding.none:
        case Encoding.uns:
        case Encoding.bcd:
        case Encoding.bcdu:
        case Encoding.uns64:
        case Encoding.bcd64:
          {
            ByteArrUtil.SetBytes(data, 0);
            break;
          }

        case Encoding.asc:
        case Encoding.utf8:
          {
            IConversionFieldTerminated iConversionFieldTerminated = iConversion as IConversionFieldTerminated;
            byte spaceFill = 0x00;
            // With a termination symbol of 0, a zero fill would equal the terminator, so ASCII
            // space (32) is used as the filler instead. Any other field type or terminator value
            // keeps the zero fill.
            if (iConversionFieldTerminated != null && iConversionFieldTerminated.TerminationSymbol == 0)
            {
              spaceFill = 32;
            }

            ByteArrUtil.SetBytes(data, spaceFill);
            break;
          }

        case Encoding.ucs2:
          {
            IConversionFieldTerminated iConversionFieldTerminated = iConversion as IConversionFieldTerminated;
            // The same rule applies to ucs2, with SetBytesWithUShort writing the 16-bit value
            // 0x2000 as the filler.
            if (iConversionFieldTerminated != null && iConversionFieldTerminated.TerminationSymbol == 0)
            {
              ByteArrUtil.SetBytesWithUShort(data, 0x2000);
            }
            else
            {
              ByteArrUtil.SetBytes(data, 0);
            }
            break;
          }

        // Encodings outside this list, such as the floating and signed ones, are reported through
        // Trace and fail the visit.
        default:
          Trace.TraceError("Encoding {0} not supported for field types", EnumMapper.GetEncoding(encoding));
          mLastConvWorked = false;
          return;
      }

      mLastConvWorked = true;
      mCalculatedStream = new CodedByteStream(data, data.Length);
    }

    /// <summary>
    /// Mirrors the minimum atom path: floating encodings use MaxValue, integer encodings get their
    /// maximum from LimitUtil, and the stream is then sized to the atom's byte length.
    /// </summary>
    private void GetMaxStream(IConversionAtom conversion)
    {
      Encoding encoding = conversion.RawEncoding;
      mLastConvWorked = false;
      
      switch (encoding)
      {
        case Encoding.dbl:
          mLastConvWorked = ByteStreamUtil.Convert(Double.MaxValue, out mCalculatedStream);
          break;

        case Encoding.fp:
          mLastConvWorked = ByteStreamUtil.Convert(Single.MaxValue, out mCalculatedStream);
          break;

        case Encoding.sgn:
        {
          Int32 sgnMax;
          if (!LimitUtil.Instance.GetMaxValue(conversion, out sgnMax))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(sgnMax, out mCalculatedStream, conversion.BitLength);
          break;
        }

        case Encoding.sgn1c:
        {
          Int32 sgn1cMax;
          if (!LimitUtil.Instance.GetMaxValue(conversion, out sgn1cMax))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert1C(sgn1cMax, out mCalculatedStream, conversion.BitLength);
          break;
        }

        case Encoding.sgnSm:
        {
          Int32 sgnSmMax;
          if (!LimitUtil.Instance.GetMaxValue(conversion, out sgnSmMax))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.ConvertSM(sgnSmMax, out mCalculatedStream, conversion.BitLength);
          break;
        }

        case Encoding.uns:
        {
          UInt32 unsMax;
          if (!LimitUtil.Instance.GetMaxValue(conversion, out unsMax))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(unsMax, out mCalculatedStream);
          break;
        }

        // bcd and bcd64 use GetMaxValueBCD, and bcdu uses GetMaxValueBCDU. In the minimum path, by
        // contrast, all three share GetMinValue with uns.
        case Encoding.bcd:
        {
          UInt32 bcdMax;
          if (!LimitUtil.Instance.GetMaxValueBCD(conversion, out bcdMax))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(bcdMax, out mCalculatedStream);
          break;
        }

        case Encoding.bcdu:
        {
          UInt32 bcduMax;
          if (!LimitUtil.Instance.GetMaxValueBCDU(conversion, out bcduMax))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(bcduMax, out mCalculatedStream);
          break;
        }

        case Encoding.uns64:
        {
          UInt64 uns64Max;
          if (!LimitUtil.Instance.GetMaxValue(conversion, out uns64Max))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(uns64Max, out mCalculatedStream);
          break;
        }

        case Encoding.bcd64:
        {
          UInt64 bcd64Max;
          if (!LimitUtil.Instance.GetMaxValueBCD(conversion, out bcd64Max))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(bcd64Max, out mCalculatedStream);
          break;
        }

        // As in the minimum path, sgn64 is written with width 64.
        case Encoding.sgn64:
        {
          long sgn64Max;
          if (!LimitUtil.Instance.GetMaxValue(conversion, out sgn64Max))
          {
            return;
          }

          mLastConvWorked = ByteStreamUtil.Convert(sgn64Max, out mCalculatedStream, 64);
          break;
        }

        // The largest text atom is 0xFF in every byte of its length.
        case Encoding.asc:
        case Encoding.utf8:
        case Encoding.ucs2:
          mCalculatedStream = new CodedByteStream((conversion.BitLength + 7) / 8, 0xFF);
          mLastConvWorked = true;
          break;

        default:
          return;
      }

      if (mLastConvWorked)
      {
        int neededByteLength = (conversion.BitLength + 7) / 8;
        ByteStreamUtil.AdaptCodedByteStream(ref mCalculatedStream, neededByteLength);
      }
    }

    /// <summary>
    /// When the termination may be omitted, the terminator takes no room and the whole maximum
    /// length is content. Otherwise it takes 2 bytes for ucs2 and 1 byte for any other encoding.
    /// </summary>
    private void GetMaxStream(IConversionFieldTerminated conversion)
    {
      int mbl = conversion.MaxBitLength;
      int mbyl = (mbl + 7) / 8;
      int termSymbolByteLength;
      if (!conversion.MayOmitTermination)
      {
        termSymbolByteLength = conversion.RawEncoding == Encoding.ucs2 ? 2 : 1;
      }
      else
      {
        termSymbolByteLength = 0;
      }

      // Example: MaxBitLength 0 with an omittable terminator gives 0 <= 0, so success is reported
      // with no stream.
      if (mbyl <= termSymbolByteLength)
      {
        mLastConvWorked = true;
        return;
      }
      
      // first get the byte stream without termination symbol
      GetMaxStreamField(conversion);
      if (mLastConvWorked)
      {
        // With no room reserved for a terminator, the built stream is already the result.
        if (termSymbolByteLength == 0)
        {
          return;
        }

        int byteStreamLength = mCalculatedStream.Length;
        if (byteStreamLength > termSymbolByteLength)
        {
          // Example: MaxBitLength 64 in ucs2 builds 8 bytes of 0xFF and crops from offset 0 to
          // length 6, leaving 2 bytes for the terminator.
          mCalculatedStream.Crop(0, byteStreamLength - termSymbolByteLength);
          return;
        }
      }

      mLastConvWorked = false;
      Trace.TraceError("Maximum length computation error");
    }

    /// <summary>
    /// The maximum for a no-size-info field is the filled content itself; a zero length succeeds
    /// with no stream.
    /// </summary>
    private void GetMaxStream(IConversionFieldNoSizeInfo conversion)
    {
      int mbl = conversion.MaxBitLength;

      // here the maxLength is always valid
      mLastConvWorked = true;
      if (mbl == 0)
      {
        return;
      }

      GetMaxStreamField(conversion);
    }

    /// <summary>
    /// Uses the same layout as the minimum lead-size case, but with MaxBitLength. The first
    /// (LeadSizeBits + 7) / 8 bytes are cropped off the filled content.
    /// </summary>
    private void GetMaxStream(IConversionFieldLeadSize conversion)
    {
      int mbl = conversion.MaxBitLength;
      int mbyl = (mbl + 7) / 8;
      int leadSizeByteLength = (conversion.LeadSizeBits + 7) / 8;

      if (mbyl <= leadSizeByteLength)
      {
        mLastConvWorked = true;
        return;
      }

      // first get the byte stream that will be used as field content
      GetMaxStreamField(conversion);
      if (mLastConvWorked)
      {
        int byteStreamLength = mCalculatedStream.Length;
        if (byteStreamLength > leadSizeByteLength)
        {
          mCalculatedStream.Crop(leadSizeByteLength, byteStreamLength - leadSizeByteLength);
          return;
        }
      }

      mLastConvWorked = false;
      Trace.TraceError("Maximum length computation error");
    }

    /// <summary>
    /// Builds (MaxBitLength + 7) / 8 bytes using the largest fill byte for each encoding. A zero
    /// length returns without changing the stream or the flag.
    /// </summary>
    private void GetMaxStreamField(IConversionField iConversion)
    {
      int mbl = iConversion.MaxBitLength;

      // here the maxLength is always valid
      if (mbl == 0)
      {
        return;
      }

      Encoding encoding = iConversion.RawEncoding;

      int mblb = (mbl + 7) / 8;
      byte[] data = new byte[mblb];

      switch (encoding)
      {
        case Encoding.none:
        case Encoding.uns:
        case Encoding.uns64:
          {
            ByteArrUtil.SetBytes(data, 0xFF);
            break;
          }

        // 0x99 sets both nibbles of each byte to 9.
        case Encoding.bcd:
        case Encoding.bcd64:
          {
            ByteArrUtil.SetBytes(data, 0x99);
            break;
          }

        // bcdu bytes get 0x09, which puts 9 in the low nibble only.
        case Encoding.bcdu:
          {
            ByteArrUtil.SetBytes(data, 0x09);
            break;
          }

        // Text fields get 0xFF in every byte, as text atoms do in GetMaxStream.
        case Encoding.asc:
        case Encoding.utf8:
          {
            ByteArrUtil.SetBytes(data, 0xFF);
            break;
          }

        case Encoding.ucs2:
          {
            ByteArrUtil.SetBytes(data, 0xFF);
            break;
          }

        default:
          Trace.TraceError("Encoding {0} not supported for field types", EnumMapper.GetEncoding(encoding));
          mLastConvWorked = false;
          return;
      }

      mLastConvWorked = true;
      mCalculatedStream = new CodedByteStream(data, data.Length);
    }
    #endregion

    #region Member Variables
    /// <summary>
    /// Holds the result of the last Visit; each path that builds a stream replaces it with a new
    /// one.
    /// </summary>
    private CodedByteStream mCalculatedStream;
    /// <summary>
    /// Holds the direction chosen in the constructor: true for minimum, false for maximum.
    /// </summary>
    private readonly bool mCalcMinStream;
    /// <summary>
    /// Records whether the last Visit succeeded; GetResult returns it as allOk.
    /// </summary>
    private bool mLastConvWorked;
    #endregion
  }
}
