/*
 * Draws one pie from the first enabled series, sized to leave room for its labels and callouts,
 * and records its points in a PointLayout added to the output items. DrawSeries gets label and
 * margin sizes from MeasureLabels, derives the radius and calls the virtual RenderPieSlices.
 * RenderPieSlices turns each positive, unhidden point into a slice shape and feeds callout
 * placement. The protected helpers read per-point SliceStyle values, so subclasses that build
 * other slice shapes use the same settings.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using GrapeCity.ActiveReports.Chart.Core;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
    using GrapeCity.ActiveReports.Chart.Graphics;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;

    internal class PieLegendRenderer : SeriesRenderer
    {
        public PieLegendRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        public override System.Collections.IEnumerable GetVisibleSeries()
        {
            // Only the first enabled series is returned, so later enabled series never reach the
            // pie.
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            foreach (SeriesDescriptor series in this.Model.Series)
            {
                if (series.Enabled)
                {
                    result.Add(series);
                    break;
                }
            }

            return result;
        }

        public override void DrawSeries(GraphicsStateBase graphics, ref SeriesData data)
        {
            float width = this.Model.HorizontalAxis.Length;
            float height = this.Model.VerticalAxis.Length;
            SeriesDescriptor series = null;
            System.Collections.IEnumerable visibleSeries = this.GetVisibleSeries();
            foreach (SeriesDescriptor item in visibleSeries)
            {
                series = item;
                break;
            }

            // With no enabled series, no layout is added.
            if (series == null)
            {
                return;
            }

            SizeF labelSize, margins;
            this.MeasureLabels(graphics, series, out labelSize, out margins);
            PointLayout layout = new PointLayout(this.Model, data.offset, data.index, false);
            // One row with a slot per point. Slots for skipped points stay unset.
            layout.AllocatePoints(1, series.boro.Count);
            PointF center = new PointF(width / 2f, height / 2f);
            // Half of each axis, less the label room, is divided by 1 plus the margin factor.
            // Example: 200 by 100 with label size (20, 10) and margins (0.5, 0.5) gives min(80 /
            // 1.5, 40 / 1.5) = 26.7.
            float radius = System.Math.Min((width / 2f - labelSize.Width) / (1f + margins.Width), (height / 2f - labelSize.Height) / (1f + margins.Height));
            // A radius of 5 or less skips the slices, but the layout is still added with the
            // series.
            if (radius > 5f)
            {
                this.RenderPieSlices(graphics, center, radius, series, 0, ref layout);
            }

            layout.AddItem(series);
            data.Items.Add(layout);
        }

        public override int GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes index)
        {
            // A single value view sits at entry 0, and any other index gives -1.
            switch (index)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
                    return 1;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
                    return 0;
                default:
                    break;
            }

            return -1;
        }

        public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
        {
            return this.CollectLegendItems(series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
        }

        /// <summary>
        /// Label room is measured only when the series style is a SliceStyle with Shaded set and a
        /// point has a label. Width is the widest label plus its border on both sides. Height is
        /// half the tallest label plus one border, matching the half-axis subtraction in
        /// DrawSeries.
        /// </summary>
        private void MeasureLabels(GraphicsStateBase graphics, SeriesDescriptor series, out System.Drawing.SizeF labelSize, out System.Drawing.SizeF margins)
        {
            float labelWidth = 0f;
            float labelHeight = 0f;
            float marginWidth = 0f;
            float marginHeight = 0f;
            SliceStyle style = series.Style as SliceStyle;
            if (style != null)
            {
                // offset starts at the series Alpha and grows to the largest Alpha of any point
                // whose aixz check passes and whose style is a SliceStyle.
                float offset = style.Alpha;
                for (int count = series.boro.Count, i = 0; i < count; i++)
                {
                    SeriesMarker marker = series.Options[i].bolr;
                    if (style.Shaded && marker != null && marker.Label != null)
                    {
                        IItemRenderer label = marker.Label;
                        int borderWidth = 0;
                        if (label.boma != null && label.boma.Style != LabelBorderStyle.None)
                        {
                            borderWidth = label.boma.Weight;
                        }

                        TextLabel2 text = new TextLabel2(new GrapeCity.ActiveReports.Chart.Graphics.TextStyle() { Font = label.bomd.aivn }, PointF.Empty, this.Model.FormatLabel(series, i, label.bome));
                        RectangleF bounds = GeometryUtil.GetQuadBounds(graphics.GetPolygon(text, false));
                        labelWidth = System.Math.Max(labelWidth, bounds.Width + borderWidth * 2);
                        labelHeight = System.Math.Max(labelHeight, (bounds.Height / 2f) + borderWidth);
                    }

                    if (series.Options.aixz(i))
                    {
                        SliceStyle pointStyle = series.Options[i].bols as SliceStyle;
                        if (pointStyle != null)
                        {
                            offset = System.Math.Max(offset, pointStyle.Alpha);
                        }
                    }
                }

                // Example: an offset of 0.1 gives a width factor of 0.1 + 0.35 + 0.03 = 0.48 and a
                // height factor of 0.33. Without a series SliceStyle, both factors stay at 0.03.
                marginWidth += offset + 0.2f + 0.15f;
                marginHeight += offset + 0.2f;
            }

            marginWidth += 0.03f;
            marginHeight += 0.03f;
            margins = new System.Drawing.SizeF(marginWidth, marginHeight);
            labelSize = new System.Drawing.SizeF(labelWidth, labelHeight);
        }

        protected virtual void RenderPieSlices(GraphicsStateBase graphics, System.Drawing.PointF center, float radius, SeriesDescriptor series, int seriesIndex, ref PointLayout layout)
        {
            int pointCount = series.boro.Count;
            double total = series.boro.Aggregate(GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.PosSum);
            // An empty series, a non-positive sum of positive values, or a missing Style with bolz
            // unset draws nothing and leaves callouts unbuilt.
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

            // Radians per unit: with a total of 8, a value of 2 sweeps pi/2.
            float anglePerValue = (float)(2 * System.Math.PI / total);
            SliceStyle style = series.Style as SliceStyle;
            float startAngle = 0f;
            if (style != null)
            {
                startAngle = style.StartAngle;
            }

            System.Collections.Generic.List<ShapeBase2> shapes = new System.Collections.Generic.List<ShapeBase2>(pointCount);
            CalloutLayoutBase callouts = CalloutLayoutBase.CreateLayout(graphics, layout, series, seriesIndex, new System.Drawing.RectangleF(0, 0, this.Model.HorizontalAxis.Length, this.Model.VerticalAxis.Length));
            for (int i = 0; i < pointCount; i++)
            {
                float sliceRadius = radius * this.GetSliceSizeRatio(series, i);
                double value = series.boro[i];
                // Hidden rows and zero or negative values get no slice, and the running angle does
                // not advance for them.
                if (series.boro.IsRowHidden(i) || value <= 0)
                {
                    continue;
                }

                float sweep = (float)(value * anglePerValue);
                BackdropCircle slice = new BackdropCircle(series.GetBackdrop(i, new RectangleF(0, 0, sliceRadius, sliceRadius), false), series.GetLine(i), i, series.MouseHandler);
                bool reversed = this.IsSliceReversed(series, i);
                float explode = this.GetBorderWidth(series, i);
                float innerRatio = this.GetSliceRadiusRatio(series, i);
                // GetSliceRadiusRatio returns 0 without a point SliceStyle, so both values are
                // then 0.
                slice.EndValue = slice.StartValue = sliceRadius * innerRatio;
                slice.RadiusY = slice.RadiusX = sliceRadius;
                float midAngle = startAngle + sweep / 2f;
                if (reversed)
                {
                    midAngle = (float)(2 * System.Math.PI - (startAngle + sweep)) + sweep / 2f;
                }

                slice.StartAngle = startAngle;
                // Reversed slices are mirrored across the x axis, so a start of 0 with a sweep of
                // pi/2 becomes a start of 3pi/2.
                if (reversed)
                {
                    slice.StartAngle = (float)(2 * System.Math.PI - (startAngle + sweep));
                }

                slice.SweepAngle = sweep;
                // Explode moves the slice center along its middle angle by the slice radius times
                // the factor. Radius 40 with factor 0.25 at angle 0 shifts it 10 to the right.
                System.Drawing.SizeF offset = explode <= 0f ? System.Drawing.SizeF.Empty : PolarOffset(sliceRadius * explode, midAngle);
                slice.Center = center + offset;
                shapes.Add(slice);
                callouts.AddItem(i, center, innerRatio, explode, sliceRadius, midAngle);
                // The running start advances by the unmirrored sweep and is wrapped once when it
                // passes 2pi.
                if ((startAngle = startAngle + sweep) > System.Math.PI * 2)
                {
                    startAngle -= (float)System.Math.PI * 2;
                }
            }

            // All slices are drawn together, and callouts are placed afterwards.
            graphics.DrawCollection(shapes);
            callouts.ApplyLayout();
        }

        /// <summary>
        /// Returns the point SliceStyle Alpha, which callers use as the explode factor, or 0
        /// without a SliceStyle.
        /// </summary>
        protected float GetBorderWidth(SeriesDescriptor series, int index)
        {
            SliceStyle style = series.Options[index].bols as SliceStyle;
            if (style == null)
            {
                return 0f;
            }

            return style.Alpha;
        }

        /// <summary>
        /// True only when the point has a SliceStyle with Exploded set. Callers use it to mirror
        /// the slice angles.
        /// </summary>
        protected bool IsSliceReversed(SeriesDescriptor series, int index)
        {
            SliceStyle style = series.Options[index].bols as SliceStyle;
            if (style != null)
            {
                return style.Exploded;
            }

            return false;
        }

        /// <summary>
        /// The point SliceStyle Brightness, used as the inner radius ratio, or 0 without a
        /// SliceStyle.
        /// </summary>
        protected float GetSliceRadiusRatio(SeriesDescriptor series, int index)
        {
            SliceStyle style = series.Options[index].bols as SliceStyle;
            if (style == null)
            {
                return 0f;
            }

            return style.Brightness;
        }

        /// <summary>
        /// The point SliceStyle Scale multiplies the pie radius. Without a SliceStyle it returns 1,
        /// which keeps the full size.
        /// </summary>
        protected float GetSliceSizeRatio(SeriesDescriptor series, int index)
        {
            SliceStyle style = series.Options[index].bols as SliceStyle;
            if (style == null)
            {
                return 1f;
            }

            return style.Scale;
        }

        /// <summary>
        /// Cartesian offset for a distance along an angle given in radians.
        /// </summary>
        private static System.Drawing.SizeF PolarOffset(double distance, double angle)
        {
            return new System.Drawing.SizeF((float)(System.Math.Cos(angle) * distance), (float)(System.Math.Sin(angle) * distance));
        }
    }
}
