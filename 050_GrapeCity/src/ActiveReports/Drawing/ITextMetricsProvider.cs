/*
 * Measures text and reads font metrics; the width and height bounds of MeasureString default to
 * float.MaxValue when omitted.
 */
namespace GrapeCity.ActiveReports.Drawing
{
	public interface ITextMetricsProvider
	{
		TextMetrics MeasureString(FontInfo font, string contentText, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue);

		FontMetrics GetFontMetrics(FontInfo font);

		/// <summary>
		/// Same signature as IFontNameResolver.GetFontFamily, and marked obsolete.
		/// </summary>
		[System.Obsolete("Don't use this method. Use IFontNameResolver.GetFontName instead")]
		string GetFontFamily(string fontFamily);
	}
}
