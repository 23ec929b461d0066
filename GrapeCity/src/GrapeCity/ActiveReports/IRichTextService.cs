namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Renders the RTF of a section report's RichTextBox (written from its callers, SectionReport,
	/// WinCoreTools and RichTextBox, which load it from Win.Services.RichTextService; the members
	/// are those RichTextBox calls, as that service implements them).
	/// </summary>
	public interface IRichTextService
	{
		string HtmlToRtf(string htmlContent, float widthInInches);

		float MeasureRtf(string rtfContent, float widthInInches);

		GrapeCity.ActiveReports.Document.Drawing.Image RenderBitmap(string rtfContent, float widthInInches, bool isBackgroundTransparent, float startPos, float endPos, float dpiY);

		GrapeCity.ActiveReports.Document.Drawing.Image RenderMetafile(string rtfContent, float widthInInches, float startPos, float endPos, float dpiY);

		IRichText CreateRichText();

		float CutRtf(string rtfContent, float widthInInches, float endPos);
	}
}
