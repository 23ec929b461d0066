/*
 * Draws a 2D area series through the LineSeries2 pipeline. CreateGeometry makes a PlainLine from
 * an OutlineDonutStyle, and DrawGeometry stores each point array in its bnol and draws it.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Provides glyph for area 2D chart.
    /// </summary>
    internal sealed class FillSeriesRenderer : LineSeries2 {
        public FillSeriesRenderer(LabelLayer layer)
            : base(layer)
        {}

        protected override ShapeBase2 CreateGeometry(ElementStyle style) {
            ShapeBase2 res = null;
            // Any other style produces a null geometry.
            if (style is OutlineDonutStyle) {
                OutlineDonutStyle obj = (OutlineDonutStyle)style;
                res = new PlainLine(obj.Stroke, obj.Fill.bokl, obj.Gap, obj.OuterRatio, null);
            }
            return res;
        }

        protected override void DrawGeometry(GraphicsStateBase r, ShapeBase2 elt, PointF[] points, LineJoin join) {
            PlainLine n = elt as PlainLine;
            // Point arrays with fewer than two points are not drawn.
            if (points.Length > 1) {
                n.bnol = points;
                r.DrawObject(n);
            }
        }
    }
}
