/*
 * Holds string names of the viewer and design namespaces, a PDF export class, and the assemblies
 * for design support and PDF export.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	internal static class WebViewerConstants
	{
		public const string WebViewerDesignNs = "GrapeCity.ActiveReports.Web.Design";

		public const string WebViewerNs = "GrapeCity.ActiveReports.Web";

		public const string PdfExportClass = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";

		public const string WebDesignAssemblyName = "SOLDENIX.ActiveReports.Web.Design";

		public const string PdfAssemblyName = "SOLDENIX.ActiveReports.Export.Pdf";
	}
}
