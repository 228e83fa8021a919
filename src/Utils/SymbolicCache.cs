using System.Collections.Generic;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Intervals;
using Vector.Conversions.Conversions;

namespace Vector.Conversions.Utils
{
  /// <summary>
  /// This class represents a cache for symbolic results. It stores results witch depend
  /// only on the conversiion and not on the parameters.
  /// 
  /// For instance the interval, the text, the bit range are pure by conversion. The physical
  /// is only pure if a possibly existing parameter is the invalid parameter, because the physical
  /// value may be valid for some datatypes also with other parameters.
  /// </summary>
  public class SymbolicCache
  {
    #region Construction & Destruction
    /// <summary>
    /// Constructor
    /// </summary>
    public SymbolicCache()
    {
      mCache = new Dictionary<CodedByteStream, SymbolicResult>();
      IsPreComputed = false;
    }
    #endregion

    /// <summary>
    /// Not read or written by this class; the flag is set and read by its users.
    /// </summary>
    public bool IsPreComputed { get; set; }

    #region Access
    /// <summary>
    /// Returns null when the cache is empty or the key is absent. Keys compare by CodedByteStream's
    /// Equals and GetHashCode.
    /// </summary>
    public SymbolicResult Get(CodedByteStream data)
    {
      if (mCache == null)
      {
        return null;
      }

      if (mCache.Count == 0)
      {
        return null;
      }

      if (!mCache.ContainsKey(data))
      {
        return null;
      }

      return mCache[data];
    }

    /// <summary>
    /// The first result stored for a key wins; later adds for the same key are ignored.
    /// </summary>
    public void Add(CodedByteStream data, SymbolicResult result)
    {
      if (mCache.ContainsKey(data))
      {
        return;
      }

      mCache.Add(data, result);
    }
    #endregion

    #region Member Variables
    private Dictionary<CodedByteStream, SymbolicResult> mCache;
    #endregion
  }
}
