using System.IO.Compression;

namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Rendering settings of the page PDF export (<see cref="Page.PdfSettings.RenderingInfo"/>). The export
	/// settings fill it by property name (PdfSettingsFactory); the PDF generator reads it.
	/// </summary>
	public sealed class RenderingInfo
	{
		/// <summary> PDF version or conformance level of the output. </summary>
		public PdfVersion Version { get; set; } = PdfVersion.Pdf14;
		/// <summary> Which fonts are embedded. </summary>
		public FontEmbedding EmbedFonts { get; set; } = FontEmbedding.Partial;
		/// <summary> Semicolon separated font names that are never embedded. </summary>
		public string NeverEmbedFonts { get; set; } = "";
		/// <summary> Compression of the content streams. </summary>
		public CompressionLevel Compression { get; set; } = CompressionLevel.Optimal;
		/// <summary> Writes a linearized (fast web view) file. </summary>
		public bool Linearization { get; set; }
		/// <summary> Streams pages to the output as they are rendered. </summary>
		public bool OptimizeLargeDocument { get; set; }
		/// <summary> The document opens the print dialog when opened. </summary>
		public bool PrintOnOpen { get; set; }
	}
}
