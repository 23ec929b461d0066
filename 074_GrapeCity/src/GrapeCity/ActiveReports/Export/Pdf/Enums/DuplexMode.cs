// Written for this tree from its callers (074 Page/Settings.cs, 002 PdfExportOptions, CalroRenamics PdfRender):
// the paper handling preset of the PDF print dialog (the /Duplex viewer preference).
namespace GrapeCity.ActiveReports.Export.Pdf.Enums
{
	/// <summary>
	/// Specifies the paper handling that the print dialog of a PDF viewer starts with.
	/// </summary>
	public enum DuplexMode
	{
		/// <summary>Print single-sided (/Simplex).</summary>
		Simplex,
		/// <summary>Duplex, flipping on the long edge (/DuplexFlipLongEdge).</summary>
		DuplexFlipLongEdge,
		/// <summary>Duplex, flipping on the short edge (/DuplexFlipShortEdge).</summary>
		DuplexFlipShortEdge
	}
}
