using System;
using System.Linq;
using System.Threading;

using Vector.Conversions.Conversions;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Intervals;

namespace Vector.Conversions.Utils
{
  public class FormatChecker : IFormatChecker
  {
    private static readonly Object mLock = new Object();
    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static volatile FormatChecker mInstance = null;

    private FormatChecker()
    {
    }

    /// <summary>
    /// Access singleton instance.
    /// </summary>
    /// <returns>Singleton instance.</returns>
    public static FormatChecker Get
    {
      get
      {
        // thread safety:
        // another thread might slip through the first check and will be blocked in the lock
        // after entering the lock, we check for instance==null again. Therefore, we need either
        // a volatile instance or the full barrier Thread.MemoryBarrier before the second check.
        if (null == mInstance)
        {
          // Double-checked locking; the volatile field makes the second check see a fully
          // constructed instance.
          lock (mLock)
          {
            if (null == mInstance)
            {
              mInstance = new FormatChecker();
            }
          }
        }
        return mInstance;
      }
    }

    public bool CheckRawStream(IConversion conversion, RawByteStream raw, out ConvResult convResult)
    {
      // A fresh checker per call keeps per-check state off the shared singleton, so concurrent
      // calls do not share results.
      FormatCheckerRaw checker = new FormatCheckerRaw(conversion);
      // The checker reads the high-low layout, so a low-high atom's stream is checked as a
      // reversed copy; the caller's stream stays as it is.
      if (conversion.AsAtom != null && !conversion.IsByteOrderHighLow)
      {
        raw = new RawByteStream(raw);
        raw.Reverse();
      }
      return checker.Check(raw, out convResult);
    }

    public bool CheckCodedStream(IConversion conversion, CodedByteStream coded, out ConvResult convResult)
    {
      FormatCheckerCoded checker = new FormatCheckerCoded(conversion);
      return checker.Check(coded, out convResult);
    }

    public bool IsInRangeExclusion(IConversion conversion, CodedByteStream coded, out ConvResult convResult)
    {
      I2PIntervalTree intervalTree = conversion.RangeExclusions;
      // FindInterval may set convResult; on a hit it is overwritten by the warning below.
      II2PInterval interval = LimitUtil.Instance.FindInterval(coded
                                                             ,intervalTree
                                                             ,out convResult);
      if (interval != null)
      {
        II2PIntervalExclusion intervalEx = interval as II2PIntervalExclusion;
        // The generic range-exclusion warning is set first so that an interval without exclusion
        // details still reports it.
        InternalUtils.Error(out convResult, Level.Warning, Validity.Undefined, ValidityDetail.ValueInRangeExclusion);
        if (intervalEx != null)
        {
          convResult.AssignedText = intervalEx.AssignedText;
          convResult.Validity = intervalEx.Validity;
        }
        // A hit counts as an exclusion even when the interval is not an II2PIntervalExclusion.
        return true;
      }
      return false;
    }

    // validates that the string consists of hexadecimal characters exclusively
    public bool IsValidHexString(string bytesAsText, bool blanksSupported, bool hexPrefixSupported)
    {
      bool valid = false;

      if (false == string.IsNullOrEmpty(bytesAsText))
      {
        int strLen = bytesAsText.Length;

        // Fewer than two characters cannot form one byte; null or empty text is also invalid.
        if (strLen < 2)
        {
          // must at least contain one byte
          return false;
        }

        string allowedChars;
        if (blanksSupported && (hexPrefixSupported != false))
        {
          allowedChars = "0123456789abcdefABCDEFx ";
        }
        else if (blanksSupported)
        {
          allowedChars = "0123456789abcdefABCDEF ";
        }
        else if (hexPrefixSupported)
        {
          allowedChars = "0123456789abcdefABCDEFx";
        }
        else
        {
          allowedChars = "0123456789abcdefABCDEF";
        }

        // Only the set of characters is checked, not their order, count or pairing.
        valid = !bytesAsText.Except(allowedChars).Any();
      }

      return valid;
    }

  }
}
