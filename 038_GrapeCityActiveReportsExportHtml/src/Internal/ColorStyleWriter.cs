using System.Drawing;
using System.Globalization;
using System.Web.UI;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>Writes a colour style: #rrggbb for an opaque colour, rgba() for a translucent one, transparent for none.</summary>
	internal static class ColorStyleWriter
	{
		public static void WriteColor(HtmlTagWriter writer, HtmlTextWriterStyle style, Color color)
		{
			writer.AddStyleAttribute(style, ToCss(color));
		}

		public static string ToCss(Color color)
		{
			if (color.IsEmpty || color.A == 0)
				return "transparent";
			if (color.A == 255)
				return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);
			return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.###})", color.R, color.G, color.B, color.A / 255f);
		}
	}
}
