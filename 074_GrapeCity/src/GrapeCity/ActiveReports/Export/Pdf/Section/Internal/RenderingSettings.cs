using GrapeCity.ActiveReports.Export.Pdf.Enums;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.Internal
{
	/// <summary>
	/// The section PdfExport's settings as it hands them to a GDI export service.
	/// </summary>
	public sealed class RenderingSettings
	{
		public WatermarkSettings WatermarkSettings { get; set; }
		public PdfSignature Signature { get; set; }
		public PdfSecurity Security { get; set; }
		public PrintPresets PrintPresets { get; set; }
		public PdfVersion Version { get; set; }
		public bool Compress { get; set; }
		public bool OptimizeMemory { get; set; }
		public string OptimizeMemoryLocation { get; set; }
		public int Resolution { get; set; }
		public ImageQuality ImageQuality { get; set; }
		public ImageInterpolation ImageInterpolation { get; set; }
		public bool ConvertMetaToPng { get; set; }
		public bool ExportBookmarks { get; set; }
		public string NeverEmbedFonts { get; set; }
		public string FontFallback { get; set; }
		public string PageRange { get; set; }
		public PdfDocumentOptions Options { get; set; }
	}
}
