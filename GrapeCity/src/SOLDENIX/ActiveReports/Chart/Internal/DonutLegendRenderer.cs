/*
 * Draws the pie from PieLegendRenderer as a ring by replacing RenderPieSlices, so each slice
 * becomes a LineEllipse with a hole sized by HoleRatio. Slice angles, mirroring, explode offsets
 * and callouts follow the same steps as the pie version. Shapes are built around the origin, and
 * the whole set is drawn after the graphics origin moves to the pie center and back along the
 * depth axis by the largest hole size.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using GrapeCity.ActiveReports.Chart.Core;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
    using System;
    using System.Collections;
    using System.Drawing;

    internal class DonutLegendRenderer : PieLegendRenderer
    {
        /// <summary>
        /// Fraction of each slice diameter left open as the hole. It starts at 0.2.
        /// </summary>
        private float holeRatio = 0.2f;

        public DonutLegendRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        public float HoleRatio
        {
            get
            {
                return this.holeRatio;
            }

            set
            {
                // Clamped into 0..1, so 1.5 is stored as 1 and -0.3 as 0.
                this.holeRatio = System.Math.Max(0, System.Math.Min(1, value));
            }
        }

        protected override void RenderPieSlices(GraphicsStateBase graphics, System.Drawing.PointF center, float radius, SeriesDescriptor series, int seriesIndex, ref PointLayout layout)
        {
            int pointCount = series.boro.Count;
            double total = series.boro.Aggregate(GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.PosSum);
            // Nothing is drawn for an empty series, for a non-positive sum of positive values, or
            // for a series with no Style and bolz unset. No callouts are created in those cases.
            if (pointCount <= 0)
            {
                return;
            }

            if (total <= 0)
            {
                return;
            }

            if (series.Style == null && !series.Options.bolz)
            {
                return;
            }

            // Radians per unit of value: with a total of 10, a value of 5 sweeps pi.
            float anglePerValue = (float)(2 * System.Math.PI / total);
            SliceStyle style = series.Style as SliceStyle;
            float startAngle = 0f;
            if (style != null)
            {
                startAngle = style.StartAngle;
            }

            // Keyed by point index. Only points that pass the hidden and positive checks get a
            // shape.
            System.Collections.Hashtable shapes = new System.Collections.Hashtable(pointCount);
            float maxHoleSize = 0f;
            CalloutLayoutBase callouts = CalloutLayoutBase.CreateLayout(graphics, layout, series, seriesIndex, new System.Drawing.RectangleF(0, 0, this.Model.HorizontalAxis.Length, this.Model.VerticalAxis.Length));
            for (int i = 0; i < pointCount; i++)
            {
                float sliceRadius = radius * this.GetSliceSizeRatio(series, i);
                // Example: radius 50, size ratio 1 and HoleRatio 0.2 give a hole size of 50 * 2 *
                // 0.2 = 20. The largest hole is tracked before the hidden and non-positive check,
                // so skipped points still count toward it.
                float holeSize = sliceRadius * 2 * this.holeRatio;
                if (maxHoleSize < holeSize)
                {
                    maxHoleSize = holeSize;
                }

                double value = series.boro[i];
                if (series.boro.IsRowHidden(i) || value <= 0)
                {
                    continue;
                }

                float radiusRatio = this.GetSliceRadiusRatio(series, i);
                float explode = this.GetBorderWidth(series, i);
                bool reversed = this.IsSliceReversed(series, i);
                float sweep = (float)(value * anglePerValue);
                float midAngle = startAngle + sweep / 2f;
                // A mirrored slice with a starting angle of 0 and a sweep of pi/2 is placed at
                // 3pi/2, with its middle at 7pi/4.
                if (reversed)
                {
                    midAngle = (float)(2 * System.Math.PI - (startAngle + sweep)) + sweep / 2f;
                }

                // Explode offset along the middle angle, scaled by the slice radius. It is passed
                // to the ellipse in place of a center, because the center comes from the origin
                // shift below.
                System.Drawing.PointF offset = new System.Drawing.PointF((float)System.Math.Cos(midAngle) * sliceRadius * explode, (float)System.Math.Sin(midAngle) * sliceRadius * explode);
                float sliceStart = startAngle;
                if (reversed)
                {
                    sliceStart = (float)(2 * System.Math.PI - (startAngle + sweep));
                }

                LineEllipse slice = new LineEllipse(series.GetLine(i), series.GetBackdrop(i, new System.Drawing.RectangleF(0, 0, sliceRadius, sliceRadius), false), offset, sliceRadius, sliceRadius, holeSize, sliceStart, sweep);
                // ScaleX takes the point's GetSliceRadiusRatio, which is 0 without a point
                // SliceStyle.
                slice.ScaleX = radiusRatio;
                if (series.MouseHandler != null)
                {
                    slice.bnnp = series.MouseHandler;
                    slice.bnno = i;
                }

                shapes[i] = slice;
                callouts.AddItem(i, center, radiusRatio, explode, sliceRadius, midAngle);
                // The running angle advances by the unmirrored sweep and wraps once it passes 2pi.
                if ((startAngle = startAngle + sweep) > System.Math.PI * 2)
                {
                    startAngle -= (float)System.Math.PI * 2;
                }
            }

            // The scope restores the graphics state after drawing. Inside it the origin moves to
            // the pie center and back along depth by maxHoleSize, and the axes are reset to OrtX
            // and OrtY.
            using (new GraphicsStateBase.RenderScope(graphics))
            {
                Vector3 origin = graphics.FirstVector;
                Vector3 xAxis = graphics.SecondVector;
                Vector3 yAxis = graphics.ThirdVector;
                Vector3 depthAxis = graphics.CrossVector;
                origin += xAxis * center.X + yAxis * center.Y - depthAxis * maxHoleSize;
                graphics.SetVectors(origin, Vector3.OrtX, Vector3.OrtY);
                graphics.DrawCollection(shapes.Values);
            }

            // Callouts are laid out only after all slices are drawn.
            callouts.ApplyLayout();
        }
    }
}
