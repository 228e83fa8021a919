/*
 * Builds, once, a lookup of all-ones limits by bit length: Map[n] is 2^n - 1 for n from 0 to 64.
 * For example, Map[3] is 7 and Map[64] is UInt64.MaxValue. Get creates the single instance lazily
 * with double-checked locking on mLock.
 */
namespace Vector.Conversions.Utils
{
  using System;
  using System.Collections.Generic;

  using ByteStreams;

  /// <summary>
  /// This class contains the map of possible Limits (like 001111) for a given length,
  /// i.e. the map contains the elements 0, 1, 3, 7, 15, 31, ...
  /// </summary>
  internal class LimitValueMap
  {
    private LimitValueMap()
    {
      CreateValueMap();
    }

    public static LimitValueMap Get
    {
      get
      {
        if (mInstance == null)
        {
          lock (mLock)
          {
            if (mInstance == null)
            {
              mInstance = new LimitValueMap();
            }
          }
        }

        return mInstance;
      }
    }

    internal List<UInt64> Map { get; private set; }

    #region Member Functions
    private void CreateValueMap()
    {
      // The list is seeded with 65 zero entries so that indexes 0 to 64 can be assigned. Shifting
      // UInt64.MaxValue right once per step down ends with Map[0] = 0.
      Map = new List<UInt64>(new UInt64[65]);

      UInt64 limit = UInt64.MaxValue;

      for (int bitLength = 64; bitLength >= 0; bitLength--)
      {
        Map[bitLength] = limit;

        limit = limit >> 1;
      }
    }
    #endregion

    #region Variables
    private static volatile LimitValueMap mInstance;
    private static readonly object mLock = new object();
    #endregion
  }
}
