using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Reads the watermark of a section PDF export from the viewer's export settings (written from its caller, declared
	/// nowhere): the keys the WebForms viewer's PDF options write (WatermarkTitle, WatermarkAngle, WatermarkColor as a
	/// signed ARGB integer, WatermarkFontName, WatermarkFontSize, WatermarkFontStyle as an integer, WatermarkPrintOnly);
	/// a missing or unreadable key keeps the watermark's value.
	/// </summary>
	internal static class PdfWatermarkSettingsExtensions
	{
		public static void ApplySettings(this PdfWatermarkSettings watermark, NameValueCollection settings)
		{
			if (settings == null)
				return;
			var text = settings["WatermarkTitle"];
			if (text != null) watermark.Text = text;
			var fontName = settings["WatermarkFontName"];
			if (!string.IsNullOrEmpty(fontName)) watermark.FontName = fontName;
			if (float.TryParse(settings["WatermarkAngle"], NumberStyles.Float, CultureInfo.InvariantCulture, out var angle)) watermark.Angle = (int)angle;
			if (int.TryParse(settings["WatermarkColor"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var argb)) watermark.Color = Color.FromArgb(argb);
			if (float.TryParse(settings["WatermarkFontSize"], NumberStyles.Float, CultureInfo.InvariantCulture, out var size)) watermark.FontSize = size;
			if (int.TryParse(settings["WatermarkFontStyle"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var style)) watermark.FontStyle = (FontStyle)style;
			if (bool.TryParse(settings["WatermarkPrintOnly"], out var printOnly)) watermark.PrintOnly = printOnly;
		}
	}
}
