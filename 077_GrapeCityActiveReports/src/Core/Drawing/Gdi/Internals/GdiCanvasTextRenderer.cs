/*
 * Draws text onto a GDI+ Graphics through a GraphicsCanvas that wraps the Graphics directly, so
 * text is not rasterized off-screen first; the wrapper is built once with the DPI and line
 * breaking given to the constructor.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internals
{
	internal class GdiCanvasTextRenderer : GdiTextRendererBase
	{
		private readonly GrapeCity.ActiveReports.Drawing.IDrawingCanvas _canvas;

		public GdiCanvasTextRenderer(Graphics graphics, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking)
		{
			_canvas = new GraphicsCanvas(new GdiGraphicsAdapter(graphics, graphics.GetDpi()), fontsFactory, new GraphicsCanvas.CanvasSettings() { LineBreaking = lineBreaking });
		}

		public void DrawString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF layoutRectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format)
		{
			// A solid brush is created for each call and disposed as soon as the string is drawn.
			using (var brush = _canvas.CreateSolidBrush(foreColor))
			{
				_canvas.DrawString(value, font, brush, layoutRectangle, format);
			}
		}
	}
}
