using System;
using Vector.Conversions.ByteStreams;
using Vector.Conversions.Conversions;

namespace Vector.Conversions.Utils
{
	/// <summary>
	/// Internal used static helper functions
	/// </summary>
	public static class InternalUtils
	{
		#region Const

		/// <summary>
		/// The defined limit for a conversion max bitlength
		/// </summary>
		public const Int32 CONV_MAX_BIT_LENGTH = 0x80000;

		/// <summary>
		/// Double tolerance used within conversion relevant computations <br/>
		/// Example: <br/>
		/// physValue = 1e-10 <br/>
		/// RawValue = 0 <br/>
		/// ToleranceChecker.IsEqual(0.0, 1e-10) is false, so a normal double comparison failed <br/>
		/// but [physValue - CMP_TOLERANCE ,physValue + CMP_TOLERANCE] = [ 0 ; 2e-10] <br/>
		/// contains 0, which will work with this CMP_TOLERANCE
		/// </summary>
		public const Double CMP_TOLERANCE = 1e-10;

		#endregion

		#region Conversion Utils

		/// <summary>
		/// Creates a <see cref="ConvResult"/> for error detection.
		/// </summary>
		public static Boolean Error(out ConvResult convResult, Level level, Validity validity, ValidityDetail validityDetail)
		{
			convResult = new ConvResult() { Level = level, Validity = validity, ValidityDetail = validityDetail };
			// This always returns false so callers can return the call's result directly as their
			// failure value.
			return false;
		}

		/// <summary>
		/// Creates a valid <see cref="ConvResult"/>
		/// </summary>
		public static Boolean ResultValid(out ConvResult convResult)
		{
			convResult = new ConvResult() { Level = Level.Ok, Validity = Validity.Valid, ValidityDetail = ValidityDetail.NoDetail };
			// This returns true so callers can return the call's result directly as their success
			// value.
			return true;
		}

		#endregion

		#region Text encodings

		/// <summary>
		/// Makes code page 1252, which the asc and utf8 conversions use, available on .NET;
		/// runs once when the assembly is loaded.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterCodePages()
		{
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		}

		#endregion
	}
}
