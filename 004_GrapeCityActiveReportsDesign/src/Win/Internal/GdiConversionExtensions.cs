/*
 * Converts fonts and drawing enums between System.Drawing and the report model's own types. The
 * enum conversions are plain numeric casts, so they are correct only while both enums keep the
 * same values, member for member. Fonts are rebuilt in both directions from name, size, style,
 * unit, GDI charset and vertical flag.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GdiConversionExtensions
	{
		/// <summary>
		/// The unit is cast straight across, so a model unit maps to the GraphicsUnit with the same
		/// number.
		/// </summary>
		public static Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font) =>
			new Font(font.Name, font.Size, font.Style.ToGdi(), (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);

		public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this Font font) =>
			new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, font.Size, font.Style.ToSection(), (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);

		public static GrapeCity.ActiveReports.Document.Drawing.FontStyle ToSection(this FontStyle fontStyle) =>
			(GrapeCity.ActiveReports.Document.Drawing.FontStyle)fontStyle;

		public static FontStyle ToGdi(this GrapeCity.ActiveReports.Document.Drawing.FontStyle fontStyle) =>
			(FontStyle)fontStyle;

		public static DashStyle ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle dashStyle) =>
			(DashStyle)(int)dashStyle;

		public static StringAlignment ToGdi(this GrapeCity.ActiveReports.SectionReportModel.StringAlignment stringAlign) =>
			(StringAlignment)(int)stringAlign;

		public static HatchStyle ToGdi(this GrapeCity.ActiveReports.SectionReportModel.HatchStyle hatch) =>
			(HatchStyle)(int)hatch;
	}
}
