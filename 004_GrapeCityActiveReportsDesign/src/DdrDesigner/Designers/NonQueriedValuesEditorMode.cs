namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Operation mode of the non queried values editor.
	/// </summary>
	internal enum NonQueriedValuesEditorMode
	{
		/// <summary>
		/// Allows editing valid non-queried values.
		/// </summary>
		ValidValues,

		/// <summary>
		/// Allows setting default value. Only one value is available.
		/// </summary>
		DefaultValue,
	}
}
