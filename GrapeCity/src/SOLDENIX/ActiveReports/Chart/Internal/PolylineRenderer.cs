/*
 * Draws a 2D line series through the LineSeries2 pipeline. CreateGeometry returns a LineShape
 * carrying the DonutStyle's Stroke and InnerRatio, and DrawGeometry stores each point array in
 * bnoi and draws it.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Provides glyph for line 2D chart.
    /// </summary>
    internal sealed class PolylineRenderer : LineSeries2 {
        public PolylineRenderer(LabelLayer layer)
            : base(layer)
        {}

        protected override ShapeBase2 CreateGeometry(ElementStyle style) {
            DonutStyle obj = style as DonutStyle;
            // With any other style, a bare LineShape is returned without setting bnoj or bnok.
            LineShape shape = new LineShape();
            if (obj != null) {
                shape.bnoj = obj.Stroke;
                shape.bnok = obj.InnerRatio;
            }
            return shape;
        }

        protected override void DrawGeometry(GraphicsStateBase r, ShapeBase2 elt, PointF[] points, LineJoin join) {
            LineShape shape = elt as LineShape;
            // Drawing needs at least two points and a non-null bnoj.
            if (points.Length > 1) {
                if (shape.bnoj != null) {
                    shape.bnoi = points;
                    r.DrawObject(shape);
                }
            }
        }
    }
}
