namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	/// <summary>
	/// Rdf is value 0; Txt is last at 10.
	/// </summary>
	internal enum ExportType
	{
		Rdf,
		Image,
		Pdf,
		Html,
		Word,
		Xls,
		Xml,
		Csv,
		Json,
		ExcelTD,
		Txt
	}
}
