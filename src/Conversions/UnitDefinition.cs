using System;

namespace Vector.Conversions.Conversions
{
    /// <summary>
    /// Contains physical dimensions and factor/offset information.
    /// </summary>
    public class UnitDefinition : IUnitDefinition
    {
        /// <summary>
        /// Exponents of the seven base dimensions; two units can be converted only if all seven are
        /// equal.
        /// </summary>
        private int mLengthExp;
        private int mMassExp;
        private int mTimeExp;
        private int mCurrentExp;
        private int mTemperatureExp;
        private int mMolarAmountExp;
        private int mLuminousIntensityExp;
        private double mFactor;
        private double mOffset;

        /// <summary>
        /// Construcst an unit definition instance.
        /// </summary>
        public UnitDefinition()
        {
            // initialization
            mLengthExp = 0;
            // Factor 0 makes GetSIValueInUnit return 0 until SetFactorAndOffset is called.
            mMassExp = 0;
            mTimeExp = 0;
            mCurrentExp = 0;
            mTemperatureExp = 0;
            mMolarAmountExp = 0;
            mLuminousIntensityExp = 0;
            mFactor = 0.0;
            mOffset = 0.0;
        }

        #region IUnitDefinition

        /// <summary>
        /// Gets the value of physical dimensions with the given index.
        /// </summary>
        /// <param name="index">Index of physical dimension to be requested.</param>
        /// <returns>
        /// Value of the physical dimension with the given index.
        /// </returns>
        /// <remarks>
        /// Indices are defined in <see cref="PhysicalDimensionIndex" />.
        /// </remarks>
        public int GetPhysicalDimension(PhysicalDimensionIndex index)
        {
            // An index not listed reads as exponent 0 rather than raising an error.
            switch (index)
            {
                case PhysicalDimensionIndex.LengthExp:
                    return mLengthExp;
                case PhysicalDimensionIndex.MassExp:
                    return mMassExp;
                case PhysicalDimensionIndex.TimeExp:
                    return mTimeExp;
                case PhysicalDimensionIndex.CurrentExp:
                    return mCurrentExp;
                case PhysicalDimensionIndex.TemperatureExp:
                    return mTemperatureExp;
                case PhysicalDimensionIndex.MolarAmountExp:
                    return mMolarAmountExp;
                case PhysicalDimensionIndex.LuminousIntensityExp:
                    return mLuminousIntensityExp;
                default:
                    //error: undefined enum
                    return 0;
            }
        }

        /// <summary>
        /// Gets the factor and the offset is valid and linear.
        /// </summary>
        /// <param name="factor">Factor value.</param>
        /// <param name="offset">Offset value.</param>
        public void GetFactorAndOffset(out double factor, out double offset)
        {
            // get values
            factor = mFactor;
            // Returned as stored, with no validation.
            offset = mOffset;
        }

        /// <summary>
        /// Converts the given physical value in current unit to an equivalent in SI units.
        /// </summary>
        /// <param name="value">Physical value in current unit.</param>
        /// <returns>
        /// The equivalent in SI units.
        /// </returns>
        public double GetValueInSI(double value)
        {
            // SI = value * factor + offset, e.g. factor 1 and offset 273.15 turn 20 into 293.15.
            return value*mFactor + mOffset;
        }

        /// <summary>
        /// Converts the given physical value in SI unit to an equivalent in current unit.
        /// </summary>
        /// <param name="value">The physical value in SI unit.</param>
        /// <returns>
        /// The equivalent value in current unit.
        /// </returns>
        public double GetSIValueInUnit(double value)
        {
            // Factors with magnitude below 1e-10 count as zero, and the result is then 0.0 instead
            // of infinity or NaN.
            if (!(Math.Abs(mFactor) < 1.0E-10))
            {
                // Inverse of GetValueInSI, e.g. (293.15 - 273.15) / 1 = 20.
                return (value - mOffset)/mFactor;
            }
            // avoid division by zero
            return 0.0;
        }

        /// <summary>
        /// Converts the given physical value in other unit to an equivalent in this unit.
        /// </summary>
        /// <param name="valueInOtherUnit">The physical value in other unit.</param>
        /// <param name="valueInThisUnit">The equivalent value in this unit.</param>
        /// <param name="otherUnit">The other unit.</param>
        /// <returns>
        /// True: conversion successful;
        /// false: otherwise.
        /// </returns>
        public bool Convert(double valueInOtherUnit, out double valueInThisUnit, IUnitDefinition otherUnit)
        {
            // test for same physical dimension
            if (!IsPhysicalDimensionEqual(otherUnit))
            {
                // error: physical dimensions not equal
                valueInThisUnit = 0.0;
                // The out value is set to 0.0 so it is defined on failure.
                return false;
            }

            // convert to SI base
            double siValue = otherUnit.GetValueInSI(valueInOtherUnit);

            // convert from SI base
            valueInThisUnit = GetSIValueInUnit(siValue);

            // The conversion goes through SI, so a zero factor in this unit yields 0.0 while still
            // returning true.
            return true;
        }

        /// <summary>
        /// Gets flag which indicates whether the physical dimensions of the other unit are equal to this unit.
        /// </summary>
        /// <param name="unit">The other unit .</param>
        /// <returns>
        /// True if physical dimensions are equal; false otherwise.
        /// </returns>
        /// <remarks>
        /// See <see cref="PhysicalDimensionIndex" /> for enumeration of physical dimension units.
        /// </remarks>
        public bool IsPhysicalDimensionEqual(IUnitDefinition unit)
        {
            // PhysicalDimensionIndex.LengthExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.LengthExp) != mLengthExp)
            {
                // Every exponent has to match; the first difference ends the check. unit must not
                // be null.
                return false;
            }

            // PhysicalDimensionIndex.MassExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.MassExp) != mMassExp)
            {
                return false;
            }

            // PhysicalDimensionIndex.TimeExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.TimeExp) != mTimeExp)
            {
                return false;
            }

            // PhysicalDimensionIndex.CurrentExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.CurrentExp) != mCurrentExp)
            {
                return false;
            }

            // PhysicalDimensionIndex.TemperatureExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.TemperatureExp) != mTemperatureExp)
            {
                return false;
            }

            // PhysicalDimensionIndex.MolarAmountExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.MolarAmountExp) != mMolarAmountExp)
            {
                return false;
            }

            // PhysicalDimensionIndex.LuminousIntensityExp
            if (unit.GetPhysicalDimension(PhysicalDimensionIndex.LuminousIntensityExp) != mLuminousIntensityExp)
            {
                return false;
            }

            // all physical dimensions are equal
            return true;
        }

        /// <summary>
        /// Sets value of physical dimensions with the given index.
        /// </summary>
        /// <param name="index">Index of physical dimension to be changed.</param>
        /// <param name="value">Value to be set.</param>
        /// <remarks>
        /// Indices are defined in <see cref="PhysicalDimensionIndex" />.
        /// </remarks>
        public void SetPhysicalDimension(PhysicalDimensionIndex index, int value)
        {
            // An index not listed is ignored without any error.
            switch (index)
            {
                case PhysicalDimensionIndex.LengthExp:
                    mLengthExp = value;
                    break;
                case PhysicalDimensionIndex.MassExp:
                    mMassExp = value;
                    break;
                case PhysicalDimensionIndex.TimeExp:
                    mTimeExp = value;
                    break;
                case PhysicalDimensionIndex.CurrentExp:
                    mCurrentExp = value;
                    break;
                case PhysicalDimensionIndex.TemperatureExp:
                    mTemperatureExp = value;
                    break;
                case PhysicalDimensionIndex.MolarAmountExp:
                    mMolarAmountExp = value;
                    break;
                case PhysicalDimensionIndex.LuminousIntensityExp:
                    mLuminousIntensityExp = value;
                    break;
            }
        }

        /// <summary>
        /// Sets the factor and the offset is valid and linear.
        /// </summary>
        /// <param name="factor">Factor value.</param>
        /// <param name="offset">Offset value.</param>
        /// <remarks>
        /// Physical = factor * coded + offset.
        /// </remarks>
        public void SetFactorAndOffset(double factor, double offset)
        {
            // set values
            mFactor = factor;
            // No check is made for a zero factor here; GetSIValueInUnit handles it instead.
            mOffset = offset;
        }

        #endregion
    }
}
