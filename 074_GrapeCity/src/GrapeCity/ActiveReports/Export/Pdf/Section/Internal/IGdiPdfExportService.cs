using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.Internal
{
	/// <summary>
	/// Represents the interface for export of the section report document.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IGdiPdfExportService
	{
		/// <summary>
		/// Exports the section report document.
		/// </summary>
		/// <param name="document">Section report document to export.</param>
		/// <param name="exportSettings">Export settings.</param>
		/// <param name="outStream">Output stream.</param>
		void Export(SectionDocument document, RenderingSettings exportSettings, Stream outStream);
	}
}
