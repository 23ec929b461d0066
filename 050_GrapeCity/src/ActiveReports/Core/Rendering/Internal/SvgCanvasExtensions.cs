/*
 * Draws an SVG image offset to (x, y), pushing canvas state before the prepended translation and
 * popping it afterwards so the offset is undone.
 */
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal static class SvgCanvasExtensions {
        public static void DrawSvg(this IDrawingCanvas canvas, float x, float y, SvgImage img) {
            canvas.PushState();
            canvas.Transform = MatrixEx.Translate(canvas.Transform, x, y, MatrixOrderEx.Prepend);
            img.Draw(canvas);
            canvas.PopState();
        }
    }
}
