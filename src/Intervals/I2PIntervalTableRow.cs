/*
 * Maps one row of a value table to an interval that converts between a coded byte stream and the
 * row's key, name or text. The constructor parses the key, according to the key conversion's
 * physical encoding, into the nullable KeyAsNumber. The numeric GetPhysicalValue overloads cast
 * KeyAsNumber to the requested type. The numeric GetCodedByteStream overloads accept only a value
 * equal to it. String lookups try the name or text first and then parse the string as a key.
 * Successful encodes go through GetCodedByteStream, either this class's protected override or, on
 * the numeric string path, the base class's version.
 */
using System;

using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.Intervals
{
    public class I2PIntervalTableRow : I2PIntervalText, II2PIntervalTableRow
    {
        /// <summary>
        /// When true, the string GetPhysicalValue reports Name as the symbolic value; when false,
        /// it reports the inherited Text.
        /// </summary>
        protected bool mUseTableRowNameAsSymbolicValue;

        /// <summary>
        /// tableRowKey goes to the base constructor and is also stored as Key; the qualifier is
        /// stored both as Qualifier and as AdditionalInfo.
        /// </summary>
        public I2PIntervalTableRow(IConversion conversion, IConversion keyConversion, string tableRowQualifier, string tableRowName, string tableRowKey, bool useTableRowNameAsSymbolicValue)
            : base(conversion, tableRowKey)
        {
            TableKeyConversion = keyConversion;
            Qualifier = tableRowQualifier;
            Name = tableRowName;
            Key = tableRowKey;
            mUseTableRowNameAsSymbolicValue = useTableRowNameAsSymbolicValue;
            AdditionalInfo = tableRowQualifier;

            // Must run after TableKeyConversion is assigned, because the parse reads its
            // PhysicalEncoding. If the key does not parse for that encoding, KeyAsNumber stays
            // null and every numeric conversion of this row fails.
            TryConvertAsNumber(tableRowKey);
        }

        public string Qualifier { get; private set; }
        public string Name { get; private set; }
        public string Key { get; private set; }
        /// <summary>
        /// Null when the key could not be parsed for the key conversion's encoding; otherwise the
        /// parsed key widened to double. For example, key "12" with uns encoding gives 12.0.
        /// </summary>
        public double? KeyAsNumber { get; private set; }
        /// <summary>
        /// Only its PhysicalEncoding is read, to decide how Key and incoming strings are parsed.
        /// </summary>
        public IConversion TableKeyConversion { get; private set; }

        public override void Accept(IIntervalVisitor visitor)
        {
            // The cast fixes the static argument type, so the Visit call is bound for
            // II2PIntervalTableRow and not for a base interval type.
            visitor.Visit((II2PIntervalTableRow)this);
        }

        public override bool GetPhysicalValue(CodedByteStream coded, out string symb, out ConvResult convResult)
        {
            // The symbolic text is the row's name or its text; convResult stays null on success.
            symb = mUseTableRowNameAsSymbolicValue ? Name : Text;
            convResult = null;
            return true;
        }

        /// <summary>
        /// The numeric overloads share one pattern and never read the coded stream. They cast
        /// KeyAsNumber to the requested type, or they set the value to zero and report
        /// DatatypeNotNumeric when the key is not numeric.
        /// </summary>
        public override bool GetPhysicalValue(CodedByteStream coded, out uint value, out ConvResult convResult)
        {
            if (KeyAsNumber != null)
            {
                value = (uint)KeyAsNumber.Value;
                convResult = null;
                return true;
            }

            value = 0u;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
        }

        public override bool GetPhysicalValue(CodedByteStream coded, out int value, out ConvResult convResult)
        {
            if (KeyAsNumber != null)
            {
                // Double-to-integer casts truncate toward zero, so a dbl key of -2.5 yields -2
                // here.
                value = (int)KeyAsNumber.Value;
                convResult = null;
                return true;
            }

            value = 0;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
        }

        public override bool GetPhysicalValue(CodedByteStream coded, out ulong value, out ConvResult convResult)
        {
            if (KeyAsNumber != null)
            {
                value = (ulong)KeyAsNumber.Value;
                convResult = null;
                return true;
            }

            value = 0ul;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
        }

        public override bool GetPhysicalValue(CodedByteStream coded, out long value, out ConvResult convResult)
        {
            if (KeyAsNumber != null)
            {
                value = (long)KeyAsNumber.Value;
                convResult = null;
                return true;
            }

            value = 0L;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
        }

        public override bool GetPhysicalValue(CodedByteStream coded, out float value, out ConvResult convResult)
        {
            if (KeyAsNumber != null)
            {
                // A dbl key may be rounded to the nearest float by this cast.
                value = (float)KeyAsNumber.Value;
                convResult = null;
                return true;
            }

            value = 0f;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
        }

        public override bool GetPhysicalValue(CodedByteStream coded, out double value, out ConvResult convResult)
        {
            if (KeyAsNumber != null)
            {
                value = (double)KeyAsNumber.Value;
                convResult = null;
                return true;
            }

            value = 0d;
            return InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
        }

        /// <summary>
        /// Tries Name, then Text, then a numeric comparison with KeyAsNumber. Returns false with a
        /// null convResult when nothing matches and no lookup reported an error.
        /// </summary>
        public override bool GetCodedByteStream(string value, out CodedByteStream coded, out ConvResult convResult)
        {
            coded = null;
            convResult = null;

            bool wasFound = false;

            // A name match takes precedence; because of the else, Text is compared only when the
            // string differs from Name.
            if (value == this.Name)
            {
                wasFound = GetCodedByteStream(out coded, out convResult);
            }
            else if (value == this.Text)
            {
                wasFound = GetCodedByteStream(out coded, out convResult);
            }

            // Also reached when the name or text matched but the protected lookup failed, so a
            // numeric key comparison can still succeed in that case.
            if (!wasFound)
            {
                if (KeyAsNumber != null)
                {
                    // Only uns, the three signed encodings, fp and dbl are handled; with any other
                    // encoding, an unmatched string returns false. Example: an uns key "7" and
                    // input "7" both give 7, which equals KeyAsNumber 7.0.
                    switch (TableKeyConversion.PhysicalEncoding)
                    {
                        case Encoding.uns:
                            uint u;
                            if (StringUtil.Convert(value, out u) && u == KeyAsNumber)
                            {
                                // base. calls the base class's protected encoder without virtual
                                // dispatch, so the InverseValue and ValidValueFinder path of this
                                // class's override is not used here.
                                return base.GetCodedByteStream(out coded, out convResult);
                            }
                            break;

                        case Encoding.sgn:
                        case Encoding.sgn1c:
                        case Encoding.sgnSm:
                            int i;
                            if (StringUtil.Convert(value, out i) && i == KeyAsNumber)
                            {
                                return base.GetCodedByteStream(out coded, out convResult);
                            }
                            break;

                        case Encoding.fp:
                        case Encoding.dbl:
                            double d;
                            if (StringUtil.Convert(value, out d) && d == KeyAsNumber)
                            {
                                return base.GetCodedByteStream(out coded, out convResult);
                            }
                            break;
                    }
                }
            }

            return wasFound;
        }

        public override bool GetCodedByteStream(uint value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        public override bool GetCodedByteStream(ulong value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        public override bool GetCodedByteStream(long value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        public override bool GetCodedByteStream(int value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        public override bool GetCodedByteStream(float value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        public override bool GetCodedByteStream(double value, out CodedByteStream coded, out ConvResult convResult)
        {
            return GetCodedByteStream_T(value, out coded, out convResult);
        }

        /// <summary>
        /// Encodes a matched row: returns the cached InverseValue when it is set, otherwise asks
        /// ValidValueFinder for a coded value of this interval under Conversion.
        /// </summary>
        protected override bool GetCodedByteStream(out CodedByteStream coded, out ConvResult convResult)
        {
            if (InverseValue != null)
            {
                coded = InverseValue;
                convResult = null;
                return true;
            }

            var vv = new ValidValueFinder();
            bool res = vv.FindValue(Conversion, this, out coded, out convResult);

            // On failure, convResult is replaced by an UndefinedRange error and coded falls back
            // to LowerLimit, while the method still returns false.
            if (!res)
            {
                InternalUtils.Error(out convResult, Level.Error, Validity.UndefinedRange, ValidityDetail.InverseComputationNotAllowed);
                coded = LowerLimit;
            }

            return res;
        }

        /// <summary>
        /// Parses the key with the integer or floating type for the key's physical encoding and
        /// widens it to double. bcd and bcdu are parsed as uint, and bcd64 as ulong. Unlisted
        /// encodings and failed parses leave KeyAsNumber null.
        /// </summary>
        private void TryConvertAsNumber(string tableRowKey)
        {
            // only basic numbers can be directly converted in the table row's key right now.
            switch (TableKeyConversion.PhysicalEncoding)
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    {
                        uint vuns;
                        if (StringUtil.Convert(tableRowKey, out vuns))
                        {
                            KeyAsNumber = (double)vuns;
                        }
                        break;
                    }
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    {
                        int vsgn;
                        if (StringUtil.Convert(tableRowKey, out vsgn))
                        {
                            KeyAsNumber = (double)vsgn;
                        }
                        break;
                    }
                case Encoding.uns64:
                case Encoding.bcd64:
                    {
                        ulong vuns64;
                        if (StringUtil.Convert(tableRowKey, out vuns64))
                        {
                            KeyAsNumber = (double)vuns64;
                        }
                        break;
                    }
                case Encoding.sgn64:
                    {
                        long vsgn64;
                        if (StringUtil.Convert(tableRowKey, out vsgn64))
                        {
                            KeyAsNumber = (double)vsgn64;
                        }
                        break;
                    }
                case Encoding.fp:
                    {
                        float vfp;
                        if (StringUtil.Convert(tableRowKey, out vfp))
                        {
                            KeyAsNumber = (double)vfp;
                        }
                        break;
                    }
                case Encoding.dbl:
                    {
                        double vdbl;
                        if (StringUtil.Convert(tableRowKey, out vdbl))
                        {
                            KeyAsNumber = vdbl;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Every numeric encode overload passes its value here, widened implicitly to double. Only
        /// an exact match with KeyAsNumber reaches the protected encoder; for example, int 5 with
        /// key "5" matches 5.0.
        /// </summary>
        private bool GetCodedByteStream_T(double value, out CodedByteStream coded, out ConvResult convResult)
        {
            coded = null;

            bool wasFound = false;
            if (KeyAsNumber != null && KeyAsNumber == value)
            {
                wasFound = GetCodedByteStream(out coded, out convResult);
            }
            else
            {
                // Any mismatch, including a non-numeric key, is reported as DatatypeNotNumeric,
                // and coded stays null.
                InternalUtils.Error(out convResult, Level.Error, Validity.IncorrectOutputFormat, ValidityDetail.DatatypeNotNumeric);
            }

            return wasFound;
        }
    }
}
