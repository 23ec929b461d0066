using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing.Gdi;

/// <summary>
/// Makes the GDI+ font of a <see cref="FontInfo"/> (written from its callers: the RText metrics factory's font cache
/// and the page designer's text editors). The size is in points; a weight of 700 or more is bold, and a double
/// underline is a single one, as the section document's canvas maps them.
/// </summary>
public static class FontInfoExtensions
{
	public static Font ToNative(this FontInfo fontInfo)
	{
		var style = fontInfo.Style == FontStyle.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
		if ((short)fontInfo.Weight >= 700)
			style |= System.Drawing.FontStyle.Bold;
		if ((fontInfo.Decoration & FontDecoration.Linethrough) != 0)
			style |= System.Drawing.FontStyle.Strikeout;
		if ((fontInfo.Decoration & (FontDecoration.Underline | FontDecoration.DoubleUnderline)) != 0)
			style |= System.Drawing.FontStyle.Underline;
		return new Font(fontInfo.Family, fontInfo.Size, style, GraphicsUnit.Point);
	}
}
