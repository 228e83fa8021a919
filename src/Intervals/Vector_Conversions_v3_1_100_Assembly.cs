/*
 * Converts between coded byte streams and physical values for one interval of a conversion, in two
 * variants. I2PIntervalComputation runs the interval's compu methods. Decoding fills a ValueCoded
 * from the stream and turns it into a ValuePhys. Encoding goes the other way, then trims the bytes
 * and checks them against the interval limits and range exclusions. I2PIntervalDtc maps one
 * trouble code number and its text onto the interval's LowerLimit stream without computing
 * anything, and lazily derives SPN, SAE and failure-type data from that number and stream. Both
 * report to a visitor through Accept as their own interface type, and every conversion returns a
 * bool together with a ConvResult.
 */
namespace Vector.Conversions.Intervals {
    /// <summary>
    /// Holds two compu methods, and either may be null. If both are null, the private encoder and
    /// decoder trace an error and fail with convResult left null.
    /// </summary>
    public class I2PIntervalComputation:I2PInterval, II2PIntervalComputation, II2PInterval, Vector.Conversions.Intervals.IInterval {
        /// <summary>
        /// Conversion is assigned again after being passed to the base constructor. The compu
        /// methods are stored as given, with no null check.
        /// </summary>
        public I2PIntervalComputation(Vector.Conversions.Conversions.IConversion conversion, Vector.Conversions.CompuMethods.ICompuMethod internal2Phys, Vector.Conversions.CompuMethods.ICompuMethod phys2Internal) : base(conversion) {
            Conversion = conversion;
            Internal2Phys = internal2Phys;
            Phys2Internal = phys2Internal;
        }
        public Vector.Conversions.CompuMethods.ICompuMethod Internal2Phys { get; private set; }
        public Vector.Conversions.CompuMethods.ICompuMethod Phys2Internal { get; private set; }
        /// <summary>
        /// Copy constructor that takes the source's conversion and compu method references, so both
        /// intervals use the same compu method instances.
        /// </summary>
        public I2PIntervalComputation(Vector.Conversions.Intervals.I2PIntervalComputation i2PIntervalComputation) : base(i2PIntervalComputation.Conversion) {
            Conversion = i2PIntervalComputation.Conversion;
            Internal2Phys = i2PIntervalComputation.Internal2Phys;
            Phys2Internal = i2PIntervalComputation.Phys2Internal;
        }
        /// <summary>
        /// The cast to II2PIntervalComputation makes the visitor's overload for computed intervals
        /// the one that is called.
        /// </summary>
        public override void Accept(Vector.Conversions.Intervals.IIntervalVisitor visitor) {
            visitor.Visit((II2PIntervalComputation)this);
        }
        /// <summary>
        /// Unlike the numeric overloads, this text overload skips the atom check, so non-atomic
        /// conversions can still be decoded to text. The decoded ValuePhys formats itself, and symb
        /// stays null on any failure.
        /// </summary>
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out string symb, out Vector.Conversions.Conversions.ConvResult convResult) {
            symb = null;
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            // The decoder starts from a ValuePhys, and this cast expects the value to still be one
            // after the compu method has run.
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).ToString(out symb, out convResult);
        }
        /// <summary>
        /// This overload and the five numeric ones below follow one pattern. They reject non-atomic
        /// conversions with DatatypeNotNumeric, decode through the private worker, and then ask
        /// ValuePhys for the requested type, which can also fail and fill convResult. The out value
        /// stays zero on every failure.
        /// </summary>
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out uint value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = 0u;
            Vector.Conversions.Conversions.IConversionAtom atom = Conversion as Vector.Conversions.Conversions.IConversionAtom;
            if (!CheckIfAtom(atom, out convResult)) {
                return false;
            }
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).Get(out value, out convResult);
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out int value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = 0;
            Vector.Conversions.Conversions.IConversionAtom atom = Conversion as Vector.Conversions.Conversions.IConversionAtom;
            if (!CheckIfAtom(atom, out convResult)) {
                return false;
            }
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).Get(out value, out convResult);
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out ulong value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = 0ul;
            Vector.Conversions.Conversions.IConversionAtom atom = Conversion as Vector.Conversions.Conversions.IConversionAtom;
            if (!CheckIfAtom(atom, out convResult)) {
                return false;
            }
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).Get(out value, out convResult);
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out long value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = 0L;
            Vector.Conversions.Conversions.IConversionAtom atom = Conversion as Vector.Conversions.Conversions.IConversionAtom;
            if (!CheckIfAtom(atom, out convResult)) {
                return false;
            }
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).Get(out value, out convResult);
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out float value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = 0f;
            Vector.Conversions.Conversions.IConversionAtom atom = Conversion as Vector.Conversions.Conversions.IConversionAtom;
            if (!CheckIfAtom(atom, out convResult)) {
                return false;
            }
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).Get(out value, out convResult);
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out double value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = 0d;
            Vector.Conversions.Conversions.IConversionAtom atom = Conversion as Vector.Conversions.Conversions.IConversionAtom;
            if (!CheckIfAtom(atom, out convResult)) {
                return false;
            }
            Vector.Conversions.Conversions.IValue physValue;
            if (!GetPhysicalValue(coded, out physValue, out convResult)) {
                return false;
            }
            return ((Vector.Conversions.Conversions.ValuePhys)physValue).Get(out value, out convResult);
        }
        /// <summary>
        /// When InverseValue is set, it is returned for any input string and convResult stays null.
        /// Otherwise the text is parsed into a ValuePhys and passed to the shared encoder.
        /// </summary>
        public override bool GetCodedByteStream(string value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            convResult = null;
            if (InverseValue != null) {
                coded = InverseValue;
                return true;
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            if (!physValue.FromSymb(value, out convResult)) {
                coded = null;
                // FromSymb can fail without setting a result. A generic ComputationFailed error is
                // filled in so the caller still receives a reason.
                if (convResult == null) {
                    Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
                }
                return false;
            }
            return GetCodedByteStream(physValue, out coded, out convResult);
        }
        /// <summary>
        /// This encoder and the five numeric ones below refuse conversions that have an AsField or
        /// a zero BitLength before doing any work. In that case coded is null and the
        /// InternalUtils.Error result is returned.
        /// </summary>
        public override bool GetCodedByteStream(uint value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            if (Conversion.AsField != null || Conversion.BitLength == 0) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            // Set takes convResult by ref, so convResult is first set to a valid result. The &&
            // means encoding runs only when Set succeeded.
            Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }
        public override bool GetCodedByteStream(ulong value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            if (Conversion.AsField != null || Conversion.BitLength == 0) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }
        public override bool GetCodedByteStream(long value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            if (Conversion.AsField != null || Conversion.BitLength == 0) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }
        public override bool GetCodedByteStream(int value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            if (Conversion.AsField != null || Conversion.BitLength == 0) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }
        public override bool GetCodedByteStream(float value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            if (Conversion.AsField != null || Conversion.BitLength == 0) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }
        public override bool GetCodedByteStream(double value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            if (Conversion.AsField != null || Conversion.BitLength == 0) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            Vector.Conversions.Conversions.ValuePhys physValue = PreparePhysValue(Conversion);
            Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
            return physValue.Set(value, ref convResult) && GetCodedByteStream(physValue, out coded, out convResult);
        }
        /// <summary>
        /// Shared encoder. Phys2Internal is preferred and Internal2Phys is the fallback, which is
        /// the reverse of the decoder's order. After the compu method runs, the coded value is
        /// turned into bytes, trimmed for the conversion, and checked against limits and range
        /// exclusions. Each step overwrites convResult, so on failure the result belongs to the
        /// step that failed.
        /// </summary>
        private bool GetCodedByteStream(Vector.Conversions.Conversions.ValuePhys physValue, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            convResult = null;
            if (Internal2Phys == null && Phys2Internal == null) {
                System.Diagnostics.Trace.TraceError("CompuMethod was not defined!");
                return false;
            }
            // PrepareCodedValue also sets physValue.Precision for floating-point atoms, so it must
            // run before the compu method reads physValue.
            Vector.Conversions.Conversions.IValue codedValue = PrepareCodedValue(Conversion, physValue);
            if (Phys2Internal != null) {
                if (!Phys2Internal.Phys2Coded(physValue, ref codedValue, out convResult)) {
                    return false;
                }
            } else {
                System.Diagnostics.Trace.WriteLineIf(Internal2Phys == null, "I2PIntervalComputation.GetCodedByteStream: Internal2Phys is null.");
                if (Internal2Phys == null || !Internal2Phys.Phys2Coded(physValue, ref codedValue, out convResult)) {
                    return false;
                }
            }
            // A division by zero from the compu method is not final when the interval has a lower
            // limit. ValidValueFinder searches for a coded stream instead, and its outcome is
            // returned directly, skipping the trimming and limit checks below. Without a
            // LowerLimit the method returns false with the DivisionByZero result.
            if (convResult != null && convResult.Validity == Vector.Conversions.Conversions.Validity.DivisionByZero) {
                if (LowerLimit == null) {
                    return false;
                }
                Vector.Conversions.Utils.ValidValueFinder finder = new Vector.Conversions.Utils.ValidValueFinder();
                return finder.FindValue(Conversion, this, out coded, out convResult);
            }
            // The rounding flag is read now because ToCoded, trimming and the limit checks all
            // replace convResult.
            bool wasRounded = convResult != null && convResult.ValidityDetail == Vector.Conversions.Conversions.ValidityDetail.ResultWasRounded;
            if (!((Vector.Conversions.Conversions.ValueCoded)codedValue).ToCoded(out coded, out convResult)) {
                return false;
            }
            if (!Vector.Conversions.Utils.StreamConversion.DoTrimByteStream(Conversion, ref coded, out convResult)) {
                return false;
            }
            if (!IsInLimits(coded, out convResult)) {
                return false;
            }
            // IsInRangeExclusion returns true when the stream lies in an excluded range, so
            // encoding then fails with the result it set.
            if (Vector.Conversions.Utils.FormatChecker.Get.IsInRangeExclusion(Conversion, coded, out convResult)) {
                return false;
            }
            // Clears any result left by the checks so that plain success returns a null
            // convResult.
            convResult = null;
            // A rounded value leaves the finished stream in coded but returns false. convResult is
            // then valid-level with detail ResultWasRounded, which lets callers tell rounding
            // apart from errors by inspecting it.
            if (wasRounded) {
                Vector.Conversions.Utils.InternalUtils.ResultValid(out convResult);
                convResult.ValidityDetail = Vector.Conversions.Conversions.ValidityDetail.ResultWasRounded;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Shared decoder. It parses the stream into a ValueCoded sized by the conversion's raw
        /// encoding and BitLength, then runs Internal2Phys, falling back to Phys2Internal only when
        /// Internal2Phys is null. physValue is created before the coded value so that
        /// PrepareCodedValue can set its precision.
        /// </summary>
        private bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.IValue physValue, out Vector.Conversions.Conversions.ConvResult convResult) {
            physValue = null;
            convResult = null;
            if (Internal2Phys == null && Phys2Internal == null) {
                System.Diagnostics.Trace.TraceError("CompuMethod was not defined!");
                return false;
            }
            physValue = PreparePhysValue(Conversion);
            Vector.Conversions.Conversions.ValueCoded codedValue = PrepareCodedValue(Conversion, physValue);
            if (!codedValue.FromCoded(coded, out convResult)) {
                return false;
            }
            if (Internal2Phys != null) {
                if (!Internal2Phys.Coded2Phys(codedValue, ref physValue, out convResult)) {
                    return false;
                }
            } else if (!Phys2Internal.Coded2Phys(codedValue, ref physValue, out convResult)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds an empty physical value from the conversion's physical encoding and display
        /// format. Non-atomic conversions get the default RoundBehavior and are marked through the
        /// second constructor argument, which is true exactly when the conversion is not an atom.
        /// </summary>
        private static Vector.Conversions.Conversions.ValuePhys PreparePhysValue(Vector.Conversions.Conversions.IConversion conversion) {
            Vector.Conversions.Conversions.IConversionAtom atom = conversion as Vector.Conversions.Conversions.IConversionAtom;
            Vector.Conversions.Conversions.Encoding physicalEncoding = conversion.PhysicalEncoding;
            Vector.Conversions.Conversions.DisplayFormat displayFormat = conversion.DisplayFormat;
            Vector.Conversions.Conversions.RoundBehavior roundBehavior = atom != null ? atom.RoundBehavior : default(Vector.Conversions.Conversions.RoundBehavior);
            return new Vector.Conversions.Conversions.ValuePhys(physicalEncoding, atom == null, roundBehavior, displayFormat);
        }
        /// <summary>
        /// Besides creating the coded value from the raw encoding, RoundBehavior and BitLength,
        /// this has a side effect. For atoms whose physical encoding is dbl or fp, the passed
        /// physValue takes the atom's Precision; other encodings leave its precision unchanged.
        /// </summary>
        private static Vector.Conversions.Conversions.ValueCoded PrepareCodedValue(Vector.Conversions.Conversions.IConversion conversion, Vector.Conversions.Conversions.IValue physValue) {
            Vector.Conversions.Conversions.Encoding physicalEncoding = conversion.PhysicalEncoding;
            Vector.Conversions.Conversions.Encoding rawEncoding = conversion.RawEncoding;
            Vector.Conversions.Conversions.IConversionAtom atom = conversion as Vector.Conversions.Conversions.IConversionAtom;
            Vector.Conversions.Conversions.RoundBehavior roundBehavior = atom != null ? atom.RoundBehavior : default(Vector.Conversions.Conversions.RoundBehavior);
            if (atom != null) {
                if (physicalEncoding == Vector.Conversions.Conversions.Encoding.dbl || physicalEncoding == Vector.Conversions.Conversions.Encoding.fp) {
                    physValue.Precision = atom.Precision;
                }
            }
            return new Vector.Conversions.Conversions.ValueCoded(rawEncoding, atom == null, roundBehavior, conversion.BitLength);
        }
        /// <summary>
        /// Returns true with a null result for an atom. For null it builds a DatatypeNotNumeric
        /// error and returns whatever InternalUtils.Error returns.
        /// </summary>
        private bool CheckIfAtom(Vector.Conversions.Conversions.IConversionAtom atom, out Vector.Conversions.Conversions.ConvResult convResult) {
            if (atom != null) {
                convResult = null;
                return true;
            }
            return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.IncorrectInputFormat, Vector.Conversions.Conversions.ValidityDetail.DatatypeNotNumeric);
        }
    }
    /// <summary>
    /// Fixed mapping. Every GetPhysicalValue overload ignores the coded stream and returns
    /// DtcNumber or MappedText with a null result, so the caller must already have matched this
    /// interval to the stream.
    /// </summary>
    public class I2PIntervalDtc:I2PInterval, II2PIntervalDtc, II2PInterval, Vector.Conversions.Intervals.IInterval {
        /// <summary>
        /// Cache for SPNCode, where zero means not yet computed. A DTC whose SPN converts to zero
        /// is therefore converted again on every read.
        /// </summary>
        private uint mSPNNumber;
        /// <summary>
        /// Cache for SAECode, where null means not yet computed.
        /// </summary>
        private string mSAECode;
        /// <summary>
        /// Filled from DtcInfoItemFactory on the first read of DtcInfoItemCollection that finds a
        /// factory.
        /// </summary>
        private System.Collections.Generic.List<Vector.Conversions.Intervals.IDtcInfoItem> mDtcInfoItems;
        /// <summary>
        /// Unlike I2PIntervalComputation, Conversion is left to the base constructor.
        /// FailureTypeInfo and the factory start unset and are assigned later through their
        /// setters.
        /// </summary>
        public I2PIntervalDtc(Vector.Conversions.Conversions.IConversion conversion, uint dtcNumber, string mappedText) : base(conversion) {
            DtcNumber = dtcNumber;
            MappedText = mappedText;
        }
        /// <summary>
        /// Failure-type support means only that FailureTypeInfo is present. The two text properties
        /// below return empty strings when it is absent.
        /// </summary>
        public bool SupportsFailureTypeByte {
            get { return FailureTypeInfo != null; }
        }
        public string MappedText { get; private set; }
        public string CorrectiveAction { get; set; }
        public string FailureTypeText {
            get {
                if (FailureTypeInfo == null) {
                    return string.Empty;
                }
                return FailureTypeInfo.FTBText;
            }
        }
        public string ErrorText {
            get {
                if (FailureTypeInfo == null) {
                    return string.Empty;
                }
                return FailureTypeInfo.ErrorText;
            }
        }
        public uint DtcNumber { get; private set; }
        public uint SPNCode {
            get {
                if (mSPNNumber == 0u) {
                    mSPNNumber = Vector.Conversions.Utils.DTCAndSPNConversionHelper.DTC2SPN(DtcNumber);
                }
                return mSPNNumber;
            }
        }
        public string SAECode {
            get {
                // The SAE string is built from both DtcNumber and the conversion's BitLength on
                // the first read, then cached.
                if (mSAECode == null) {
                    int bitLength = Conversion.BitLength;
                    mSAECode = Vector.Conversions.Utils.DTCAndSPNConversionHelper.DTC2SAEString(DtcNumber, bitLength);
                }
                return mSAECode;
            }
        }
        /// <summary>
        /// Can only be set from outside, and is read only by DtcInfoItemCollection.
        /// </summary>
        public Vector.Conversions.Intervals.IDtcInfoItemFactory DtcInfoItemFactory { private get; set; }
        public Vector.Conversions.Intervals.FailureTypeInfo FailureTypeInfo { get; set; }
        public System.Collections.Generic.List<Vector.Conversions.Intervals.IDtcInfoItem> DtcInfoItemCollection {
            get {
                // With no factory the collection stays null. Once a non-null list has been loaded,
                // setting another factory does not reload it.
                if (mDtcInfoItems == null && DtcInfoItemFactory != null) {
                    DtcInfoItemFactory.GetDtcInfoItems(out mDtcInfoItems);
                }
                return mDtcInfoItems;
            }
        }
        /// <summary>
        /// Returns null when there is no FailureTypeInfo. If no category bytes are stored yet and
        /// LowerLimit has at least three bytes, a CodedByteStream is built from LowerLimit, cropped
        /// with Crop(0, 2), and stored on FailureTypeInfo for later reads. A LowerLimit shorter
        /// than three bytes leaves it null.
        /// </summary>
        public Vector.Conversions.ByteStreams.CodedByteStream FailureCategoryBytes {
            get {
                if (FailureTypeInfo == null) {
                    return null;
                }
                if (FailureTypeInfo.FailureCategoryBytes == null && LowerLimit != null && LowerLimit.Length >= 3) {
                    FailureTypeInfo.FailureCategoryBytes = new Vector.Conversions.ByteStreams.CodedByteStream((Vector.Conversions.ByteStreams.ByteStream)LowerLimit);
                    FailureTypeInfo.FailureCategoryBytes.Crop(0, 2);
                }
                return FailureTypeInfo.FailureCategoryBytes;
            }
        }
        /// <summary>
        /// Prefers a stored FailureTypeByte. Otherwise it takes LowerLimit[2] when LowerLimit has
        /// at least three bytes and stores it, so for a LowerLimit of bytes A B C the result is C.
        /// It returns false with zero when FailureTypeInfo is absent or no byte can be found.
        /// </summary>
        public bool TryGetFailureTypeByte(out byte failureTypeByte) {
            failureTypeByte = 0;
            if (FailureTypeInfo == null) {
                return false;
            }
            if (!FailureTypeInfo.FailureTypeByte.HasValue && LowerLimit != null && LowerLimit.Length >= 3) {
                FailureTypeInfo.FailureTypeByte = LowerLimit[2];
            }
            if (!FailureTypeInfo.FailureTypeByte.HasValue) {
                return false;
            }
            failureTypeByte = FailureTypeInfo.FailureTypeByte.Value;
            return true;
        }
        public override void Accept(Vector.Conversions.Intervals.IIntervalVisitor visitor) {
            visitor.Visit((II2PIntervalDtc)this);
        }
        /// <summary>
        /// The interval's text is its physical value for any coded input.
        /// </summary>
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out string symb, out Vector.Conversions.Conversions.ConvResult convResult) {
            symb = MappedText;
            convResult = null;
            return true;
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out uint value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = DtcNumber;
            convResult = null;
            return true;
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out int value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = (int)DtcNumber;
            convResult = null;
            return true;
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out ulong value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = DtcNumber;
            convResult = null;
            return true;
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out long value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = DtcNumber;
            convResult = null;
            return true;
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out float value, out Vector.Conversions.Conversions.ConvResult convResult) {
            // float keeps 24 bits of mantissa, so a DtcNumber above 16777216 can come back as a
            // nearby value rather than the exact number.
            value = DtcNumber;
            convResult = null;
            return true;
        }
        public override bool GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out double value, out Vector.Conversions.Conversions.ConvResult convResult) {
            value = DtcNumber;
            convResult = null;
            return true;
        }
        /// <summary>
        /// Null or empty text fails with UndefinedRange. Otherwise the text matches when it equals
        /// MappedText or the failure-type ErrorText, or when StringUtil.Convert turns it into a
        /// number equal to DtcNumber.
        /// </summary>
        public override bool GetCodedByteStream(string value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            convResult = null;
            if (string.IsNullOrEmpty(value)) {
                return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.UndefinedRange, Vector.Conversions.Conversions.ValidityDetail.ComputationFailed);
            }
            // Without FailureTypeInfo, errorText is empty and cannot match, because empty input
            // was already rejected.
            string errorText = FailureTypeInfo != null ? FailureTypeInfo.ErrorText : string.Empty;
            bool matches = value == MappedText || value == errorText;
            uint number;
            if (!matches && Vector.Conversions.Utils.StringUtil.Convert(value, out number) && number == DtcNumber) {
                matches = true;
            }
            // A match returns LowerLimit itself as the coded stream. A match without a LowerLimit
            // returns false with a DatatypeNotTextual error. A non-match returns false with
            // convResult still null.
            if (matches) {
                if (LowerLimit != null) {
                    coded = LowerLimit;
                } else {
                    return Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.UndefinedRange, Vector.Conversions.Conversions.ValidityDetail.DatatypeNotTextual);
                }
            }
            return matches;
        }
        /// <summary>
        /// Every numeric encoder widens its argument to double and shares one comparison.
        /// </summary>
        public override bool GetCodedByteStream(uint value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            return GetCodedByteStreamForNumber(value, out coded, out convResult);
        }
        public override bool GetCodedByteStream(ulong value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            return GetCodedByteStreamForNumber(value, out coded, out convResult);
        }
        public override bool GetCodedByteStream(long value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            return GetCodedByteStreamForNumber(value, out coded, out convResult);
        }
        public override bool GetCodedByteStream(int value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            return GetCodedByteStreamForNumber(value, out coded, out convResult);
        }
        public override bool GetCodedByteStream(float value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            return GetCodedByteStreamForNumber(value, out coded, out convResult);
        }
        public override bool GetCodedByteStream(double value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            return GetCodedByteStreamForNumber(value, out coded, out convResult);
        }
        /// <summary>
        /// A value matches when it is within 1e-10 of DtcNumber, so 4660.0 matches DtcNumber 4660
        /// while 4660.5 does not. The outcome mirrors the string encoder: LowerLimit on a match, a
        /// DatatypeNotTextual error when LowerLimit is missing, and false with a null result
        /// otherwise.
        /// </summary>
        private bool GetCodedByteStreamForNumber(double value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult) {
            coded = null;
            convResult = null;
            bool found = false;
            if (System.Math.Abs(value - DtcNumber) < 1e-10) {
                if (LowerLimit != null) {
                    coded = LowerLimit;
                    found = true;
                } else {
                    Vector.Conversions.Utils.InternalUtils.Error(out convResult, Vector.Conversions.Conversions.Level.Error, Vector.Conversions.Conversions.Validity.UndefinedRange, Vector.Conversions.Conversions.ValidityDetail.DatatypeNotTextual);
                }
            }
            return found;
        }
    }
}
