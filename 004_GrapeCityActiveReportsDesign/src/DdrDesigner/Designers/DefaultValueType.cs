namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	#region Default value

	/// <summary>
	/// Defines the available types of default values to be applied to the parameter.
	/// </summary>
	internal enum DefaultValueType
	{
		/// <summary>
		/// No default value is defined.
		/// </summary>
		None,

		/// <summary>
		/// A default value from query.
		/// </summary>
		FromQuery,

		/// <summary>
		/// A predefined value is used.
		/// </summary>
		Predefined,
	}

	#endregion Default value
}
