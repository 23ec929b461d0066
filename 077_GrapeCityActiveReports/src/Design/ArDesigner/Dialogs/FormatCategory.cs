namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/*
	 * FormatCategory - Defines the possible categories of formatting types in the
	 * style dialog
	 */
	internal enum FormatCategory
	{
		/// <summary>
		/// The numeric values are explicit, so reordering members does not change stored or mapped
		/// values.
		/// </summary>
		General = 0,
		Number = 1,
		Currency = 2,
		Date = 3,
		Time = 4,
		Percentage = 5,
		/// <summary>
		/// Custom is the last category; adding one after it extends the range of valid values.
		/// </summary>
		Custom = 6,
	}
}
