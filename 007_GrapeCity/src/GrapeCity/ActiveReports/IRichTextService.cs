namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Renders the RTF of a section report's RichTextBox (written from its callers, SectionReport and
	/// WinCoreTools, which load it from Win.Services.RichTextService). The members that RichTextBox
	/// calls (CreateRichText, RenderBitmap, RenderMetafile) come with RichTextBox.
	/// </summary>
	public interface IRichTextService
	{
	}
}
