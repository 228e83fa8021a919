namespace Vector.Conversions.Conversions
{
	/// <summary>
	/// Error description from a conversion; the default constructor leaves AssignedText null.
	/// </summary>
	public class ConvResult
	{
		public ConvResult()
		{
		}

		/// <summary>
		/// Copy constructor: a null AssignedText becomes empty, so copies never hold null text. rhs
		/// must not be null.
		/// </summary>
		public ConvResult(ConvResult rhs)
		{
			Level = rhs.Level;
			Validity = rhs.Validity;
			ValidityDetail = rhs.ValidityDetail;
			AssignedText = rhs.AssignedText ?? string.Empty;
		}

		/// <summary>
		/// Gets the level of conversion result.
		/// </summary>
		/// <value>
		/// The level of conversion result.
		/// </value>
		public Level Level { get; set; }

		/// <summary>
		/// Gets the result of conversion from physical to symbolic.
		/// </summary>
		/// <value>
		/// The result of conversion from physical to symbolic.
		/// </value>
		public Validity Validity { get; set; }

		/// <summary>
		/// Gets the result of conversion from physical to symbolic.
		/// </summary>
		/// <value>
		/// The result of conversion from physical to symbolic.
		/// </value>
		public ValidityDetail ValidityDetail { get; set; }

		/// <summary>
		/// Gets the error string of conversion result.
		/// </summary>
		/// <value>
		/// The error string of conversion result.
		/// </value>
		public string AssignedText { get; set; }
	}
}
