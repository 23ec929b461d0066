namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	#region Data type related

	/// <summary>
	/// Reports which data type is expected from the parameter prompt.
	/// </summary>
	internal enum ReportParameterDesignDataType
	{
		/// <summary>
		/// A bool data type.
		/// </summary>
		Boolean,

		/// <summary>
		/// A date data type.
		/// </summary>
		Date,

		/// <summary>
		/// A DateTime data type.
		/// </summary>
		DateTime,

		/// <summary>
		/// An integer data type.
		/// </summary>
		Integer,

		/// <summary>
		/// A float data type.
		/// </summary>
		Float,

		/// <summary>
		/// A string data type.
		/// </summary>
		String,
	}

	#endregion Data type related
}
