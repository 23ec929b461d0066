/*
 * Creates spline segments from a SplineStyle's tension and pen, and draws each one once its points
 * are supplied.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TensionLinePainter : LineRenderer
    {
        override protected ChartDrawable InternalCreateLine(SeriesStyleBase segmentStyle)
        {
            SplineStyle style = segmentStyle as SplineStyle;
            // A Spline3D is returned for any style, but only a SplineStyle gives it a tension and
            // a pen.
            Spline3D spl = new Spline3D();
            if (style != null)
            {
                spl.Tension = style.Tension;
                spl.LineStyle = style.Line;
            }
            return spl;
        }

        override protected void DrawPolyline(Graphics3DBase device, ChartDrawable line, PointF[] points)
        {
            Spline3D spl = line as Spline3D;
            // Drawing needs at least two points and a pen.
            if (points.Length > 1)
            {
                if (spl.LineStyle != null)
                {
                    spl.Points = points;
                    device.Draw(spl);
                }
            }
        }
    }
}
