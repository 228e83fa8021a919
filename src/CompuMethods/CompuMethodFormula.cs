/*
 * Converts single numeric values with one parsed formula that works in only one direction, chosen
 * by isCoded2Phys at construction. Atom calls in that direction read a double from the input, run
 * the formula and write the result into the output value. Atom calls in the other direction fail
 * with InverseComputationNotAllowed, and field inputs always fail with IncorrectInputFormat.
 */
using Vector.Conversions.Conversions;
using Vector.Conversions.Formula;
using Vector.Conversions.Utils;

namespace Vector.Conversions.CompuMethods
{
    public class CompuMethodFormula : CompuMethod, ICompuMethodFormula
    {
        /// <summary>
        /// The formula is built once here. A malformed string leaves no formula, and every conversion
        /// through it then fails with ComputationFailed.
        /// </summary>
        public CompuMethodFormula(IConversion conversion, string formulaStr, bool isCoded2Phys ) : base( conversion )
        {
            FormulaStr = formulaStr;
            mIsCoded2Phys = isCoded2Phys;
            mFormula= Formula.Formula.CreateFormula( formulaStr );
        }

        protected override bool Coded2Phys_Atom(IValue codedValue, ref IValue physValue, out ConvResult convResult)
        {
            // Refuses the call when the formula was built for the physical-to-coded direction.
            if ( !mIsCoded2Phys ) {
                return InternalUtils.Error( out convResult, Conversions.Level.Error,
                    Validity.Undefined, ValidityDetail.InverseComputationNotAllowed );
            }

            double valueAtom;
            // If the coded value cannot give a double, the ConvResult set by Get is passed back.
            if ( !codedValue.Get( out valueAtom, out convResult ) ) {
                return false;
            }

            return Calculate( valueAtom, ref physValue, out convResult );
        }

        protected override bool Coded2Phys_Field(IValue codedValue, ref IValue physValue, out ConvResult convResult)
        {
            return InternalUtils.Error( out convResult, Conversions.Level.Error,
                Validity.IncorrectInputFormat, ValidityDetail.NoDetail );
        }

        protected override bool Phys2Coded_Atom(IValue physValue, ref IValue codedValue, out ConvResult convResult)
        {
            if (mIsCoded2Phys) {
                return InternalUtils.Error(out convResult, Conversions.Level.Error,
                    Validity.Undefined, ValidityDetail.InverseComputationNotAllowed);
            }

            double valueAtom;
            if (!physValue.Get(out valueAtom, out convResult)) {
                return false;
            }

            return Calculate(valueAtom, ref codedValue, out convResult);
        }

        /// <summary>
        /// Field input is never converted by a formula, in either direction.
        /// </summary>
        protected override bool Phys2Coded_Field(IValue physValue, ref IValue codedValue, out ConvResult convResult)
        {
            return InternalUtils.Error(out convResult, Conversions.Level.Error,
                Validity.IncorrectInputFormat, ValidityDetail.NoDetail);
        }

        public string FormulaStr { get; private set; }

        private readonly IFormula mFormula;
        /// <summary>
        /// True allows only coded-to-physical conversion; false allows only physical-to-coded.
        /// </summary>
        private readonly bool mIsCoded2Phys;

        /// <summary>
        /// Shared by both directions. A null formula fails with ComputationFailed. Otherwise the
        /// result is marked valid before Set runs; Set gets convResult by reference and may change
        /// it, and Set's return value becomes this method's result.
        /// </summary>
        private bool Calculate(double valueAtom, ref IValue value, out ConvResult convResult)
        {
            if ( mFormula == null ) {
                return InternalUtils.Error( out convResult, Conversions.Level.Error,
                    Validity.Undefined, ValidityDetail.ComputationFailed );
            }

            var result= mFormula.Calc( valueAtom );
            InternalUtils.ResultValid(out convResult);

            return value.Set( result, ref convResult );
        }
    }
}
