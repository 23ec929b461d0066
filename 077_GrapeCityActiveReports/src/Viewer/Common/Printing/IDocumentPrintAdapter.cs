using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Viewer.Common.Printing
{
	/// <summary>
	/// Bundles the printer, print options and document model used for printing.
	/// </summary>
	internal interface IDocumentPrintAdapter
	{
		Printer Printer { get; }
		PrintOptions PrintOptions { get; }
		GrapeCity.Viewer.Common.Model.DocumentModel DocumentModel { get; }
	}
}
