/*
 * Draws a 2D line series as one LineShape per segment, and computes the vertical range of a spline
 * through the data. DrawSegment draws only for a DonutStyle series that has a Stroke and at least
 * two points. GetCurveBounds is also used by the area renderer's Convert.
 */
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Provides glyph for line 2D chart.
    /// </summary>
    internal sealed class LineSeriesRenderer : BarSeriesBase2, ICoordinateConverter {
        public LineSeriesRenderer(LabelLayer layer)
            : base(layer)
        {}

        /// <summary>
        /// Lists glyph-specific legend markers.
        /// </summary>
        /// <param name="series">Series which legend markers to be listed of.</param>
        public override LegendMarker[] GetLegendItems(SeriesDescriptor series) {
            return BuildLegendItems(series, StdLegendMarkers.Line);
        }

        protected override void DrawSegment(GraphicsStateBase r, ArrayList al, SeriesDescriptor s) {
            if (!(s.Style is DonutStyle)) {
                return;
            }
            // The break makes the body run at most once; the loop works as a guarded block that
            // requires a non-null Stroke.
            for (LineStyle2 q = (DonutStyle)(s.Style); q != null && q.Stroke != null; ) {
                if (al.Count >= 2) {
                    LineShape line = new LineShape(q.Stroke, (PointF[])
                        (al.ToArray(typeof(PointF))));
                    // The shape's bnok takes the style's InnerRatio.
                    line.bnok = ((DonutStyle)q).InnerRatio;
                    // The line is drawn only if the shape's bnoj is non-null.
                    if (line.bnoj != null) {
                        r.DrawObject(line);
                    }
                }
                break;
            }
        }

        public void Convert(IGridSource source, out double from, out double to) {
            GetCurveBounds(source, out from, out to);
        }

        /// <summary>
        /// X is the row index and Y is the value. Rows with values 3, hidden and 7 give the points
        /// (0,3) and (2,7), so hidden rows leave gaps in X rather than closing them up.
        /// </summary>
        internal static void GetCurveBounds(IGridSource src, out double from, out double to) {
            using (GraphicsPath path = new GraphicsPath()) {
                PointF[] pt = new PointF[src.Count];
                int count = 0;
                for (int j = 0; j < pt.Length; j ++) {
                    // Hidden rows are skipped; visible ones are packed at the front.
                    if (!src.IsRowHidden(j)) {
                        pt[count] = new PointF(j, (float)(src[j]));
                        count ++;
                    }
                }
                // The curve uses tension 0.5, and the bounds include any overshoot between points.
                // With fewer than two visible rows, the path stays empty.
                if (count > 1) {
                    Array.Resize(ref pt, count);
                    path.AddCurve(pt, 0.5f);
                }
                RectangleF bounds = path.GetBounds();
                // Min and Max make the result independent of which edge GetBounds reports as Top.
                from = Math.Min(bounds.Top, bounds.Bottom);
                to = Math.Max(bounds.Top, bounds.Bottom);
            }
        }
    }
}
