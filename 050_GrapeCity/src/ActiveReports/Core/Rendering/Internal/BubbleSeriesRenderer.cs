/*
 * Draws bubble charts, where each point is a marker at its X and Y values whose diameter scales
 * with a third value. Draw first counts views and the longest point range to reserve marker slots.
 * For each view it then derives a scale from the style's or the data's maximum size and from the
 * axis world sizes, and DrawBubbles places the markers. The scale, maximum diameter and cached
 * axes are instance state that Draw sets per view and clears afterwards. Bubbles are drawn largest
 * first.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{

    /// <summary>
    /// <para>Base types for bubble chart</para>
    /// </summary>
    internal class BubbleSeriesRenderer : SeriesRendererBase
    {
        /// <summary>
        /// Diameter per unit of size value; a value of 0 makes every bubble the minimum size.
        /// </summary>
        private double coeff = 1;
        const double minBubbleSize = 1; // minimal size of a bubble


        double minValue;

        float maxDiam; // diameter of arc in a point with maximal value

        protected ChartAxis AxisX;
        protected ChartAxis AxisY;

        public override void Draw(Graphics3DBase device)
        {
            // The axes are cached for DrawBubbles and reset to null when Draw finishes.
            AxisX = Layer.AxisX;
            AxisY = Layer.AxisY;

            int seriesCount = 0;
            int seriesViewCount = 0;

            IEnumerable viewColl = GetFilteredSeriesColl();
            foreach (ChartSeries2 viewInfo in viewColl)
            {
                int firstSeries, lastSeries;
                GetPointRange(viewInfo, out firstSeries, out lastSeries);
                seriesViewCount = Math.Max(seriesViewCount, lastSeries - firstSeries + 1);
                ++seriesCount;
            }
            ReserveSlots(seriesCount, seriesViewCount);


            int index = 0;
            foreach (ChartSeries2 viewInfo in viewColl)
            {
                BubbleStyle style = viewInfo.Style as BubbleStyle;
                if (style == null)
                {
                    style = new BubbleStyle((GraphicStyle)null, Marker2.MarkerType.Circle);
                }
                // Example: world widths 400 and 300 with MaxBubbleSizeFactor 0.25 give maxDiam 75.
                maxDiam = (float)(Math.Min(AxisX.WorldWidth,
                                              AxisY.WorldWidth) * style.MaxBubbleSizeFactor);

                double maxSize = style.MaxValue;
                double minSize = style.MinValue;
                // A NaN style bound is filled in from the minimum and maximum of the value series,
                // which for bubbles is the size series at index 2.
                if (Double.IsNaN(maxSize) || Double.IsNaN(minSize))
                {
                    double val1, val2;
                    viewInfo.SeriesSet[SeriesIndex(SeriesIndexes.Value)].GetMinMax(out val1, out val2);
                    if (Double.IsNaN(maxSize))
                    {
                        maxSize = val2;
                    }
                    if (Double.IsNaN(minSize))
                    {
                        minSize = val1;
                    }
                }
                minValue = minSize;
                // A zero maximum, or a maximum diameter not above the minimum size, sets coeff to
                // 0, so every bubble is drawn at minBubbleSize.
                if (maxSize == 0 || maxDiam <= minBubbleSize)
                {
                    coeff = 0;
                }
                else
                {
                    // Example: maxDiam 41 and maxSize 20 give coeff 2; the absolute value keeps
                    // the scale positive for a negative maximum.
                    coeff = Math.Abs((maxDiam - minBubbleSize) / maxSize);
                }
                DrawBubbles(device, viewInfo, index++);
            }
            DrawMarkers(device, Layer);
            AxisX = null;
            AxisY = null;
        }

        protected void DrawBubbles(Graphics3DBase graphics, ChartSeries2 viewInfo, int viewIdx)
        {
            int firstSeries, lastSeries;
            GetPointRange(viewInfo, out firstSeries, out lastSeries);
            // An empty series gives lastSeries -1, so nothing is drawn.
            if (lastSeries < firstSeries)
            {
                return;
            }

            DataSeriesWrapper xValueColl;
            DataSeriesWrapper yValueColl;
            DataSeriesWrapper sizeValueColl;
            GetBubbleSeries(viewInfo, out xValueColl, out yValueColl, out sizeValueColl);
            Marker2 marker = new Marker2();
            marker.Visible = true;
            // The marker takes its 3D form whenever the plot area has a projection.
            marker.Is3D = Layer.PlotArea.Projection != ProjectionType.None;

            // sort series by value desc and draw the smallest bubble last
            foreach (BubblePoint item in BubblePointCollection.Create(xValueColl, yValueColl, sizeValueColl, firstSeries, lastSeries))
            {
                // Each point's own style is used; if it is not a BubbleStyle, it is wrapped in one
                // with a circle shape.
                GraphicStyle pointStyle = viewInfo.Point[item.Index].SeriesStyle as GraphicStyle;
                BubbleStyle style = pointStyle as BubbleStyle;
                if (style == null)
                {
                    style = new BubbleStyle(pointStyle, Marker2.MarkerType.Circle);
                }
                PointF point = new PointF(AxisX.ToWorldFromValue(item.X),
                                            AxisY.ToWorldFromValue(item.Y));
                marker.Type = style.BubbleShape;
                marker.Line = style.BorderLine;
                marker.Size = GetBubbleSize(item.Size);
                // One Marker2 serves every point, so a point without a backdrop keeps whatever
                // backdrop the previous point set.
                if (style.Backdrop != null)
                    marker.Backdrop = style.Backdrop.GraphicsBackdrop;

                // The marker position is offset by half the bubble diameter on Y and indexed
                // relative to firstSeries.
                PutMarkerPosition(viewIdx, item.Index - firstSeries, new PointF(point.X, point.Y + marker.Size / 2));
                using (new DrawingScope(viewInfo, graphics, item.Index))
                {
                    marker.Draw(graphics, point, string.Empty, null);
                }
            }

        }

        /// <summary>
        /// Maps a size value to a drawn diameter, clamped to the range minBubbleSize to maxDiam.
        /// Example: value 10 and coeff 2 give 21.
        /// </summary>
        protected float GetBubbleSize(double value)
        {
            // size could not be more than maxDiam and not less than minBubbleSize
            double size = (float)value * coeff + minBubbleSize;
            // Both clamps apply after scaling, so a maxDiam below minBubbleSize still yields
            // minBubbleSize.
            size = Math.Min(maxDiam, size);
            size = Math.Max(minBubbleSize, size);
            return (float)size;
        }

        /// <summary>
        /// These indexes match GetBubbleSeries: X in series 0, Y in 1, size (the value) in 2, and
        /// three series per view.
        /// </summary>
        public override int SeriesIndex(SeriesIndexes idx)
        {
            int ret = -1;
            switch (idx)
            {
                case SeriesIndexes.Count:
                    ret = 3;
                    break;
                case SeriesIndexes.Value:
                    ret = 2;
                    break;
                case SeriesIndexes.XValue:
                    ret = 0;
                    break;
                case SeriesIndexes.YValue:
                    ret = 1;
                    break;
            }
            return ret;
        }

        public override bool IsAxisRanged
        {
            get
            {
                return false;
            }
        }

        protected virtual void GetBubbleSeries(ChartSeries2 viewInfo, out DataSeriesWrapper xValueColl, out DataSeriesWrapper yValueColl, out DataSeriesWrapper sizeValueColl)
        {
            // A view with fewer than three series throws InvalidOperationException.
            if (viewInfo.SeriesSet.Count < 3)
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    "You should specify at least {0} series in the series view for this chart type", 3));
            }
            xValueColl = viewInfo.SeriesSet[0];
            yValueColl = viewInfo.SeriesSet[1];
            sizeValueColl = viewInfo.SeriesSet[2];
        }

        protected virtual void GetPointRange(ChartSeries2 viewInfo, out int firstSeries, out int lastSeries)
        {
            firstSeries = 0;
            // The default range covers the whole primary series; overrides can narrow it.
            lastSeries = viewInfo.Series.Count - 1;
        }

        public override LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendMarkers(seriesView, StdLegendMarkers.Bar);
        }

        public override bool ClippingRequired
        {
            get
            {
                return true;
            }
        }

        private sealed class BubblePointCollection : IEnumerable
        {
            private readonly System.Collections.Generic.List<BubblePoint> coll = new System.Collections.Generic.List<BubblePoint>();

            internal static BubblePointCollection Create(DataSeriesWrapper x, DataSeriesWrapper y, DataSeriesWrapper size, int first, int last)
            {
                var coll = new BubblePointCollection();
                for (int i = first; i <= last; ++i)
                {
                    // A point is kept only when Y exists, is not empty at that index, and none of
                    // X, Y or size is null there; a null Y series keeps no points.
                    if (y != null && !y.IsEmpty(i))
                    {
                        if (!x.IsNull(i) && !y.IsNull(i) && !size.IsNull(i))
                        {
                            coll.coll.Add(new BubblePoint(x[i], y[i], size[i], i));
                        }
                    }
                }
                coll.coll.Sort(new BubblePointComparer());
                return coll;
            }

            public IEnumerator GetEnumerator()
            {
                return coll.GetEnumerator();
            }

            internal sealed class BubblePointComparer : System.Collections.Generic.IComparer<BubblePoint>
            {
                public int Compare(BubblePoint x, BubblePoint y)
                {
                    // Larger sizes come first and equal sizes keep index order. Example: sizes 5,
                    // 9, 5 at indices 0, 1, 2 are drawn in the order 1, 0, 2.
                    int res = y.Size.CompareTo(x.Size);
                    if (res != 0)
                        return res;
                    else
                        return x.Index.CompareTo(y.Index);
                }
            }
        }

        /// <summary>
        /// Index is the position in the source series; it selects the point style, the drawing
        /// scope item and the marker slot.
        /// </summary>
        private struct BubblePoint
        {
            internal readonly double X;
            internal readonly double Y;
            internal readonly double Size;
            internal readonly int Index;
            internal BubblePoint(double x, double y, double z, int idx)
            {
                X = x;
                Y = y;
                Size = z;
                this.Index = idx;
            }
        }

    }

}
