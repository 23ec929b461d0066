/*
 * Converts fonts and dash styles between System.Drawing and the report document's drawing types.
 * Fonts are rebuilt field by field, while style, unit and dash style are carried over by direct
 * enum casts.
 */
using GdiFont = System.Drawing.Font;
using SectionFont = GrapeCity.ActiveReports.Document.Drawing.Font;

using GdiDashStyle = System.Drawing.Drawing2D.DashStyle;
using SectionDashStyle = GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class FontConversions
	{
		public static GdiFont ToGdi(this SectionFont font)
		{
			// Each enum cast keeps the numeric value, so a member maps to whichever member of the
			// other enum has the same number.
			return new GdiFont(font.Name, font.Size, (System.Drawing.FontStyle)font.Style,
								(System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		public static SectionFont ToSection(this GdiFont font)
		{
			return new SectionFont(font.Name, font.Size,
				(GrapeCity.ActiveReports.Document.Drawing.FontStyle)font.Style,
				(GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		public static GdiDashStyle ToGdi(this SectionDashStyle style)
		{
			return (GdiDashStyle)style;
		}
	}
}
