/*
 * Converts between coded byte streams and physical or symbolic values, and between coded and raw
 * byte streams. Each typed method creates a GetCodedHelper or GetPhysHelper for its type and
 * passes the conversion itself to it. Valid coded ranges, valid physical ranges and range
 * exclusions are created on first use and filled through the Add methods. An optional symbolic
 * cache sits in front of the coded-to-symbolic path; once the cache is sealed, a miss is reported
 * as an undefined range instead of being computed. ConversionAtom adds a fixed bit length, a bit
 * mask and byte-order reversal for the raw layout. ConversionAtomTextTable maps texts to intervals
 * for the symbolic-to-coded direction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Vector.Conversions.ByteStreams;
using Vector.Conversions.Intervals;

using Vector.Conversions.Utils;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// Core class to handle conversions
    /// </summary>
    public abstract class Conversion : IConversion
    {
        #region " Construction "

        /// <summary>
        /// Starts with no path or description, display format n, no raw or physical encoding and
        /// high-low byte order; the PhysicalEncoding setter stores none unchanged.
        /// </summary>
        public Conversion()
        {
            OriginalPath = null;
            DisplayFormat = DisplayFormat.n;
            RawEncoding = Encoding.none;
            PhysicalEncoding = Encoding.none;
            IsByteOrderHighLow = true;
            Description = null;
        }


        #endregion

        #region " Lazy initializers "

        /// <summary>
        /// Creates the coded-range tree only when none exists, so calling it again keeps the ranges
        /// already added.
        /// </summary>
        public void ReserveCodedRanges (int nbrOfCodedRanges)
        {
            if(ValidCodedRanges == null)
                ValidCodedRanges = new I2PIntervalTree();
        }

        /// <summary>
        /// The count is used as the list's initial capacity; an existing list is kept with its
        /// entries.
        /// </summary>
        public void ReservePhysRanges(int nbrOfCodedRanges)
        {
            if (ValidPhysRanges == null)
                ValidPhysRanges = new List<IP2IInterval>(nbrOfCodedRanges);
        }

        /// <summary>
        /// Same pattern as ReserveCodedRanges, applied to the exclusion tree.
        /// </summary>
        public void ReserveRangeExclusions(int nbrOfCodedRanges)
        {
            if (RangeExclusions == null)
                RangeExclusions = new I2PIntervalTree();
        }

        /// <summary>
        /// A null interval is dropped without error; the tree is created on first use, so callers
        /// need not reserve it first.
        /// </summary>
        public void Add(II2PInterval interval)
        {
            if (interval == null)
                return;
            if (ValidCodedRanges == null)
                ValidCodedRanges = new I2PIntervalTree();
            ValidCodedRanges.Add (interval);
        }

        /// <summary>
        /// Physical ranges are kept in insertion order in a list, while the coded ranges go into an
        /// interval tree.
        /// </summary>
        public void Add(IP2IInterval interval)
        {
            if (interval == null)
                return;
            if (ValidPhysRanges == null)
                ValidPhysRanges = new List<IP2IInterval>();
            ValidPhysRanges.Add(interval);
        }

        /// <summary>
        /// GetCodedInternal checks these exclusions when it encodes a text-table entry; a null
        /// interval is ignored.
        /// </summary>
        public void AddRangeExclusion(II2PInterval interval)
        {
            if (interval == null)
                return;
            if (RangeExclusions == null)
                RangeExclusions = new I2PIntervalTree();
            RangeExclusions.Add(interval);
        }

        #endregion

        #region " ISymbolicCache " 

        /// <summary>
        /// Only creates the cache; entries come later from CacheResult, either ahead of time or as
        /// GetSymbolicValue_T computes results.
        /// </summary>
        public void EnableCache()
        {
            if (mSymbolicCache == null)
                mSymbolicCache = new SymbolicCache();
        }

        /// <summary>
        /// Marks the cache complete, so that ReturnCachedValue turns a lookup miss into an
        /// UndefinedRange error instead of a fresh computation. EnableCache or CacheResult must run
        /// first; otherwise the field is null and this throws a NullReferenceException.
        /// </summary>
        public void SealCache()
        {
            mSymbolicCache.IsPreComputed = true;
        }

        /// <summary>
        /// Creates the cache on demand, so precomputed entries can be added without calling
        /// EnableCache first.
        /// </summary>
        public void CacheResult(CodedByteStream coded, SymbolicResult symbolicResult)
        {
            if (mSymbolicCache == null)
                mSymbolicCache = new SymbolicCache();
            mSymbolicCache.Add(coded, symbolicResult);
        }

        #endregion

        #region " IConversion " 

        public string Qualifier
        {
            get;
            set;
        }

        public string Name 
        { 
            get; 
            set; 
        }

        public string OriginalPath
        {
            get;
            set;
        }

        public ConversionType ConversionType
        {
            get;
            set;
        }

        /// <summary>
        /// When false, ConversionAtom reverses its raw bytes, and ConversionFieldLeadSize swaps the
        /// bytes of UCS-2 text.
        /// </summary>
        public bool IsByteOrderHighLow
        {
            get;
            set;
        }

        /// <summary>
        /// Length handling is left to subclasses: ConversionAtom ties the minimum and maximum to
        /// BitLength, while ConversionField keeps them separate.
        /// </summary>
        public abstract int BitLength { get; set; }

        public abstract int MinBitLength { get; set; }

        public abstract int MaxBitLength { get; set; }

        public IUnit Unit 
        { 
            get; 
            set; 
        }

        public string Description 
        { 
            get; 
            set; 
        }

        public DisplayFormat DisplayFormat
        {
            get;
            set;
        }

        public Encoding RawEncoding
        {
            get;
            set;
        }

        /// <summary>
        /// The setter folds the BCD encodings into unsigned ones: bcd or bcdu is stored as uns, and
        /// bcd64 as uns64. Reading the property therefore never returns these three values. Every
        /// other encoding is stored as given.
        /// </summary>
        public Encoding PhysicalEncoding
        {
            get
            {
                return mPhysicalEncoding; 
            }
            set
            {
                switch(value)
                {
                    case Encoding.bcd:
                    case Encoding.bcdu:
                        mPhysicalEncoding = Encoding.uns;
                        break;

                    case Encoding.bcd64:
                        mPhysicalEncoding = Encoding.uns64;
                        break;

                    default:
                        mPhysicalEncoding = value;
                        break;
                }
            }
        }

        /// <summary>
        /// ConversionAtom and ConversionFieldLeadSize pass themselves to the visitor;
        /// ConversionField's version does nothing.
        /// </summary>
        public abstract void Accept(IConversionVisitor visitor);

        /// <summary>
        /// Pads the symbolic text in place before encoding. It is called by the GetCodedByteStream
        /// overload that takes a padding char.
        /// </summary>
        public abstract void PadCodedWithChar(char paddingChar, ref string symbolicString);

        #endregion

        #region " Validities ranges " 

        /// <summary>
        /// The setters are private, so these collections are created only by the Reserve and Add
        /// methods and stay null until one of those runs.
        /// </summary>
        public I2PIntervalTree ValidCodedRanges
        {
            get;
            private set;
        }

        public List<IP2IInterval> ValidPhysRanges
        {
            get;
            private set;
        }

        public I2PIntervalTree RangeExclusions
        {
            get;
            private set;
        }

        /// <summary>
        /// The base version ignores the text and records only the coded interval;
        /// ConversionAtomTextTable overrides it to also map the text to the interval.
        /// </summary>
        public virtual void Add (string text, II2PInterval interval)
        {
            Add(interval);
        }
        #endregion

        #region " IConversionField " 

        /// <summary>
        /// These As* properties return null here and return this in the matching subclass, so
        /// callers can test for a kind of conversion without a cast.
        /// </summary>
        public virtual IConversionField AsField
        {
            get { return null; }
        }

        public virtual IConversionAtom AsAtom
        {
            get { return null; }
        }

        public virtual IConversionFieldLeadSize AsLeadSize
        {
            get { return null; }
        }

        public virtual IConversionFieldLengthKey AsLengthKey
        {
            get { return null; }
        }

        public virtual IConversionFieldNoSizeInfo AsNoSizeInfo
        {
            get { return null; }
        }

        public virtual IConversionFieldTerminated AsTerminated
        {
            get { return null; }
        }

        #endregion
        
        #region " IConversionGetValue conformance " 



        /// <summary>
        /// Gets a symbolic value from a byte stream.
        /// </summary>
        /// <param name="coded">The byte array input</param>
        /// <param name="symb">The string output containing a symbolic value</param>
        /// <param name="convResult">The result of the operation</param>
        /// <param name="interval"></param>
        /// <returns>false if the operation has failed</returns>
        public bool GetSymbolicValue(CodedByteStream coded, out string symb, out ConvResult convResult, out IInterval interval)
        {
            // Goes through the symbolic cache when one exists; see GetSymbolicValue_T.
            return GetSymbolicValue_T(coded, out symb, out convResult, out interval);
        }
        public bool GetSymbolicValue(CodedByteStream coded, out string symb, out ConvResult convResult)
        {
            // Overloads without an interval call the full form and discard the interval through a
            // dummy local.
            IInterval _;
            return GetSymbolicValue(coded, out symb, out convResult, out _);
        }

        public virtual bool GetCodedByteStream(string symbolic, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            // Virtual so that ConversionAtomTextTable can resolve texts from its table first. The
            // three-argument and padding string overloads both call this form, so padding and text
            // lookup work together.
            GetCodedHelper<string> gch = new GetCodedHelper<string>(this);
            return gch.GetCodedByteStream(symbolic, out stream, out convResult, out interval);
        }


        public virtual bool GetCodedByteStream(string symbolic, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(symbolic, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(string symbolic, char paddingChar, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            // A padding char of 0 means no padding. Padding changes only the local copy of
            // symbolic, so the caller's string is left as it was.
            if(paddingChar == 0)
                return GetCodedByteStream(symbolic, out stream, out convResult, out interval);
            // For example, for a lead-size ASCII field with MinBitLength 64 and LeadSizeBits 8,
            // padding "AB" with '0' gives "AB00000" (7 characters) before encoding.
            PadCodedWithChar(paddingChar, ref symbolic);
            return GetCodedByteStream(symbolic, out stream, out convResult, out interval);
        }
        
        public bool GetCodedByteStream(string symbolic, char paddingChar, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(symbolic, paddingChar, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(uint value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            // The numeric overloads are not virtual, so numeric inputs never reach the text table
            // of ConversionAtomTextTable; each call creates its own helper instance.
            GetCodedHelper<uint> gch = new GetCodedHelper<uint>(this);
            return gch.GetCodedByteStream(value, out stream, out convResult, out interval);
        }
        public bool GetCodedByteStream(uint value, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(value, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(ulong value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            GetCodedHelper<ulong> gch = new GetCodedHelper<ulong>(this);
            return gch.GetCodedByteStream(value, out stream, out convResult, out interval);
        }
        public bool GetCodedByteStream(ulong value, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(value, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(long value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            GetCodedHelper<long> gch = new GetCodedHelper<long>(this);
            return gch.GetCodedByteStream(value, out stream, out convResult, out interval);
        }
        public bool GetCodedByteStream(long value, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(value, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(int value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            GetCodedHelper<int> gch = new GetCodedHelper<int>(this);
            return gch.GetCodedByteStream(value, out stream, out convResult, out interval);
        }
        public bool GetCodedByteStream(int value, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(value, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(float value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            GetCodedHelper<float> gch = new GetCodedHelper<float>(this);
            return gch.GetCodedByteStream(value, out stream, out convResult, out interval);
        }
        public bool GetCodedByteStream(float value, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(value, out stream, out convResult, out _);
        }

        public bool GetCodedByteStream(double value, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            GetCodedHelper<double> gch = new GetCodedHelper<double>(this);
            return gch.GetCodedByteStream(value, out stream, out convResult, out interval);
        }
        public bool GetCodedByteStream(double value, out CodedByteStream stream, out ConvResult convResult)
        {
            IInterval _;
            return GetCodedByteStream(value, out stream, out convResult, out _);
        }

        #endregion

        #region " IConversionGetPhysicalValue complement " 

        #region Get Physical values

        /// <summary>
        /// Gets a uint value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult, out IInterval interval)
        {
            // Every typed physical read goes through GetPhysicalValue_T, which rejects an empty
            // stream before the helper runs.
            return GetPhysicalValue_T<uint>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
        {
            IInterval _;
            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        /// <summary>
        /// Gets a int value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult, out IInterval interval)
        {
            return GetPhysicalValue_T<int>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
        {
            IInterval _;
            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        /// <summary>
        /// Gets a ulong value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult, out IInterval interval)
        {
            return GetPhysicalValue_T<ulong>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
        {
            IInterval _;
            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        /// <summary>
        /// Gets a long value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult, out IInterval interval)
        {
            return GetPhysicalValue_T<long>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
        {
            IInterval _;

            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        /// <summary>
        /// Gets a float value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult, out IInterval interval)
        {
            return GetPhysicalValue_T<float>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
        {
            IInterval _;

            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        /// <summary>
        /// Gets a double value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult, out IInterval interval)
        {
            return GetPhysicalValue_T<double>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
        {
            IInterval _;

            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        /// <summary>
        /// Gets a string value from a byte stream.
        /// </summary>
        /// <param name="coded">The input byte array</param>
        /// <param name="value">The output Physical value</param>
        /// <param name="interval"></param>
        /// <param name="convResult">The result of the operation</param>
        /// <returns>false if the operation has failed</returns>
        public bool GetPhysicalValue(CodedByteStream coded, out string value, out ConvResult convResult, out IInterval interval)
        {
            // Unlike GetSymbolicValue, this string read never consults the symbolic cache,
            // although both use GetPhysHelper<string>.
            return GetPhysicalValue_T<string>(coded, out value, out convResult, out interval);
        }
        public bool GetPhysicalValue(CodedByteStream coded, out string value, out ConvResult convResult)
        {
            IInterval _;

            return GetPhysicalValue(coded, out value, out convResult, out _);
        }

        #endregion

        /// <summary>
        /// For the unsigned encodings tested below, a field goes through its symbolic text, and any
        /// other conversion is read as a uint and printed in decimal. Every other encoding returns
        /// the symbolic text as it is.
        /// </summary>
        public bool GetPhysicalStringForOdx(CodedByteStream coded, out string phys, out ConvResult convResult, out IInterval interval)
        {
            // phys is set to empty first, so it stays empty on each failed return.
            phys = string.Empty;
            string intermString;
            if (this.PhysicalEncoding.Equals(Encoding.uns) ||
                this.PhysicalEncoding.Equals(Encoding.bcd) ||
                this.PhysicalEncoding.Equals(Encoding.bcdu))
            {
                uint uvalue;
                // AsField is non-null for ConversionField subclasses, so variable-length fields
                // take the symbolic route here.
                if (this.AsField != null)
                {
                    if (!GetSymbolicValue_T(coded, out intermString, out convResult, out interval))
                        return false;
                    // The symbolic text is parsed back into a byte stream so that it can be
                    // printed in the ShortNoX output format.
                    var cbs = new CodedByteStream(intermString);
                    phys = cbs.ToString(OutputFormat.ShortNoX);
                }
                else
                {
                    // This read goes through GetPhysicalValue_T, so an empty stream fails here
                    // with IncorrectInputFormat.
                    if (!GetPhysicalValue_T<uint>(coded, out uvalue, out convResult, out interval))
                        return false;
                    // Invariant culture keeps the decimal output the same on every machine.
                    phys = uvalue.ToString(CultureInfo.InvariantCulture);
                }
            }
            else
            {
                // This goes through the cached symbolic path, so the text and result may come from
                // the cache.
                if (!GetSymbolicValue_T(coded, out intermString, out convResult, out interval))
                    return false;
                phys = intermString;
            }
            return true;
        }
        public bool GetPhysicalStringForOdx(CodedByteStream coded, out string value, out ConvResult convResult)
        {
            IInterval _;

            return GetPhysicalStringForOdx(coded, out value, out convResult, out _);
        }
        #endregion

        #region " IConversionGetRaw conformance " 

        /// <summary>
        /// The base has no raw form: it returns false with a null stream and a null result.
        /// ConversionAtom and ConversionFieldLeadSize override it.
        /// </summary>
        public virtual bool GetRawByteStream(CodedByteStream coded, out RawByteStream stream, out ConvResult convResult)
        {
            stream = null;
            convResult = null;
            return false;
        }

        public abstract bool GetCodedByteStream(RawByteStream rawStream, out CodedByteStream stream, out ConvResult convResult);

        #endregion

        #region " IConversion protected members " 

        /// <summary>
        /// An empty stream fails at once with IncorrectInputFormat / ByteStreamProcessingFailure,
        /// default(T) as the value and a null interval; otherwise a new GetPhysHelper&lt;T&gt; does
        /// the conversion.
        /// </summary>
        private bool GetPhysicalValue_T<T> (CodedByteStream coded, out T value, out ConvResult convResult, out IInterval interval)
        {
            if(coded.Length == 0)
            {
                value = default(T);
                interval = null;
                return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.ByteStreamProcessingFailure);
            }

            var gch = new GetPhysHelper<T>(this);
            return gch.GetPhysicalValue(coded, out value, out convResult, out interval);
        }

        /// <summary>
        /// A stored result is returned as it is. A miss on a sealed cache becomes an UndefinedRange
        /// error. Any other miss is computed and, if a cache exists, stored with its result and
        /// interval, failures included, so the same input is computed only once.
        /// </summary>
        private bool GetSymbolicValue_T(CodedByteStream coded, out string symb, out ConvResult convResult, out IInterval interval)
        {
            SymbolicResult symbolicResult = null;
            if(mSymbolicCache != null)
            {
                symbolicResult = mSymbolicCache.Get(coded);
                string cachedValue;
                if (ReturnCachedValue(symbolicResult, out cachedValue, out convResult, out interval))
                {
                    symb = cachedValue;
                    // A hit succeeds only if the stored result has no ConvResult or one at
                    // Level.Ok. A sealed-cache miss has a null symbolicResult, so it returns false
                    // with empty text. A hit whose stored result holds an error returns false but
                    // still hands back the cached text.
                    return (symbolicResult != null && (symbolicResult.ConvResult == null || symbolicResult.ConvResult.Level == Level.Ok));
                }
            }
            var gch = new GetPhysHelper<string>(this);
            bool returnValue;
            if(mSymbolicCache != null)
            {
                returnValue = gch.GetPhysicalValue(coded, out symb, out convResult, out interval);
                // The result is stored even when the conversion failed, so later calls return the
                // same failure straight from the cache.
                var result = new SymbolicResult(symb) {ConvResult = convResult, Interval = interval};

                CacheResult(coded, result);
            }
            else
            {
                returnValue = gch.GetPhysicalValue(coded, out symb, out convResult, out interval);
                // Without a cache, a failed conversion yields empty text.
                if(!returnValue)
                    symb = string.Empty;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns true when the caller should take the outputs as final: on a hit, or on a miss in
        /// a sealed cache, where it reports UndefinedRange / NoIntervalDefined. False means the
        /// value must be computed. It expects mSymbolicCache to be non-null.
        /// </summary>
        private bool ReturnCachedValue(SymbolicResult result, out string symb, out ConvResult convResult, out IInterval interval)
        {
            // The outputs are preset so that both miss paths leave empty text and a null interval.
            symb = string.Empty;
            interval = null;
            if(result != null)
            {
                symb = result.SymbolicValue;
                convResult = result.ConvResult;
                interval = result.Interval;
                return true;
            }
            
            if(mSymbolicCache.IsPreComputed)
            {
                InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.NoIntervalDefined);
                return true;
            }
            
            convResult = null;
            return false;
        }

        #endregion

        #region " Member variables "
	    /// <summary>
	    /// Null until EnableCache or CacheResult runs; shared by every symbolic read of this
	    /// conversion.
	    /// </summary>
	    protected SymbolicCache mSymbolicCache;	
        /// <summary>
        /// Backing field for ConversionAtom.BitLength; the BitMask setter and ApplyBitMask read it.
        /// </summary>
        protected int mBitLength;
        /// <summary>
        /// Holds the value after the setter's BCD folding.
        /// </summary>
        private Encoding mPhysicalEncoding;
        
        #endregion
    }

    /// <summary>
    /// This class implements IConversionAtom specific behaviors
    /// </summary>
    public class ConversionAtom : Conversion, IConversionAtom
    {
        public override void Accept(IConversionVisitor visitor)
        {
            visitor.Visit(this);
        }
        /// <summary>
        /// Assigning 0 to BitMask returns from the setter at once, so the field keeps its default
        /// 0, which ApplyBitMask treats as no mask. Precision starts at -1.
        /// </summary>
        public ConversionAtom()
        {
            mBitLength = 0;
            Precision = -1;
            BitMask = 0;
            ApplyBitMaskInSynthesis = false;
        }
        /// <summary>
        /// Atoms are not padded, so the padding overload encodes their text unchanged.
        /// </summary>
        public override void PadCodedWithChar(char paddingChar, ref string symbolicString)
        {
            
        }

        public override int BitLength
        {
            get
            {
                return mBitLength;
            }
            set
            {
                // Caps the length at 524288 bits (65536 bytes) and makes the minimum and maximum
                // equal, since an atom has a fixed length. Set BitLength before BitMask, because
                // the BitMask setter tests the mask against this length.
                mBitLength = (value > 524288) ? 524288 : value;
                MinBitLength = BitLength;
                MaxBitLength = BitLength;
            }
        }

        public override int MinBitLength { get; set; }

        public override int MaxBitLength { get; set; }

        #region [IConversionGetRaw conformance]

        public override bool GetRawByteStream(CodedByteStream coded, out RawByteStream stream, out ConvResult convResult)
        {
            // The mask and the raw format check work on the high-low layout; the bytes of a
            // low-high atom are reversed after them.
            stream = new RawByteStream(coded.GetBytes);
            bool result = true;
            convResult = null;

            // When the mask can't be applied (stream longer than 8 bytes or bit length over 64),
            // success is returned without running the raw format check.
            if (!ApplyBitMaskInSynthesis || ApplyBitMask(stream))
            {
                var formatCheckerRaw = new FormatCheckerRaw(this);
                result = formatCheckerRaw.Check(stream, out convResult);
            }

            // The reversal runs after the check, even when the check failed, so the returned
            // stream is in the target byte order either way.
            if(!IsByteOrderHighLow)
                stream.Reverse();

            return result;
        }

        /// <summary>
        /// Applies BitMask to a stream in the high-low layout. Returns false, leaving the stream
        /// unchanged, when a mask is set but the stream is longer than 8 bytes or the bit length
        /// is over 64.
        /// </summary>
        private bool ApplyBitMask(ByteStream stream)
        {
            // A mask of 0 leaves nothing to mask, and this counts as success.
            if (mBitMask == 0)
                return true;
            int len=stream.Length;
            if (len > 8) // BitMask logic can only be done on 64 bits'wide raw
                return false;
            if (mBitLength > 64) // max 64 bits (specification of bitLength)
                return false;
            byte[] raw = stream.GetBytes;
            int rawIndex = len - 1;
            // Each byte is shifted to its place in a 64-bit big-endian word, masked and shifted
            // back. For example, bytes AB CD with mask 0x0FF0: 0xAB00 & 0x0FF0 = 0x0B00 gives 0B,
            // and 0xCD & 0x0FF0 = 0xC0 gives C0, so the stream becomes 0B C0. Mask bits above
            // len*8 have no effect.
            for (int i = 0; i < len; i++)
            {
                ulong tmp = (ulong)raw[i] << (rawIndex * 8);
                raw[i] = (byte)((tmp & mBitMask) >> (rawIndex * 8));
                rawIndex--;
            }
            // The bytes are written back explicitly, so the result holds whether or not GetBytes
            // returns a copy.
            stream.SetBytes(raw,len);
            return true;
        }

        #endregion

        #region [IConversionGetCoded conformance] 

        public override bool GetCodedByteStream(RawByteStream raw, out CodedByteStream stream, out ConvResult convResult)
        {
            stream = new CodedByteStream(raw.GetBytes, raw.Length);
            // The order is reversed here to undo the reversal done in GetRawByteStream; the mask
            // is then always applied, on the high-low layout.
            if(!IsByteOrderHighLow)
                stream.Reverse();
            // This masks whatever the value of ApplyBitMaskInSynthesis. Its false return is not
            // checked, so a stream over 8 bytes, or an atom over 64 bits, comes back unmasked.
            ApplyBitMask(stream);

            // No format check runs in this direction, so it reports success with a null result.
            convResult = null;
            return true;
        }

        #endregion

        #region [IConversionGetIConversionAtom conformance] 

        public override IConversionAtom AsAtom { get { return this; } }

        #endregion
        #region [IConversionAtom conformance, specific to the class] 

        /// <summary>
        /// A value of 0 is ignored; the mask is set to 0 if it keeps
        /// every bit of the BitLength range
        /// </summary>
        public ulong BitMask
        {
            get
            {
                return mBitMask;
            }
            set
            {
                // Because 0 is ignored, a set mask can only be cleared by assigning one that
                // covers the whole BitLength range.
                if(value == 0) return;
                // Test whether the value given in parameter covers all bits of the BitLength range
                ulong tmp = value | (mBitLength < 64 ? ((ulong)0xFFFFFFFFFFFFFFFF) << mBitLength : 0); 
                // Example with BitLength 8: 0xFF OR 0xFFFFFFFFFFFFFF00 is all ones, so the mask is
                // stored as 0; 0x0F gives ...FF0F, so 0x0F is kept. With BitLength 64 or more
                // nothing is ORed in, because a 64-bit shift of a ulong would wrap to a shift of
                // 0; then only an all-ones value is dropped.
                mBitMask = (tmp != 0xFFFFFFFFFFFFFFFF) ? value : 0;
            }
        }
        
        public int Precision
        {
            get;
            set;
        }

        /// <summary>
        /// When true, GetRawByteStream masks before its format check; GetCodedByteStream masks
        /// either way.
        /// </summary>
        public bool ApplyBitMaskInSynthesis
        {
            get;
            set;
        }

        public RoundBehavior RoundBehavior
        {
            get; set;
        }

        #endregion
        #region [Member Variables] 

        private ulong mBitMask;

        #endregion
    }

    /// <summary>
    /// Extends ConversionAtom with a text table
    /// </summary>
    public class ConversionAtomTextTable : ConversionAtom
    {
        #region [Protected members override from Conversion] 
        /// <summary>
        /// The first interval given for a text wins: a repeated text keeps its first mapping, but
        /// every interval is still added to the coded ranges. A null text makes the dictionary
        /// throw ArgumentNullException.
        /// </summary>
        public override void Add (string text, II2PInterval interval)
        {
            if (mTextMap == null)
                mTextMap = new Dictionary<string, II2PInterval>();
            if (!mTextMap.ContainsKey(text))
                mTextMap.Add(text, interval);
            Add (interval);
        }
        #endregion

        #region [Public members override from ConversionAtom] 

        /// <summary>
        /// Only string input reaches the table. The base's padding and three-argument string
        /// overloads call this override.
        /// </summary>
        public override bool GetCodedByteStream(string ipSymb, out CodedByteStream oStream, out ConvResult opConvResult, out IInterval opInterval)
        {
            return GetCodedInternal(ipSymb, out oStream, out opConvResult, out opInterval);
        }

        #endregion

        #region [Private members] 

        private bool GetCodedInternal(string symb, out CodedByteStream stream, out ConvResult convResult, out IInterval interval)
        {
            // A text that is not in the table, or whose interval yields no coded value, falls
            // through to the base helper. Once the table exists, a null symb makes ContainsKey
            // throw.
            if(mTextMap != null && mTextMap.ContainsKey(symb))
            {
                II2PInterval iInterval = mTextMap[symb];
                CodedByteStream value = GetInverseValue (iInterval);
                if(value != null)
                {
                    stream = value;
                    interval = iInterval;
                    // Exclusions are checked only when some exist. A match fails with the
                    // checker's result, with stream and interval already set to the table value.
                    if(RangeExclusions != null)
                    {
                        var fi = FormatChecker.Get;
                        if (fi.IsInRangeExclusion(this, stream, out convResult))
                            return false;
                    }
                    convResult = null;
                    return true;
                }
            }
            return base.GetCodedByteStream(symb, out stream, out convResult, out interval);
        }

        /// <summary>
        /// Prefers the interval's InverseValue, then its LowerLimit; if both are null, the caller
        /// falls back to the generic conversion.
        /// </summary>
        private static CodedByteStream GetInverseValue (II2PInterval iInterval)
        {
            CodedByteStream value = iInterval.InverseValue;
            if(value != null)
                return value;
            value = iInterval.LowerLimit;
            if(value != null)
                return value;
            
            return null;
        }

        #endregion

        /// <summary>
        /// Created on the first Add with a text; while it is null, the table lookup is skipped.
        /// </summary>
        private Dictionary<string, II2PInterval> mTextMap;

    }
}
