using System.Collections.Specialized;
using System.Threading;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary>
	/// The PDF rendering extension, which the viewer's export and the web handlers create by its name and hand a
	/// report, a stream provider and the settings as names and values. Written from its callers, as the TXT rendering
	/// extension: the settings become PdfSettings and PdfExport writes the report into the primary stream. The viewer
	/// offers the export only for an extension that supplies its settings (IConfigurable).
	/// </summary>
	public sealed class PdfRenderingExtension : IRenderingExtension, IConfigurable
	{
		public ISettings GetSupportedSettings(bool fpl) => new PdfSettings();

		public void Render(IReport report, StreamProvider streams) => Render(report, streams, new NameValueCollection());

		public void Render(IReport report, StreamProvider streams, NameValueCollection settings) =>
			Render(report, streams, settings, CancellationToken.None);

		public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
		{
			var pdfSettings = new PdfSettings(settings ?? new NameValueCollection());
			streams.CreatePrimaryStream("application/pdf", "pdf");
			using (var stream = streams.GetPrimaryStream().OpenStream())
				new PdfExport(FontsFactory.Instance, null, new PdfExport.ExportSettings()).Export(report, stream, pdfSettings, cancel);
		}
	}
}
