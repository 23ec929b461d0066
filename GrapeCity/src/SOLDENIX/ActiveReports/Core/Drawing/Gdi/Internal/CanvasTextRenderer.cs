/*
 * Draws text onto a GDI+ Graphics through a GraphicsCanvas that the constructor builds once. The
 * canvas uses the DPI that GetDpi derives from the Graphics and the chosen line-breaking
 * algorithm.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal
{
    internal class CanvasTextRenderer : ITextDrawer
    {
        private readonly IDrawingCanvas _canvas;

        public CanvasTextRenderer(
            Graphics graphics,
            GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory,
            LineBreakingAlgorithm lineBreaking
        )
        {
            _canvas = new GrapeCity.ActiveReports.Drawing.Core.GraphicsCanvas(new GdiGraphics(graphics, graphics.GetDpi()), fontsFactory,
                new GraphicsCanvas.CanvasSettings { LineBreaking = lineBreaking });
        }

        public void DrawString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF layoutRectangle,
            GrapeCity.ActiveReports.Drawing.StringFormatEx format)
        {
            // Each call makes a fresh solid brush and disposes it as soon as the string is drawn,
            // so no brush outlives the call.
            using (var brush = _canvas.CreateSolidBrush(foreColor))
            {
                _canvas.DrawString(value, font, brush, layoutRectangle, format);
            }
        }

    }
}
