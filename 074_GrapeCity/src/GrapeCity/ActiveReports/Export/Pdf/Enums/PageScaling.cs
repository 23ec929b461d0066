// Written for this tree from its callers (074 Page/Settings.cs, 002 PdfExportOptions, CalroRenamics PdfRender):
// the page scaling preset of the PDF print dialog (the /PrintScaling viewer preference).
namespace GrapeCity.ActiveReports.Export.Pdf.Enums
{
	/// <summary>
	/// Specifies the page scaling that the print dialog of a PDF viewer starts with.
	/// </summary>
	public enum PageScaling
	{
		/// <summary>The viewer's own default (/AppDefault).</summary>
		AppDefault,
		/// <summary>No scaling (/None).</summary>
		None
	}
}
