/*
 * Draws a 2D area series whose top edge is a cardinal spline with the tension held in spine, and
 * gives the area depth by drawing border rectangles around it. FlushSegment trims duplicated-X end
 * points in the same way as the plain area renderer. It then steps side from -1 to 3, which fixes
 * the painting order: rear border, a side border, the curve shape with the filled region under it,
 * the other side border, and the front border. The rear and front borders are drawn only when the
 * renderer reports those directions visible. DrawSideBorder and DrawFrontBorder each move the
 * renderer's vectors onto the border's plane inside a RenderScope, prepare the fill and draw a
 * RectanglePath. FillUnderCurve closes the spline down to Y = 0 and fills it as a clip path.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Provides glyph for cubic area 2D chart.
    /// </summary>
    internal sealed class BackdropAreaRenderer : AreaSeries
    {
        public BackdropAreaRenderer(LabelLayer layer)
            : base(layer, true)
        {}

        /// <summary>
        /// Tension value passed to PlainLine and used as the AddCurve tension in FillUnderCurve, so
        /// both are built from the same number.
        /// </summary>
        private float spine = 0.5f;
        
        protected override void FlushSegment(GraphicsStateBase r, ArrayList al, SeriesDescriptor s) {
            // Only OutlineStyle series are drawn.
            if (!(s.Style is OutlineStyle)) {
                return;
            }
            if (al.Count < 2) {
                return;
            }
            int count = al.Count;
            int start = 0;
            // Same end trimming as the plain area renderer: a last point sharing its X with the
            // one before is dropped, and a first point sharing its X with the next is skipped.
            if (((PointF)al[count - 1]).X == ((PointF)al[count - 2]).X) {
                count --;
            }
            if (((PointF)al[0]).X == ((PointF)al[1]).X) {
                count --;
                start = 1;
            }
            if (count < 2) {
                return;
            }
            PointF[] points = new PointF[count];
            for (int j = 0; j < count; j ++) {
                points[j] = (PointF)(al[j + start]);
            }

            Backdrop backdrop = null;
            OutlineStyle bar = (OutlineStyle)(s.Style);
            if (bar.Highlight != null) {
                backdrop = bar.Highlight.bokl;
            }
            else if (bar.Fill != null)
                backdrop = bar.Fill.bokl;

            // Unlike the plain area renderer, this passes the style's Gap directly, together with
            // spine.
            PlainLine area = new PlainLine(bar.Stroke, backdrop, bar.Gap, spine, points);
            if (area.bnon != null && area.bnon.Weight == 0) {
                area.bnon = null;
            }
            // Each later pass paints over the earlier ones, so the rear border goes first and the
            // front border last.
            for (int side = -1; side < 4; side ++) {
                if (side == 1) { // fillings
                    if (area.bnon != null || area.bnoo != null) {
                        r.DrawObject(area);
                    }
                    // The region under the curve is filled whether or not the PlainLine above was
                    // drawn.
                    FillUnderCurve(r, bar.Stroke, backdrop, points);
                }
                else if (side == 0 || side == 2) { // top/bottom borders
                    // begin is always the untrimmed first point al[0], even when trimming started
                    // the points array at index 1.
                    PointF begin = (PointF)(al[0]);
                    // xAxes is true when OrtX is not visible. With OrtX visible, side 0 ends at
                    // points[0] and side 2 at the last point; otherwise the two are swapped.
                    bool xAxes = !r.CheckVisible(Vector3.OrtX);
                    PointF end = points[xAxes ? ((side == 0) ? points.Length - 1 : 0) : ((side == 0) ? 0 : points.Length - 1)];
                    // Zero-height borders are skipped. When no front point was trimmed, points[0]
                    // is al[0] itself, so the side that ends at points[0] is always skipped.
                    if (end.Y == begin.Y) {
                        continue;
                    }
                    DrawSideBorder(r, bar, begin, end);
                }
                else if (side == 3 || side == -1)
                    // front/rear borders
                    if (side == 3 && r.CheckVisible(-Vector3.OrtY) || side == -1 && r.CheckVisible(Vector3.OrtY)) {
                        // The front and rear borders run from al[0] to the last kept point and are
                        // skipped when both have the same X.
                        PointF begin = (PointF)(al[0]);
                        PointF end = points[points.Length - 1];
                        if (begin.X == end.X) {
                            continue;
                        }
                        else DrawFrontBorder(r, bar, begin, end);
                    }
            }
        }

        /// <summary>
        /// Sets the origin at (end.X, begin.Y) from FirstVector with local axes -OrtZ and OrtY,
        /// then draws a rectangle Gap wide and end.Y - begin.Y high. The fill is prepared against a
        /// rectangle whose height is maxY - ajue, not the border's own height.
        /// </summary>
        private void DrawSideBorder(GraphicsStateBase r, OutlineStyle bar, PointF begin, PointF end) {        
            using (new GraphicsStateBase.RenderScope(r)) {
                bool xAxes = r.SetVectors(
                    r.FirstVector + new Vector3(end.X, begin.Y, 0), -Vector3.OrtZ, Vector3.OrtY);
                float x = 0, y = 0;
                float width = bar.Gap;
                float height = maxY - ajue;

                // This always takes the Fill's bokl, while FlushSegment prefers the Highlight's.
                Backdrop backdrop = bar.Fill.bokl;

                RectangleF rectangle = new RectangleF(x, y, width, height);
                // A gradient backdrop with Gradient 0 is replaced by a solid Backdrop of
                // GraphicsColor2; any other backdrop is fitted to the rectangle instead.
                if (backdrop.GraphicsStyle == BackdropStyle.Gradient && backdrop.Gradient == 0) {
                    backdrop = new Backdrop(backdrop.GraphicsColor2);
                }
                else backdrop.FitToRectangle(rectangle);
                RectanglePath shape = new RectanglePath(bar.Stroke, backdrop, 0, 0, bar.Gap, end.Y - begin.Y);
                r.DrawObject(shape);
            }
        }
        /// <summary>
        /// Sets the origin at begin.X along FirstVector with local axes OrtX and -OrtZ. The fill
        /// rectangle uses the absolute width, while the drawn shape keeps the signed width end.X -
        /// begin.X, so it extends back toward begin when end lies to its left.
        /// </summary>
        private void DrawFrontBorder(GraphicsStateBase r, OutlineStyle bar, PointF begin, PointF end) {
            using (new GraphicsStateBase.RenderScope(r)) {
                bool xAxes = r.SetVectors(
                    r.FirstVector + new Vector3(begin.X, 0, 0), Vector3.OrtX, -Vector3.OrtZ);
                float x=0, y=0;
                float width = Math.Abs(end.X - begin.X);
                float height = bar.Gap;

                Backdrop backdrop = bar.Fill.bokl;

                RectangleF rectangle = new RectangleF(x, y, width, height);
                if (backdrop.GraphicsStyle == BackdropStyle.Gradient && backdrop.Gradient == 0) {
                    backdrop = new Backdrop(backdrop.GraphicsColor2);
                }
                else backdrop.FitToRectangle(rectangle);
                RectanglePath shape = new RectanglePath(bar.Stroke, backdrop, 0, 0, end.X - begin.X, bar.Gap);
                r.DrawObject(shape);
            }
        }

        /// <summary>
        /// Builds a closed figure: up from (first X, 0) to the first point, along the spline, then
        /// down to (last X, 0). For points (10,30), (20,50) and (30,20), the region is bounded by x
        /// = 10, the curve, x = 30 and y = 0.
        /// </summary>
        private void FillUnderCurve(GraphicsStateBase r, Line line, Backdrop backdrop, PointF[] points) {
            using (GraphicsPath path = new GraphicsPath()) {
                PointF from = points[0];
                path.AddLine(from.X, 0, from.X, from.Y);
                path.AddCurve(points, spine);
                PointF to = points[points.Length - 1];
                path.AddLine(to.X, to.Y, to.X, 0);
                path.CloseFigure();
                r.DrawBackdropClipPath(backdrop, path);
            }
        }

        /// <summary>
        /// Lists glyph-specific legend markers.
        /// </summary>
        /// <param name="series">Series which legend markers to be listed of.</param>
        public override LegendMarker[] GetLegendItems(SeriesDescriptor series) {
            // The legend shows area markers.
            return BuildLegendItems(series, StdLegendMarkers.Area);
        }
    }
}
