/*
 * Declares the contracts of a conversion layer that maps coded byte streams to physical numbers or
 * text and back, plus the enums that grade outcomes. An IConversion is described by its bit
 * lengths, byte order, encodings and unit, holds intervals added through its Add methods, and is
 * queried through GetSymbolicValue, GetPhysicalValue and GetCodedByteStream. Conversions and
 * intervals each take a visitor through Accept, and each visitor interface has one Visit overload
 * per concrete kind, so callers can branch on the kind without casts. Most queries return a
 * Boolean and report detail through an out ConvResult, and the Utils interfaces check streams,
 * compute limit streams and find the interval for a coded value.
 */
using System;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// Central conversion contract, identified through IQualified's Qualifier and Name. It keeps
    /// three interval collections: coded ranges and range exclusions, both stored as
    /// I2PIntervalTree, and physical ranges, stored as a List. Its As properties give typed views
    /// onto the atom and field sub-interfaces declared below.
    /// </summary>
    public interface IConversion : IQualified
    {
        /// <summary>
        /// Double-dispatch entry point: IConversionVisitor has one Visit overload for the atom and
        /// one for each of the four field kinds, so a caller reaches kind-specific code through
        /// this single call.
        /// </summary>
        void Accept(IConversionVisitor visitor);
        /// <summary>
        /// The string is passed by ref, so any padding replaces the caller's variable in place
        /// rather than coming back as a return value; the char matches the paddingChar taken by two
        /// GetCodedByteStream overloads.
        /// </summary>
        void PadCodedWithChar(char paddingChar, ref String symbolicString);
        String OriginalPath { get; set; }
        Vector.Conversions.Conversions.ConversionType ConversionType { get; set; }
        Boolean IsByteOrderHighLow { get; set; }
        Int32 BitLength { get; set; }
        Int32 MinBitLength { get; set; }
        Int32 MaxBitLength { get; set; }
        Vector.Conversions.Conversions.IUnit Unit { get; set; }
        String Description { get; set; }
        Vector.Conversions.Conversions.DisplayFormat DisplayFormat { get; set; }
        /// <summary>
        /// Raw and physical sides each carry their own Encoding, so the byte form and the value
        /// form of one conversion can differ in type.
        /// </summary>
        Vector.Conversions.Conversions.Encoding RawEncoding { get; set; }
        Vector.Conversions.Conversions.Encoding PhysicalEncoding { get; set; }
        /// <summary>
        /// Each Reserve method takes only an Int32 count for one of the three interval collections
        /// exposed below; the parameter has the same name in all three.
        /// </summary>
        void ReserveCodedRanges(Int32 nbrOfCodedRanges);
        void ReservePhysRanges(Int32 nbrOfCodedRanges);
        void ReserveRangeExclusions(Int32 nbrOfCodedRanges);
        /// <summary>
        /// The Add overloads are chosen by the static type of the interval: II2PInterval entries
        /// and IP2IInterval entries go through different overloads.
        /// </summary>
        void Add(Vector.Conversions.Intervals.II2PInterval interval);
        void Add(Vector.Conversions.Intervals.IP2IInterval interval);
        void Add(String text, Vector.Conversions.Intervals.II2PInterval interval);
        /// <summary>
        /// Needs its own name because its parameter type is the same as Add(II2PInterval); two
        /// overloads with one identical signature would not compile.
        /// </summary>
        void AddRangeExclusion(Vector.Conversions.Intervals.II2PInterval interval);
        void EnableCache();
        void SealCache();
        /// <summary>
        /// Pairs a coded stream with a SymbolicResult, which is the coded-to-symbolic direction
        /// that GetSymbolicValue computes.
        /// </summary>
        void CacheResult(Vector.Conversions.ByteStreams.CodedByteStream coded, Vector.Conversions.Utils.SymbolicResult symbolicResult);
        /// <summary>
        /// Read-only reference with no setter; the tree's contents change only through the Add
        /// methods or through the object itself. ILimitUtil.FindInterval takes a tree of this type
        /// to locate the interval for a coded stream.
        /// </summary>
        Vector.Conversions.Intervals.I2PIntervalTree ValidCodedRanges {
            get;
        }
        /// <summary>
        /// Exposed as a plain List, so anyone holding this reference can add or remove physical
        /// ranges directly, without going through Add(IP2IInterval).
        /// </summary>
        System.Collections.Generic.List<Vector.Conversions.Intervals.IP2IInterval> ValidPhysRanges {
            get;
        }
        /// <summary>
        /// Same tree type as ValidCodedRanges, so range exclusions are searched with the same
        /// coded-stream interval machinery.
        /// </summary>
        Vector.Conversions.Intervals.I2PIntervalTree RangeExclusions {
            get;
        }
        /// <summary>
        /// Each As property returns the conversion typed as one of the derived interfaces. The
        /// contract does not fix what an implementation returns when the object is not of that
        /// kind.
        /// </summary>
        Vector.Conversions.Conversions.IConversionField AsField {
            get;
        }
        Vector.Conversions.Conversions.IConversionAtom AsAtom {
            get;
        }
        Vector.Conversions.Conversions.IConversionFieldLeadSize AsLeadSize {
            get;
        }
        Vector.Conversions.Conversions.IConversionFieldLengthKey AsLengthKey {
            get;
        }
        Vector.Conversions.Conversions.IConversionFieldNoSizeInfo AsNoSizeInfo {
            get;
        }
        Vector.Conversions.Conversions.IConversionFieldTerminated AsTerminated {
            get;
        }
        /// <summary>
        /// Overloads come in pairs: one also returns through out the interval that handled the
        /// value, and the shorter one leaves that out. This pattern repeats for GetCodedByteStream
        /// and GetPhysicalValue.
        /// </summary>
        Boolean GetSymbolicValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out String symb, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetSymbolicValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out String symb, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Physical-to-coded direction for text input; the variants at 62 and 63 add a padding
        /// char.
        /// </summary>
        Boolean GetCodedByteStream(String symbolic, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(String symbolic, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(String symbolic, Char paddingChar, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(String symbolic, Char paddingChar, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Overload choice follows the argument's static type, so an int and a double that hold the
        /// same number reach different overloads. For example, a literal 5 selects the Int32 form
        /// and 5.0 selects the Double form.
        /// </summary>
        Boolean GetCodedByteStream(UInt32 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(UInt32 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(UInt64 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(UInt64 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Int64 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(Int64 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Int32 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(Int32 value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Single value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(Single value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Double value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetCodedByteStream(Double value, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Raw and coded streams convert in both directions through this method and
        /// GetRawByteStream. Neither returns an interval, unlike the physical-value overloads.
        /// </summary>
        Boolean GetCodedByteStream(Vector.Conversions.ByteStreams.RawByteStream raw, out Vector.Conversions.ByteStreams.CodedByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetRawByteStream(Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.ByteStreams.RawByteStream stream, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Mirror of the numeric GetCodedByteStream set, plus a String form at 90. Each out value
        /// must be assigned before a normal return, so callers always receive something even when
        /// false is returned.
        /// </summary>
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt32 value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int32 value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt64 value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int64 value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Single value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Single value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Double value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Double value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out String value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out String value, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Has the same parameter shape as GetPhysicalValue(out String), so it needs a separate
        /// name to exist as its own method.
        /// </summary>
        Boolean GetPhysicalStringForOdx(Vector.Conversions.ByteStreams.CodedByteStream coded, out String value, out Vector.Conversions.Conversions.ConvResult convResult, out Vector.Conversions.Intervals.IInterval interval);
        Boolean GetPhysicalStringForOdx(Vector.Conversions.ByteStreams.CodedByteStream coded, out String value, out Vector.Conversions.Conversions.ConvResult convResult);
    }
    
    /// <summary>
    /// Leaf conversion kind. Listing IQualified again after IConversion has no extra effect in C#,
    /// since IConversion already inherits it.
    /// </summary>
    public interface IConversionAtom : IConversion, IQualified
    {
        /// <summary>
        /// The mask is 64 bits wide. For example, 0xFF keeps the low eight bits and
        /// 0xFFFFFFFFFFFFFFFF keeps all of them, matching the widest UInt64 and Int64 overloads.
        /// </summary>
        UInt64 BitMask { get; set; }
        Int32 Precision { get; set; }
        /// <summary>
        /// A separate flag, so whether the mask is used in synthesis can be switched without
        /// changing BitMask itself.
        /// </summary>
        Boolean ApplyBitMaskInSynthesis { get; set; }
        Vector.Conversions.Conversions.RoundBehavior RoundBehavior { get; set; }
    }
    
    /// <summary>
    /// Read-only SizeInfo. The four SizeInfo members line up by name with the four field
    /// sub-interfaces declared below.
    /// </summary>
    public interface IConversionField : IConversion, IQualified
    {
        Vector.Conversions.Conversions.SizeInfo SizeInfo { get; }
    }
    
    public interface IConversionFieldLeadSize : IConversionField, IConversion, IQualified
    {
        Int32 LeadSizeBits { get; }
    }
    
    /// <summary>
    /// Also derives from IConversionFieldNoSizeInfo, so a type test for IConversionFieldNoSizeInfo
    /// also matches length-key conversions; test for IConversionFieldLengthKey first when the two
    /// need different handling.
    /// </summary>
    public interface IConversionFieldLengthKey : IConversionFieldNoSizeInfo, IConversionField, IConversion, IQualified
    {
        String LengthKeyQualifier { get; }
    }
    
    /// <summary>
    /// Declares no members and is recognised only by its type, for example through As NoSizeInfo or
    /// its own Visit overload.
    /// </summary>
    public interface IConversionFieldNoSizeInfo : IConversionField, IConversion, IQualified
    {
    }
    
    /// <summary>
    /// The terminator is a single Byte. The two flags are independent Booleans, so any of the four
    /// combinations can be reported.
    /// </summary>
    public interface IConversionFieldTerminated : IConversionField, IConversion, IQualified
    {
        Boolean MayOmitTermination { get; }
        Boolean IsPaddingAllowed { get; }
        Byte TerminationSymbol { get; }
    }
    
    /// <summary>
    /// Five overloads cover the atom and the four field kinds, and none takes a plain IConversion
    /// or IConversionField. Adding a member here forces every implementation to change. When the
    /// static type is IConversionFieldLengthKey, overload resolution picks the LengthKey overload
    /// over the NoSizeInfo one, because it is more specific.
    /// </summary>
    public interface IConversionVisitor
    {
        void Visit(Vector.Conversions.Conversions.IConversionFieldTerminated conversion);
        void Visit(Vector.Conversions.Conversions.IConversionFieldNoSizeInfo conversion);
        void Visit(Vector.Conversions.Conversions.IConversionFieldLeadSize conversion);
        void Visit(Vector.Conversions.Conversions.IConversionFieldLengthKey conversion);
        void Visit(Vector.Conversions.Conversions.IConversionAtom conversion);
    }
    
    /// <summary>
    /// Both members are settable, so any IQualified object can be renamed or requalified after
    /// creation.
    /// </summary>
    public interface IQualified
    {
        String Qualifier { get; set; }
        String Name { get; set; }
    }
    
    public interface IUnit : IQualified
    {
        Vector.Conversions.Conversions.IUnitDefinition Definition { get; }
    }
    
    /// <summary>
    /// Describes a unit through seven dimension exponents plus a factor and an offset.
    /// </summary>
    public interface IUnitDefinition
    {
        /// <summary>
        /// The index comes from PhysicalDimensionIndex, whose seven members follow the seven SI
        /// base quantities.
        /// </summary>
        Int32 GetPhysicalDimension(Vector.Conversions.Conversions.PhysicalDimensionIndex index);
        /// <summary>
        /// Both are out parameters, so they are always assigned when the method returns normally.
        /// </summary>
        void GetFactorAndOffset(out Double factor, out Double offset);
        /// <summary>
        /// The input value comes first and the unit it is in comes last, with the out result
        /// between them. The Boolean reports whether a result was produced.
        /// </summary>
        Boolean Convert(Double valueInOtherUnit, out Double valueInThisUnit, Vector.Conversions.Conversions.IUnitDefinition otherUnit);
        Boolean IsPhysicalDimensionEqual(Vector.Conversions.Conversions.IUnitDefinition unit);
        /// <summary>
        /// This method and GetSIValueInUnit form a pair, one into SI and one back out of it.
        /// </summary>
        Double GetValueInSI(Double value);
        Double GetSIValueInUnit(Double vValue);
    }
    
    /// <summary>
    /// Get overloads use out ConvResult, while Set overloads use ref ConvResult, so a caller must
    /// initialise convResult before calling Set; Set can then leave it as it is or update it.
    /// Precision is write-only and Encoding is read-only.
    /// </summary>
    public interface IValue
    {
        Vector.Conversions.Conversions.Encoding Encoding { get; }
        Int32 Precision { set; }
        Boolean Get(out UInt64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out Int64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out UInt32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out Int32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out Single value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out Double value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out String value, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Has the same signature as Get(out String), so it needs its own name; SetW is the same
        /// for Set(String).
        /// </summary>
        Boolean GetW(out String value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Get(out Vector.Conversions.ByteStreams.ByteStream value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(UInt64 value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(Int64 value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(UInt32 value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(Int32 value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(Single value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(Double value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(String value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean SetW(String value, ref Vector.Conversions.Conversions.ConvResult convResult);
        Boolean Set(Vector.Conversions.ByteStreams.ByteStream uintField, ref Vector.Conversions.Conversions.ConvResult convResult);
    }
    
    /// <summary>
    /// Each interval carries one value for its lower end and one for its upper end. Closed is 0, so
    /// a boundary field that was never assigned reads as Closed.
    /// </summary>
    public enum IntervalBoundary
    {
        Closed = 0,
        Open = 1,
        Infinite = 2,
    }
    
    /// <summary>
    /// Values rise with severity from 0 to 2, so a numeric test such as level &gt;= Level.Warning
    /// is true for Warning (1) and Error (2). Renumbering these values would change the result of
    /// such tests.
    /// </summary>
    public enum Level
    {
        Ok = 0,
        Warning = 1,
        Error = 2,
    }
    
    /// <summary>
    /// Members run from 0 to 6 with no gaps, so they fit positions 0 to 6 of a seven-element array.
    /// </summary>
    public enum PhysicalDimensionIndex
    {
        LengthExp = 0,
        MassExp = 1,
        TimeExp = 2,
        CurrentExp = 3,
        TemperatureExp = 4,
        MolarAmountExp = 5,
        LuminousIntensityExp = 6,
    }
    
    /// <summary>
    /// Zero is AlwaysRoundUnsignedInts, so an unset field of this type selects that behaviour.
    /// ValidityDetail.ResultWasRounded exists to report a rounded result.
    /// </summary>
    public enum RoundBehavior
    {
        AlwaysRoundUnsignedInts = 0,
        TruncateIfRawAndPhysEncodingIsUnsigned = 1,
    }
    
    /// <summary>
    /// None is 0, so default(SizeInfo) means no size information.
    /// </summary>
    public enum SizeInfo
    {
        None = 0,
        Terminated = 1,
        LeadingLengthInfo = 2,
        LengthKey = 3,
    }
    
    /// <summary>
    /// Valid is 0, so a Validity field that was never assigned reads as Valid. Code that needs to
    /// signal a failure must set one of the other members explicitly.
    /// </summary>
    public enum Validity
    {
        Valid = 0,
        InvalidSignal = 1,
        NotImplemented = 2,
        UnexpectedResult = 3,
        NoSignal = 4,
        Undefined = 5,
        NotValid = 6,
        NotAvailable = 7,
        NotDefined = 8,
        DivisionByZero = 9,
        UndefinedRange = 10,
        IncorrectInputFormat = 11,
        IncorrectOutputFormat = 12,
        OverFlow = 13,
        UnderFlow = 14,
    }
    
    /// <summary>
    /// Finer reason kept alongside a Validity. NoDetail is 0, so it is the default.
    /// </summary>
    public enum ValidityDetail
    {
        NoDetail = 0,
        ComputationFailed = 1,
        ByteStreamProcessingFailure = 2,
        DatatypeNotNumeric = 3,
        DatatypeNotTextual = 4,
        InvalidPhysTypeUsed = 5,
        ValueInRangeExclusion = 6,
        StreamTooLong = 7,
        StreamTooShort = 8,
        ZeroTermMissing = 9,
        LeadingLengthInfoInvalid = 10,
        ZeroTermTooEarly = 11,
        NoIntervalDefined = 12,
        InverseComputationNotAllowed = 13,
        ResultWasRounded = 14,
    }
}

namespace Vector.Conversions.Formula
{
    /// <summary>
    /// Internal, so it can be used only inside its own assembly. It maps one Double to another
    /// Double.
    /// </summary>
    internal interface IFormula
    {
        Double Calc(Double x);
    }
    
    /// <summary>
    /// Token classes for formula text. Number constants are split by base into hex, decimal, octal
    /// and binary, with Constant kept as a separate class. Unknown is 0 and is the default.
    /// </summary>
    public enum Symbol
    {
        Unknown = 0,
        BrackedOpen = 1,
        BrackedClose = 2,
        Variable = 3,
        Function = 4,
        ListItemSeparator = 5,
        OperatorBinary = 6,
        OperatorShift = 7,
        OperatorAdditive = 8,
        OperatorMultiplicative = 9,
        ConstantHex = 10,
        ConstantDec = 11,
        ConstantOct = 12,
        ConstantBin = 13,
        Constant = 14,
    }
    
    /// <summary>
    /// Success is 0, so an unset status reads as success. Every other member names a specific parse
    /// or parameter problem.
    /// </summary>
    public enum SyntaxStatus
    {
        Success = 0,
        SyntaxError = 1,
        ParameterError = 2,
        BrackedCloseWithoutOpen = 3,
        MissingBracketOpen = 4,
        MissingBrackedOpenForParameterList = 5,
        MissingBrackedCloseForParameterList = 6,
        InvalidParameterCountForFunction = 7,
        OperandMissing = 8,
        UnknownIdentifier = 9,
    }
}

namespace Vector.Conversions.Intervals
{
    /// <summary>
    /// DtcInfoGroup is typed as IQualified, so only its Qualifier and Name can be reached through
    /// it.
    /// </summary>
    public interface IDtcInfoItem : Vector.Conversions.Conversions.IQualified
    {
        String Value { get; }
        Vector.Conversions.Conversions.IQualified DtcInfoGroup { get; }
    }
    
    public interface IDtcInfoItemFactory
    {
        /// <summary>
        /// Returns the list through an out parameter rather than a return value.
        /// </summary>
        void GetDtcInfoItems(out System.Collections.Generic.List<Vector.Conversions.Intervals.IDtcInfoItem> dtcInfoItems);
    }
    
    /// <summary>
    /// Limits and InverseValue are coded byte streams, not numbers. LowerUpper has only a setter,
    /// so its value cannot be read back through this interface. Each limit has its own
    /// IntervalBoundary.
    /// </summary>
    public interface II2PInterval : Vector.Conversions.Intervals.IInterval
    {
        Vector.Conversions.ByteStreams.CodedByteStream LowerLimit { get; set; }
        Vector.Conversions.ByteStreams.CodedByteStream UpperLimit { get; set; }
        Vector.Conversions.ByteStreams.CodedByteStream LowerUpper { set; }
        Vector.Conversions.Conversions.IntervalBoundary LowerLimitBoundary { get; set; }
        Vector.Conversions.Conversions.IntervalBoundary UpperLimitBoundary { get; set; }
        Vector.Conversions.ByteStreams.CodedByteStream InverseValue { get; set; }
        /// <summary>
        /// Tests a coded stream against the limits and reports the outcome through the Boolean,
        /// with detail in convResult.
        /// </summary>
        Boolean IsInLimits(Vector.Conversions.ByteStreams.CodedByteStream value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out String symb, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Single value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Double value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(String value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(UInt32 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(UInt64 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Int64 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Int32 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Single value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Double value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
    }
    
    public interface II2PIntervalComputation : II2PInterval, Vector.Conversions.Intervals.IInterval
    {
        /// <summary>
        /// Holds compute methods for both directions, one for each direction named by the property.
        /// </summary>
        Vector.Conversions.CompuMethods.ICompuMethod Internal2Phys { get; }
        Vector.Conversions.CompuMethods.ICompuMethod Phys2Internal { get; }
    }
    
    public interface II2PIntervalDtc : II2PInterval, Vector.Conversions.Intervals.IInterval
    {
        /// <summary>
        /// Pairs with TryGetFailureTypeByte below, which follows the Try pattern: a Boolean result
        /// plus an out byte.
        /// </summary>
        Boolean SupportsFailureTypeByte { get; }
        String MappedText { get; }
        String CorrectiveAction { get; set; }
        String FailureTypeText { get; }
        String ErrorText { get; }
        Boolean TryGetFailureTypeByte(out Byte failureTypeByte);
        Vector.Conversions.ByteStreams.CodedByteStream FailureCategoryBytes { get; }
        UInt32 DtcNumber { get; }
        UInt32 SPNCode { get; }
        String SAECode { get; }
        /// <summary>
        /// DtcInfoItemFactory and FailureTypeInfo are write-only, so they can be supplied but not
        /// read back through this interface. DtcInfoItemCollection is read-only.
        /// </summary>
        Vector.Conversions.Intervals.IDtcInfoItemFactory DtcInfoItemFactory { set; }
        Vector.Conversions.Intervals.FailureTypeInfo FailureTypeInfo { set; }
        System.Collections.Generic.List<Vector.Conversions.Intervals.IDtcInfoItem> DtcInfoItemCollection { get; }
    }
    
    public interface II2PIntervalExclusion : II2PInterval, Vector.Conversions.Intervals.IInterval
    {
        /// <summary>
        /// An exclusion interval carries a Validity and a text, so a value inside it can be given a
        /// specific status.
        /// </summary>
        Vector.Conversions.Conversions.Validity Validity { get; }
        String AssignedText { get; }
    }
    
    public interface II2PIntervalProcedure : II2PInterval, Vector.Conversions.Intervals.IInterval
    {
    }
    
    /// <summary>
    /// Declares its own read-only Qualifier and Name but does not inherit IQualified, so it cannot
    /// be passed where an IQualified is required. TableKeyConversion links the row to a nested
    /// IConversion.
    /// </summary>
    public interface II2PIntervalTableRow : II2PIntervalText, II2PInterval, Vector.Conversions.Intervals.IInterval
    {
        String Qualifier { get; }
        String Name { get; }
        String Key { get; }
        /// <summary>
        /// Nullable, so null means the Key has no numeric form.
        /// </summary>
        Nullable<Double> KeyAsNumber { get; }
        Vector.Conversions.Conversions.IConversion TableKeyConversion { get; }
    }
    
    public interface II2PIntervalText : II2PInterval, Vector.Conversions.Intervals.IInterval
    {
        String Text { get; }
        String AdditionalInfo { get; set; }
        /// <summary>
        /// Write-only and nullable; assigning null is allowed.
        /// </summary>
        Nullable<Double> InternalNumber { set; }
    }
    
    public interface II2PIntervalValue : II2PInterval, Vector.Conversions.Intervals.IInterval
    {
        Double Value { get; }
    }
    
    public interface IInterval
    {
        void Accept(Vector.Conversions.Intervals.IIntervalVisitor visitor);
    }
    
    /// <summary>
    /// Eleven overloads: six for II2P kinds, four for IP2I kinds and one for table rows. A table
    /// row with static type II2PIntervalTableRow reaches the TableRow overload, but the same object
    /// with static type II2PIntervalText reaches the Text overload.
    /// </summary>
    public interface IIntervalVisitor
    {
        void Visit(Vector.Conversions.Intervals.II2PIntervalComputation interval);
        void Visit(Vector.Conversions.Intervals.II2PIntervalDtc interval);
        void Visit(Vector.Conversions.Intervals.II2PIntervalExclusion interval);
        void Visit(Vector.Conversions.Intervals.II2PIntervalProcedure interval);
        void Visit(Vector.Conversions.Intervals.II2PIntervalText interval);
        void Visit(Vector.Conversions.Intervals.II2PIntervalValue interval);
        void Visit(Vector.Conversions.Intervals.IP2IIntervalComputation interval);
        void Visit(Vector.Conversions.Intervals.IP2IIntervalValue interval);
        void Visit(Vector.Conversions.Intervals.IP2IIntervalText interval);
        void Visit(Vector.Conversions.Intervals.IP2IIntervalProcedure interval);
        void Visit(Vector.Conversions.Intervals.II2PIntervalTableRow interval);
    }
    
    /// <summary>
    /// Declares IsInLimits for text and every numeric physical type, but no limit values; those are
    /// in the sub-interfaces, typed Double for Computation and Value and String for Text.
    /// </summary>
    public interface IP2IInterval : Vector.Conversions.Intervals.IInterval
    {
        Vector.Conversions.Conversions.IntervalBoundary LowerLimitBoundary { get; set; }
        Vector.Conversions.Conversions.IntervalBoundary UpperLimitBoundary { get; set; }
        Boolean IsInLimits(String value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInLimits(Int32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInLimits(UInt32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInLimits(Single value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInLimits(Double value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInLimits(UInt64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInLimits(Int64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out String symb, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int32 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out UInt64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Int64 value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Single value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetPhysicalValue(Vector.Conversions.ByteStreams.CodedByteStream coded, out Double value, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(String symb, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(UInt32 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(UInt64 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Int64 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Int32 value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Single value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean GetCodedByteStream(Double value, out Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
    }
    
    public interface IP2IIntervalComputation : Vector.Conversions.Intervals.IP2IInterval, Vector.Conversions.Intervals.IInterval
    {
        Vector.Conversions.CompuMethods.ICompuMethod Internal2Phys { get; }
        Vector.Conversions.CompuMethods.ICompuMethod Phys2Internal { get; }
        Double LowerLimit { get; set; }
        Double UpperLimit { get; set; }
        /// <summary>
        /// Nullable&lt;Double&gt;, so null means no inverse value is set.
        /// </summary>
        Nullable<Double> InverseValue { get; set; }
    }
    
    public interface IP2IIntervalProcedure : Vector.Conversions.Intervals.IP2IInterval, Vector.Conversions.Intervals.IInterval
    {
    }
    
    /// <summary>
    /// Limits and inverse value here are strings. Only LowerLimit is declared.
    /// </summary>
    public interface IP2IIntervalText : Vector.Conversions.Intervals.IP2IInterval, Vector.Conversions.Intervals.IInterval
    {
        String LowerLimit { get; set; }
        String AdditionalInfo { get; set; }
        String InverseValue { get; set; }
    }
    
    public interface IP2IIntervalValue : Vector.Conversions.Intervals.IP2IInterval, Vector.Conversions.Intervals.IInterval
    {
        Double LowerLimit { get; set; }
        Double UpperLimit { get; set; }
        Nullable<Double> InverseValue { get; set; }
        /// <summary>
        /// Read-only coded stream held by a physical-value interval.
        /// </summary>
        Vector.Conversions.ByteStreams.CodedByteStream CodedValue { get; }
    }
}

namespace Vector.Conversions.Utils
{
    /// <summary>
    /// Ok is 0 and is the default. The byte-count names follow IEEE 754 sizes: 4 bytes for Single
    /// and 8 for Double.
    /// </summary>
    public enum ConvDetail
    {
        Ok = 0,
        ComputationFailed = 1,
        ByteStreamEmpty = 2,
        INT_LargerThan4Bytes = 3,
        UTF16_BytesNotEven = 4,
        FLT_Not4Bytes = 6,
        DBL_Not8Bytes = 7,
        UNS_FIELD_ElementGreaterThanFF = 8,
        IncorrectIndex = 9,
        INT64_LargerThan8Bytes = 10,
    }
    
    public interface IFormatChecker
    {
        /// <summary>
        /// Checks raw and coded streams against a conversion, the same two stream kinds that
        /// IConversion converts between.
        /// </summary>
        Boolean CheckRawStream(Vector.Conversions.Conversions.IConversion conversion, Vector.Conversions.ByteStreams.RawByteStream raw, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean CheckCodedStream(Vector.Conversions.Conversions.IConversion conv, Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        Boolean IsInRangeExclusion(Vector.Conversions.Conversions.IConversion conversion, Vector.Conversions.ByteStreams.CodedByteStream coded, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Two flags select whether blanks and a hex prefix are accepted in the text.
        /// </summary>
        Boolean IsValidHexString(String bytesAsText, Boolean blanksSupported, Boolean hexPrefixSupported);
    }
    
    public interface ILimitUtil
    {
        /// <summary>
        /// Reports success through an out Boolean instead of a ConvResult and returns the stream
        /// directly.
        /// </summary>
        Vector.Conversions.ByteStreams.CodedByteStream GetMinStream(Vector.Conversions.Conversions.IConversion conversion, out Boolean allOk);
        Vector.Conversions.ByteStreams.CodedByteStream GetMaxStream(Vector.Conversions.Conversions.IConversion conversion, out Boolean allOk);
        /// <summary>
        /// Takes a tree of the type exposed by ValidCodedRanges and RangeExclusions and returns the
        /// interval found for the coded stream.
        /// </summary>
        Vector.Conversions.Intervals.II2PInterval FindInterval(Vector.Conversions.ByteStreams.CodedByteStream coded, Vector.Conversions.Intervals.I2PIntervalTree intervals, out Vector.Conversions.Conversions.ConvResult convResult);
    }
    
    public interface IValidValueFinder
    {
        Boolean FindValue(Vector.Conversions.Conversions.IConversion conversion, Vector.Conversions.Intervals.II2PInterval i2PInterval, out Vector.Conversions.ByteStreams.CodedByteStream validValue, out Vector.Conversions.Conversions.ConvResult convResult);
        /// <summary>
        /// Same search as above, without the ConvResult detail.
        /// </summary>
        Boolean FindValue(Vector.Conversions.Conversions.IConversion conversion, Vector.Conversions.Intervals.II2PInterval i2PInterval, out Vector.Conversions.ByteStreams.CodedByteStream validValue);
    }
}
