// Written for this tree from its callers (074 Page/Settings.cs, Section/PdfExport.cs, 002 PdfExportOptions,
// CalroRenamics PdfRender/PdfRenderContext): whether a PDF viewer may smooth images (/Interpolate).
namespace GrapeCity.ActiveReports.Export.Pdf.Enums
{
	/// <summary>
	/// Specifies whether images are interpolated when they are scaled up.
	/// </summary>
	public enum ImageInterpolation
	{
		/// <summary>No interpolation (/Interpolate false, the PDF default).</summary>
		None,
		/// <summary>Interpolation by the viewer (/Interpolate true).</summary>
		Default
	}
}
