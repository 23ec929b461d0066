/*
 * Converts text into a vector path for a font, string format and DPI.
 */
#nullable disable

namespace GrapeCity.ActiveReports.Drawing;

public interface ITextRenderingService
{
	PathEx DrawStringAsPath(FontInfo fontInfo, string text, StringFormatEx format, float dpi);
}
