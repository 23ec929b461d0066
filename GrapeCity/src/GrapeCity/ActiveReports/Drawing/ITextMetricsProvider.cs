/*
 * Measures strings and reads font metrics for text layout. The width and height bounds default to
 * float.MaxValue, so they put no limit when omitted. GetFontFamily is marked obsolete.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Drawing;

public interface ITextMetricsProvider
{
	TextMetrics MeasureString(FontInfo font, string contentText, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue);

	FontMetrics GetFontMetrics(FontInfo font);

	[Obsolete("Don't use this method. Use IFontNameResolver.GetFontName instead")]
	string GetFontFamily(string fontFamily);
}
