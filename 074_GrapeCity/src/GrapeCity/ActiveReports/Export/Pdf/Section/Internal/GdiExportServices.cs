// Stand-in for the Windows GDI PDF export service that the section PdfExport asks for on Windows (a plug-in that this
// tree does not hold): it finds none, so the export takes its cross-platform path.
namespace GrapeCity.ActiveReports.Export.Pdf.Section.Internal
{
	internal static class GdiExportServices
	{
		/// <summary>The GDI export service, or null when none is installed (always here).</summary>
		public static IGdiPdfExportService GetGdiExportService() => null;
	}
}
