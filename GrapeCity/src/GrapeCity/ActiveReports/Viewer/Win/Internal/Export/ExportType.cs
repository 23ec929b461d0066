/*
 * Enumerates eleven internal export targets, from Rdf through Txt.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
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
