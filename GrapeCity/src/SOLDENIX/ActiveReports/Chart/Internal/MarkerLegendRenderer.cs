/*
 * Draws each visible series as scaled point markers and records their positions in a PointLayout
 * that is added to the output items. DrawSeries first makes a pass that sizes the layout by series
 * count and longest point range. A second pass sets the size-mapping fields from the series style
 * and calls DrawPointMarkers, which reads those fields through ToMarkerSize. GetValueSeries and
 * GetPointRange are virtual so subclasses can supply other views and ranges. GetVisibleSeries is
 * enumerated three times, so rows line up only if it yields the same series each time.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using GrapeCity.ActiveReports.Chart.Core;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
    using System;
    using System.Collections;
    using System.Drawing;

    internal class MarkerLegendRenderer : SeriesRenderer
    {
        /// <summary>
        /// Per-series size mapping, written in DrawSeries and read by ToMarkerSize during the
        /// following DrawPointMarkers call.
        /// </summary>
        private float maxMarkerSize;
        private double sizeOffset;
        private double sizeScale = 1d;

        public MarkerLegendRenderer(LabelLayer layer)
            : base(layer)
        {
        }

        public override void DrawSeries(GraphicsStateBase graphics, ref SeriesData data)
        {
            System.Collections.IEnumerable visibleSeries = this.GetVisibleSeries();
            int seriesCount = 0;
            int maxPointCount = 0;
            foreach (SeriesDescriptor series in visibleSeries)
            {
                int first, last;
                this.GetPointRange(series, out first, out last);
                // The range is inclusive: first 0 and last 9 give 10 slots.
                maxPointCount = System.Math.Max(maxPointCount, last - first + 1);
                seriesCount++;
            }

            PointLayout layout = new PointLayout(this.Model, data.offset, data.index, false);
            layout.AllocatePoints(seriesCount, maxPointCount);

            int count = 0;
            foreach (SeriesDescriptor series in visibleSeries)
            {
                // A series without a MarkerStyle2 uses a circle style with no line for its size
                // settings.
                MarkerStyle2 style = series.Style as MarkerStyle2;
                if (style == null)
                {
                    style = new MarkerStyle2(null, SeriesMarker.MarkerType.Circle);
                }

                // The largest marker is the style Ratio times the shorter axis length. For
                // example, axes of 200 and 100 with Ratio 0.1 give 10.
                this.maxMarkerSize = System.Math.Min(this.Model.HorizontalAxis.Length, this.Model.VerticalAxis.Length) * style.Ratio;
                double maxValue = style.Value;
                double minValue = style.Limit;
                // A NaN Value or Limit is replaced by the maximum or minimum of the size view
                // found through the Value index.
                if (double.IsNaN(maxValue) || double.IsNaN(minValue))
                {
                    double min, max;
                    series.Entries[this.GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value)].GetMinMax(out min, out max);
                    if (double.IsNaN(maxValue))
                    {
                        maxValue = max;
                    }

                    if (double.IsNaN(minValue))
                    {
                        minValue = min;
                    }
                }

                this.sizeOffset = minValue;
                // The scale maps maxValue to maxMarkerSize - 1 before the offset is added: a size
                // of 10 and a maxValue of 50 give 9 / 50 = 0.18. A zero maxValue, or a size of 1
                // or less, sets the scale to 0, which leaves every marker at the offset clamped to
                // 1..maxMarkerSize.
                if (maxValue != 0.0 && this.maxMarkerSize > 1)
                {
                    this.sizeScale = System.Math.Abs((this.maxMarkerSize - 1) / maxValue);
                }
                else
                {
                    this.sizeScale = 0;
                }

                // count advances for each series and becomes that series' layout row.
                this.DrawPointMarkers(graphics, series, count++, layout);
            }

            layout.SetItems(this.GetVisibleSeries());
            data.Items.Add(layout);
        }

        protected void DrawPointMarkers(GraphicsStateBase graphics, SeriesDescriptor series, int seriesIndex, PointLayout layout)
        {
            int first, last;
            this.GetPointRange(series, out first, out last);
            // An empty range, such as last -1 for a series with no points, draws and records
            // nothing.
            if (last < first)
            {
                return;
            }

            SeriesView xValues, yValues, sizes;
            this.GetValueSeries(series, out xValues, out yValues, out sizes);
            // One MarkerGraphic is reset and drawn for each point instead of a new one per point.
            MarkerGraphic marker = new MarkerGraphic(SeriesMarker.MarkerType.None, PointF.Empty, 0f);
            for (int i = first; i <= last; i++)
            {
                if (yValues == null)
                {
                    continue;
                }

                // A point hidden in any of its views is skipped, and its layout slot is left
                // unset.
                if (yValues.IsRowHidden(i) || xValues.IsColumnHidden(i) || yValues.IsColumnHidden(i) || sizes.IsColumnHidden(i))
                {
                    continue;
                }

                // The scope ties the series mouse handler to point i while the marker is drawn.
                using (new ChartHelpers.MouseHandlerScope(series.MouseHandler, graphics, i))
                {
                    LineStyle2 lineStyle = series.Options[i].bols as LineStyle2;
                    MarkerStyle2 markerStyle = lineStyle as MarkerStyle2;
                    if (markerStyle == null)
                    {
                        // A point whose style is not a MarkerStyle2 has its LineStyle2, or null,
                        // wrapped into a circle marker style.
                        markerStyle = new MarkerStyle2(lineStyle, SeriesMarker.MarkerType.Circle);
                    }

                    PointF center = new PointF(this.Model.HorizontalAxis.ValueToPosition(xValues[i]), this.Model.VerticalAxis.ValueToPosition(yValues[i]));
                    marker.Shape = markerStyle.Marker;
                    marker.Outline = markerStyle.Outline;
                    marker.Center = center;
                    marker.Size = this.ToMarkerSize(sizes[i]);
                    if (markerStyle.Fill != null)
                    {
                        // The fill is fitted to the marker's bounding square. For example, center
                        // (40, 30) and size 10 give a rectangle from (35, 25) to (45, 35).
                        markerStyle.Fill.bokl.bnlt = true;
                        RectangleF bounds = new RectangleF(center.X, center.Y, 0f, 0f);
                        bounds.Inflate(marker.Size / 2f, marker.Size / 2f);
                        markerStyle.Fill.bokl.FitToRectangle(bounds);
                        marker.Fill = markerStyle.Fill.bokl;
                    }
                    else
                    {
                        marker.Fill = null;
                    }

                    // The layout point is the marker's bottom edge, stored at slot i - first of
                    // the series row.
                    center.Y += marker.Size / 2f;
                    layout.SetPoint(seriesIndex, i - first, center);
                    graphics.DrawObject(marker);
                }
            }
        }

        protected float ToMarkerSize(double value)
        {
            // Example with scale 0.18 and offset 0: a value of 25 gives 4.5. Results are clamped
            // to 1 through maxMarkerSize, and the value is cast to float before scaling.
            double size = (float)value * this.sizeScale + this.sizeOffset;
            size = System.Math.Min(this.maxMarkerSize, size);
            size = System.Math.Max(1d, size);
            return (float)size;
        }

        public override int GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes index)
        {
            // Entry layout: x at 0, y at 1 and sizes at 2, three views in all. Other indexes give
            // -1.
            switch (index)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count:
                    return 3;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value:
                    return 2;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.XValue:
                    return 0;
                case GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue:
                    return 1;
                default:
                    break;
            }

            return -1;
        }

        protected virtual void GetValueSeries(SeriesDescriptor series, out SeriesView xValues, out SeriesView yValues, out SeriesView sizes)
        {
            int count = series.Entries.Count;
            // Fewer views than the Count mapping throws InvalidOperationException, with a resource
            // message formatted with that count.
            if (count < GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count))
            {
                throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceStringTable.GetResourceString(7937), GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Count)));
            }

            xValues = series.Entries[GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.XValue)];
            yValues = series.Entries[GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.YValue)];
            sizes = series.Entries[GetSeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.Value)];
        }

        protected virtual void GetPointRange(SeriesDescriptor series, out int first, out int last)
        {
            // Defaults to every point of the series. An empty series gives last -1.
            first = 0;
            last = series.boro.Count - 1;
        }

        public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
        {
            return this.BuildLegendItems(series, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Bar);
        }
    }
}
