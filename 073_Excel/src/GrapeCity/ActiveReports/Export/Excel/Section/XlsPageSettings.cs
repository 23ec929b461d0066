using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Export.Excel.Section
{
	/// <summary>The print setup of the sheets that <see cref="XlsExport"/> writes.</summary>
	public sealed class XlsPageSettings
	{
		/// <summary>Overrides the pages' own orientation unless Unspecified.</summary>
		public PageOrientation Orientation { get; set; } = PageOrientation.Unspecified;

		/// <summary>The paper of the document's printer settings.</summary>
		internal PaperKind GetPaperKind(SectionDocument document) => (PaperKind)(int)document.Printer.PaperKind;
	}
}
