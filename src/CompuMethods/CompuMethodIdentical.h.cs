/*
 * Implements the identical computation method, which moves a value between its coded and physical
 * form without scaling. Each of the four overrides picks a helper by encoding: coded-to-physical
 * switches on the conversion's PhysicalEncoding, and physical-to-coded switches on the target
 * coded value's Encoding. The Atom overrides handle single values, including float, double and
 * 64-bit encodings, while the Field overrides accept only the integer, BCD and text encodings. Any
 * encoding without a branch, whether none or unknown, ends in an IncorrectInputFormat error, and
 * only unknown values also write a trace message.
 */
using System.Linq;
using System.Diagnostics;

using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.CompuMethods
{
    /// <summary>
    /// conversion "identical". Conversion is either no conversion (if internal datatype = physical datatype)
    /// or conversion from bcd to decimal value / decimal value to bcd
    /// </summary>
    public class CompuMethodIdentical : CompuMethod, ICompuMethodIdentical
    {
        public CompuMethodIdentical( IConversion conversion ) : base( conversion )
        {
        }

        /// <summary>
        /// Unsigned and BCD codes go through BcdUtils.ToDec_Atom, while the three signed encodings
        /// are read as int and handed unchanged to Set.
        /// </summary>
        protected override bool Coded2Phys_Atom( IValue codedValue, ref IValue physValue, out ConvResult convResult )
        {
            switch ( Conversion.PhysicalEncoding )
            {
                case Encoding.uns:
                case Encoding.bcd:
                case Encoding.bcdu:
                    return BcdUtils.ToDec_Atom( codedValue, ref physValue, out convResult );
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                    return SetCoded2Phys_int( codedValue, ref physValue, out convResult );
                case Encoding.fp:
                    return SetCoded2Phys_float( codedValue, ref physValue, out convResult );
                case Encoding.dbl:
                    return SetCoded2Phys_double( codedValue, ref physValue, out convResult );
                case Encoding.utf8:
                    return Utf8Utils.ToUtf8( codedValue, ref physValue, out convResult );
                case Encoding.asc:
                    return Utf8Utils.ToAnsi( codedValue, ref physValue, out convResult );
                case Encoding.ucs2:
                    return SetCoded2Phys_wstring( codedValue, ref physValue, out convResult );

				// The 64-bit unsigned and BCD codes use the same BCD helper as the 32-bit ones;
				// only sgn64 is copied as a long.
				case Encoding.uns64:
                case Encoding.bcd64:
            		return BcdUtils.ToDec_Atom( codedValue, ref physValue, out convResult );
				case Encoding.sgn64:
					return SetCoded2Phys_long( codedValue, ref physValue, out convResult );
					
				// none leaves the switch without a trace, so it reaches the same error return as
				// an unknown encoding but logs nothing.
				case Encoding.none:
					break;
                default:
                    Trace.TraceError( "Unknown encoding / Encoding not set" );
                    break;
            }
            // Every encoding that no branch returned for ends here with an Error-level
            // IncorrectInputFormat result.
            return InternalUtils.Error( out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail );
        }

        /// <summary>
        /// For fields, every 32-bit integer and BCD encoding, the signed ones included, goes
        /// through BcdUtils.ToDec_Field, unlike the atom path, which copies signed values as int.
        /// </summary>
        protected override bool Coded2Phys_Field( IValue codedValue, ref IValue physValue, out ConvResult convResult )
        {
            switch ( Conversion.PhysicalEncoding )
            {
                case Encoding.uns:
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                case Encoding.bcd:
                case Encoding.bcdu:
                    return BcdUtils.ToDec_Field( codedValue, ref physValue, out convResult );
                case Encoding.utf8:
                    return Utf8Utils.ToUtf8( codedValue, ref physValue, out convResult );
                case Encoding.asc:
                    return Utf8Utils.ToAnsi( codedValue, ref physValue, out convResult );
                case Encoding.ucs2:
                    return SetCoded2Phys_wstring( codedValue, ref physValue, out convResult );

                // Floating-point and 64-bit encodings have no field handling here and fall through
                // to the error return below.
                case Encoding.none:
                case Encoding.fp:
                case Encoding.dbl:
				case Encoding.uns64:
				case Encoding.sgn64:
				case Encoding.bcd64:
                    break;
                default:
                    Trace.TraceError( "Unknown encoding / Encoding not set" );
                    break;
             }
            return InternalUtils.Error( out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail );
        }

        /// <summary>
        /// The switch reads codedValue.Encoding, so the caller must pass a coded value whose
        /// encoding is already set; the conversion's PhysicalEncoding is not consulted in this
        /// direction.
        /// </summary>
        protected override bool Phys2Coded_Atom( IValue physValue, ref IValue codedValue, out ConvResult convResult )
        {
			switch (codedValue.Encoding)
			{
			    case Encoding.uns:
			    case Encoding.sgn:
			    case Encoding.sgn1c:
			    case Encoding.sgnSm:
			    case Encoding.bcd:
			    case Encoding.bcdu:
					
			    // Stacked labels: every 32-bit and 64-bit integer and BCD encoding, sgn64
			    // included, is routed to the BCD helper with the physical value as the source.
			    case Encoding.uns64:
			    case Encoding.sgn64:
			    case Encoding.bcd64:			
						return BcdUtils.ToDec_Atom(physValue, ref codedValue, out convResult);
				case Encoding.fp:
						return GetPhys2Coded_Atom_float(physValue, ref codedValue, out convResult);
				case Encoding.dbl:
						return GetPhys2Coded_Atom_double( physValue, ref codedValue, out convResult );
				case Encoding.asc:
						return Utf8Utils.ToAnsi( physValue, ref codedValue, out convResult );
				case Encoding.utf8:
						return Utf8Utils.ToUtf8( physValue, ref codedValue, out convResult );
				// ucs2 targets use Utf8Utils.ToUtf16 here, while the coded-to-physical direction
				// copies the wide string through GetW and SetW.
				case Encoding.ucs2:
						return Utf8Utils.ToUtf16( physValue, ref codedValue, out convResult );

			    case Encoding.none:
			        break;
			    default:
			        Trace.TraceError( "Unknown encoding / Encoding not set" );
			        break;
			}
			return InternalUtils.Error(out  convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        /// <summary>
        /// Uses the same grouping as Coded2Phys_Field but keys on the target's encoding, so fp, dbl
        /// and the 64-bit encodings fail.
        /// </summary>
        protected override bool Phys2Coded_Field( IValue physValue, ref IValue codedValue, out ConvResult convResult )
        {
            switch ( codedValue.Encoding )
            {
                case Encoding.uns:
                case Encoding.sgn:
                case Encoding.sgn1c:
                case Encoding.sgnSm:
                case Encoding.bcd:
                case Encoding.bcdu:
                    return BcdUtils.ToDec_Field( physValue, ref codedValue, out convResult );
                case Encoding.asc:
                    return Utf8Utils.ToAnsi( physValue, ref codedValue, out convResult );
                case Encoding.utf8:
                    return Utf8Utils.ToUtf8( physValue, ref codedValue, out convResult );
                case Encoding.ucs2:
                    return Utf8Utils.ToUtf16( physValue, ref codedValue, out convResult );

                case Encoding.none:
                case Encoding.fp:
                case Encoding.dbl:
				case Encoding.uns64:
				case Encoding.sgn64:
				case Encoding.bcd64:
                    break;
                default:
                    Trace.TraceError( "Unknown encoding / Encoding not set" );
                    break;
             }
            return InternalUtils.Error( out convResult, Level.Error, Validity.IncorrectInputFormat, ValidityDetail.NoDetail );
        }

        // no conversion, only memory interpretation int and uint are the same in "identical"
        static private bool SetCoded2Phys_int( IValue codedValue, ref IValue physValue, out ConvResult opConvResult )
        {
			// Set runs only when Get succeeded, and it receives Get's result by ref so it can keep
			// or replace it.
			int value;
			return codedValue.Get(out value, out opConvResult) && physValue.Set(value, ref opConvResult);
        }

		// no conversion, only memory interpretation
		static private bool SetCoded2Phys_long(IValue codedValue, ref IValue physValue, out ConvResult opConvResult)
		{
			long value;
			return codedValue.Get(out value, out opConvResult) && physValue.Set(value, ref opConvResult);
		}

        /// <summary>
        /// The long, float and double helpers follow the same Get-then-Set short circuit; the
        /// variable type chosen for Get decides which Set overload receives the value.
        /// </summary>
        static private bool SetCoded2Phys_float( IValue codedValue, ref IValue physValue, out ConvResult opConvResult )
        {
			float value;
			return codedValue.Get(out value, out opConvResult) && physValue.Set(value, ref opConvResult);
        }

        static private bool SetCoded2Phys_double( IValue codedValue, ref IValue physValue, out ConvResult opConvResult )
        {
			double value;
			return codedValue.Get(out value, out opConvResult) && physValue.Set(value, ref opConvResult);
        }

        /// <summary>
        /// This wide-string variant is used only for ucs2 when converting coded to physical.
        /// </summary>
        static private bool SetCoded2Phys_wstring( IValue codedValue, ref IValue physValue, out ConvResult opConvResult )
        {
			string value;
			return codedValue.GetW(out value, out opConvResult) && physValue.SetW(value, ref opConvResult);
        }

        /// <summary>
        /// The reverse-direction helpers read the physical value as float or double and write it
        /// into the coded value; Phys2Coded_Atom uses them for fp and dbl.
        /// </summary>
        static private bool GetPhys2Coded_Atom_float( IValue physValue, ref IValue codedValue, out ConvResult convResult )
        {
			float value;
			return physValue.Get(out value, out convResult) && codedValue.Set(value, ref convResult);
        }

        static private bool GetPhys2Coded_Atom_double( IValue physValue, ref IValue codedValue, out ConvResult convResult )
        {
			double value;
			return physValue.Get(out value, out convResult) && codedValue.Set(value, ref convResult);
        }
    }
}
