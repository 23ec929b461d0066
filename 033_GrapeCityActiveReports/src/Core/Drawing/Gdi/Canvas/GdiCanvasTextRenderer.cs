using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Canvas
{
	/// <summary>
	/// String render engine drawing through a GDI+ graphics adapter
	/// </summary>
	internal class GdiCanvasTextRenderer : TextRendererBase
	{
		private readonly IDrawingCanvas _canvas;

		/// <summary>
		/// Initializes a new instance of GdiCanvasTextRenderer class
		/// </summary>
		/// <param name="graphics">An instance of Graphics class</param>
		/// <param name="fontsFactory">An instance of IFontsFactory used to create font object</param>
		/// <param name="lineBreaking">A preferred line breaking algorithm if applicable.</param>
		public GdiCanvasTextRenderer(Graphics graphics, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking)
		{
		  // The adapter receives the DPI computed from PageUnit and PageScale, so text is laid out
		  // in the same units as the graphics coordinates.
		  _canvas = new GraphicsCanvas(
		    new GdiGraphicsAdapter(graphics, graphics.GetDpi())
		    , fontsFactory
		    , new GraphicsCanvas.CanvasSettings() { LineBreaking = lineBreaking }
		    );
		}

		/// <summary>
		/// Draw string in given bounds using given formatting and styling
		/// </summary>
		/// <param name="value">The string to be drawn</param>
		/// <param name="font">Font and style information to be applied on string drawing</param>
		/// <param name="foreColor">Text color of the string</param>
		/// <param name="layoutRectangle"> The bounding box for string in which text would be drawn</param>
		/// <param name="format">Format used to apply on string</param>
		public void DrawString(string value, FontInfo font, Color foreColor, RectangleF layoutRectangle, StringFormatEx format)
		{
			// The brush is created and disposed on every call. Unlike GdiTextPainter, the text is
			// drawn directly on the target surface with no intermediate bitmap.
			using (var brush = _canvas.CreateSolidBrush(foreColor))
				_canvas.DrawString(value, font, brush, layoutRectangle, format);
		}
	}
}
