// Written for this tree from its callers (074 Page/Settings.cs and Internal/SettingNames.cs, CalroRenamics PdfRender):
// the copy count preset of the PDF print dialog (the /NumCopies viewer preference). The value is the number of
// copies; settings store it as that integer.
namespace GrapeCity.ActiveReports.Export.Pdf.Enums
{
	/// <summary>
	/// Specifies the number of copies that the print dialog of a PDF viewer starts with.
	/// </summary>
	public enum NumberOfCopies
	{
		/// <summary>One copy, the viewer default (no /NumCopies entry is written).</summary>
		Default = 1
	}
}
