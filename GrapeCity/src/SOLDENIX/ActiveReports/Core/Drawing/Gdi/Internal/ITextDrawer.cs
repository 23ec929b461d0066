/*
 * Draws a string with a FontInfo, a color and a StringFormatEx inside a float layout rectangle.
 */
namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal
{
	using System.Drawing;
	using GrapeCity.ActiveReports.Drawing;

	internal interface ITextDrawer
	{
		void DrawString(string value, FontInfo font, Color foreColor, RectangleF layoutRectangle, StringFormatEx format);
	}
}
