/*
 * Extension methods that turn a document Font into a GDI+ Font and back. They copy name, size,
 * charset and vertical flag, and cast style and unit by numeric value, so both enum pairs must
 * keep matching values. Each call creates a new Font that the caller owns.
 */
using System.Drawing;
using DRFont = GrapeCity.ActiveReports.Document.Drawing.Font;
using DRFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using DRGraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	internal static class ConversionTools
	{
		public static Font ToGdi(this DRFont font)
		{
			return new Font(font.Name, font.Size, (FontStyle)font.Style, (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		public static DRFont ToSection(this Font font)
		{
			return new DRFont(font.Name, font.Size, (DRFontStyle)font.Style, (DRGraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}
	}
}
