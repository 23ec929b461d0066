/*
 * Builds filled-spline line segments whose width is capped at Layer.pxj times Layer.pxk, and draws
 * each one once its points are known.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BackdropLinePainter : LineRenderer
    {
        override protected ChartDrawable InternalCreateLine(SeriesStyleBase segmentStyle)
        {
            ThickSplineStyle style = segmentStyle as ThickSplineStyle;
            float width = System.Math.Min(style.Width, Layer.pxj * Layer.pxk);
            ChartDrawable segment = null;
            if (style != null)
            {
                // Points are left null here; DrawPolyline supplies them later.
                segment = new FilledSpline3D(style.Line, style.Backdrop.GraphicsBackdrop,
                    width, style.Tension, null);
            }
            return segment;
        }

        override protected void DrawPolyline(Graphics3DBase device, ChartDrawable line, PointF[] points)
        {
            FilledSpline3D pl = line as FilledSpline3D;
            // A single point cannot form a segment, so fewer than two points draws nothing.
            if (points.Length > 1)
            {
                pl.PointData = points;
                device.Draw(pl);
            }
        }
    }
}
