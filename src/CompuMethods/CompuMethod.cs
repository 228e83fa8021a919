/*
 * Base for converting values between coded and physical form. Each public direction checks
 * Conversion.AsField and routes to the Field method when it is non-null, or to the Atom method
 * otherwise; subclasses implement both. Results come back as a bool plus a ConvResult.
 */
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;
using Vector.Conversions.Utils;

namespace Vector.Conversions.CompuMethods
{
    public abstract class CompuMethod : ICompuMethod
    {
        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this class.
        /// </summary>
        internal CompuMethod(IConversion conversion)
        {
            Conversion = conversion;
        }

        /// <summary>
        /// Set once in the constructor and read on every conversion to choose between Field and
        /// Atom.
        /// </summary>
        public IConversion Conversion { get; private set; }

        public virtual bool Phys2Coded(IValue physValue, ref IValue codedValue, out ConvResult convResult)
        {
            if (Conversion.AsField != null) {
                return Phys2Coded_Field(physValue, ref codedValue, out convResult);
            }
            return Phys2Coded_Atom(physValue, ref codedValue, out convResult);
        }

        public virtual bool Coded2Phys(IValue codedValue, ref IValue physValue, out ConvResult convResult)
        {
            if (Conversion.AsField != null) {
                return Coded2Phys_Field(codedValue, ref physValue, out convResult);
            }
            return Coded2Phys_Atom(codedValue, ref physValue, out convResult);
        }


        protected abstract bool Coded2Phys_Atom(IValue codedValue, ref IValue physValue, out ConvResult convResult);
        protected abstract bool Coded2Phys_Field(IValue codedValue, ref IValue physValue, out ConvResult convResult);

        protected abstract bool Phys2Coded_Atom(IValue physValue, ref IValue codedValue, out ConvResult convResult);
        protected abstract bool Phys2Coded_Field(IValue physValue, ref IValue codedValue, out ConvResult convResult);

    }
}
