using System;
using System.Collections.Specialized;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary> Provides a set of static methods for PdfExport. </summary>
	public static class PdfExportExtension
	{
		/// <summary> Render PageReport instance to stream </summary>
		public static void Render(this PdfExport export, IReport report, Stream stream, NameValueCollection settings = null)
		{
			// A null collection becomes an empty one, so the resulting settings hold only the
			// constructor defaults.
			Render(export, report, stream, new PdfSettings(settings ?? new NameValueCollection()));
		}

		/// <summary> Render PageReport instance to stream </summary>
		public static void Render(this PdfExport export, IReport report, Stream stream, PdfSettings settings = null)
		{
			// The stream is checked here as well so a null stream is reported before settings are
			// built; the report is checked by Export.
			if (stream == null) throw new ArgumentNullException(nameof(stream));

			var s = settings ?? new PdfSettings();
			export.Export(report, stream, s);
		}
	}
}
