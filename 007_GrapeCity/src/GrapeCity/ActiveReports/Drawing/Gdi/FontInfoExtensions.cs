using System.ComponentModel;
using GdiFont = System.Drawing.Font;
using GdiFontStyle = System.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Drawing.Gdi;

/// <summary>
/// The GDI+ font of a <see cref="FontInfo"/> (declared nowhere; its callers are the page designer's
/// text editors and item designers and the rich text metrics factory): the family and point size,
/// italic, a weight of 700 or more as bold, line-through as strikeout and (double) underline as
/// underline, as the section document canvas maps them.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class FontInfoExtensions
{
	public static GdiFont ToNative(this FontInfo font)
	{
		var style = GdiFontStyle.Regular;
		if (font.Style == FontStyle.Italic)
			style |= GdiFontStyle.Italic;
		if ((short)font.Weight >= 700)
			style |= GdiFontStyle.Bold;
		if ((font.Decoration & FontDecoration.Linethrough) != 0)
			style |= GdiFontStyle.Strikeout;
		if ((font.Decoration & (FontDecoration.Underline | FontDecoration.DoubleUnderline)) != 0)
			style |= GdiFontStyle.Underline;
		return new GdiFont(font.Family, font.Size, style);
	}
}
