namespace Vector.Conversions.Conversions
{
	/// <summary>
	/// Plain holder; the definition object is kept by reference, not copied.
	/// </summary>
	public class Unit : IUnit
	{
		public Unit(string qualifier, string name, IUnitDefinition definition)
		{
			Qualifier = qualifier;
			Name = name;
			Definition = definition;
		}

		#region IUnit methods

		/// <summary>
		/// Gets or sets the qualifier.
		/// </summary>
		/// <value>
		/// The qualifier.
		/// </value>
		public string Qualifier { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name { get; set; }

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>
        /// The definition.
        /// </value>
        public IUnitDefinition Definition { get; set; }
		#endregion
	}
}
