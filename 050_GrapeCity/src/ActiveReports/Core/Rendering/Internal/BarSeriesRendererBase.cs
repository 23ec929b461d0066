/*
 * Lays out and draws one bar per data point for every visible series of a layer, placing the bars
 * side by side within each category cell. PrepareLayout must run first, because it sets the point
 * range, bar width and margin that ComputeBarBounds reads. Draw then asks the subclass's
 * GetBarShape for each non-null point and records marker positions. It sorts the shapes so those
 * far from the observer come first, draws them in that order, and draws markers last.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// <para>Base type for 2D and 3D bar charts.</para>
    /// </summary>
    internal abstract class BarSeriesRendererBase : SeriesRendererBase, IPointWidthHolder
    {
        /// <summary>
        /// These hold the first data index and the number of points kept after clipping to the X
        /// axis; PrepareLayout sets them.
        /// </summary>
        protected int FirstPointIndex;
        protected int PointCount;
        protected int VisibleSeriesCount;
        /// <summary>
        /// Width of one bar in world units, set by PrepareLayout.
        /// </summary>
        protected float BarWidth;
        protected float SpareWidth;
        private float pointWidth;
        /// <summary>
        /// Empty space on each side of a cell's bar group.
        /// </summary>
        protected float BarMargin;

        protected abstract void GetBarShape(ChartSeries2 view, int seriesNumber, int itemIndex, out ChartDrawable shape, out PointF barCenter);

        /// <summary>
        /// Slot of this renderer's first series within each cell; bars shift right by that many bar
        /// widths.
        /// </summary>
        public int InitSeriesNo { get; set; }

        /// <summary>
        /// Extra bar slots added to the divisor when a cell's width is shared among series.
        /// </summary>
        public int AdditionalSeriesCount { get; set; }

        /// <summary>
        /// <para>Constructor</para>
        /// </summary>
        protected BarSeriesRendererBase()
            : this(0.55f)
        {
        }

        /// <summary>
        /// NaN means no explicit hole value; getHoleValue maps NaN to the Y axis minimum.
        /// </summary>
        public double HoleValue = double.NaN;

        protected BarSeriesRendererBase(float pointWidth)
        {
            this.pointWidth = pointWidth;
        }

        public override void Draw(Graphics3DBase device)
        {
            PrepareLayout(device);

            // exit if there are no points in all visible series
            if (PointCount == 0 || VisibleSeriesCount == 0)
            {
                return;
            }

            List<BarShape> chartShapesInfoList = new List<BarShape>();
            IEnumerable sviewColl = GetFilteredSeriesColl();
            // seriesNumber starts at InitSeriesNo and advances only for views that have data, so a
            // view with a null or empty series takes no slot.
            int seriesNumber = InitSeriesNo;
            foreach (ChartSeries2 sview in sviewColl)
            {
                if (sview.Series == null || sview.Series.Count == 0)
                    continue;

                // Each view is limited by its own length past FirstPointIndex and by PointCount.
                // Example: FirstPointIndex 2, PointCount 5 and a view of 4 values give 2 bars.
                int iMax = System.Math.Min(sview.Series.Count - FirstPointIndex, PointCount);
                for (int i = 0; i < iMax; i++)
                {
                    int seriesIdx = FirstPointIndex + i;

                    // create shape and shift the shape to appropriate point position
                    ChartDrawable shape;
                    PointF barCenter;
                    // Null values are skipped entirely and get no marker position.
                    if (sview.Series.IsNull(seriesIdx)) continue;

                    GetBarShape(sview, seriesNumber, seriesIdx, out shape, out barCenter);

                    // A point without a shape still records its center; FlatBarSeriesRenderer and
                    // ShapedBarSeriesRenderer set that center to PointF.Empty.
                    PutMarkerPosition(seriesNumber - InitSeriesNo, i, barCenter);
                    if (shape != null)
                    {
                        BarShape shapeLayout =
                            new BarShape(shape, sview, seriesIdx, barCenter);
                        chartShapesInfoList.Add(shapeLayout);
                    }
                }
                ++seriesNumber;
            }

            // Farthest bars sort first, so drawing in list order leaves nearer bars on top.
            bool areWeSwappingAxes = Layer.AxisX.AxisDirection == AxisDirection.Y;
            BarShape.Comparer comparer = new BarShape.Comparer(device.GetObserverPoint(), areWeSwappingAxes);
            chartShapesInfoList.Sort(comparer);
            foreach (BarShape shapeInfo in chartShapesInfoList)
            {
                using (new DrawingScope(shapeInfo.SeriesView.ControlMouseHandler, device, shapeInfo.ItemIndex))
                {
                    device.Draw(shapeInfo.Shape);
                }
            }

            // Markers come after all bars, so no bar covers them.
            DrawMarkers(device, Layer);


        }

        public override LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
        {
            return CreateLegendMarkers(seriesView, StdLegendMarkers.Bar);
        }

        /// <summary>
        /// Bar series keep their values in series 0 and report one series per view; any other index
        /// gives -1.
        /// </summary>
        public override int SeriesIndex(SeriesIndexes idx)
        {
            int ret = -1;
            switch (idx)
            {
                case SeriesIndexes.Count:
                    ret = 1;
                    break;
                case SeriesIndexes.Value:
                case SeriesIndexes.YValue:
                    ret = 0;
                    break;
            }
            return ret;
        }

        protected virtual void PrepareLayout(Graphics3DBase device)
        {
            // looking for visible SeriesView
            int seriesIdxMax = 0;
            int seriesViewCount = 0;
            VisibleSeriesCount = 0;
            foreach (ChartSeries2 sview in Layer.SeriesViews)
            {
                if (sview.Visible)
                {
                    VisibleSeriesCount++;
                    seriesViewCount = System.Math.Max(seriesViewCount, sview.Series == null ? 0 : sview.Series.Count);
                }
            }

            if (VisibleSeriesCount == 0)
            {
                return;
            }

            // ClipRange narrows the range that starts at 0 with the longest visible series length
            // to what Layer.AxisX shows.
            ChartLayoutBase.ClipRange(ref seriesIdxMax, ref seriesViewCount, Layer.AxisX);

            // drawing settings
            if (seriesViewCount <= 0)
            {
                return;
            }

            FirstPointIndex = seriesIdxMax;
            PointCount = seriesViewCount;

            float barRenderWidth = Layer.AxisX.CellWidth;
            // Example: CellWidth 100, PointWidth 0.55, two visible series and no additional slots
            // give BarWidth 27.5 and BarMargin 22.5, so the bars cover 22.5 to 77.5 of the cell.
            BarWidth = barRenderWidth * PointWidth / (VisibleSeriesCount + AdditionalSeriesCount);
            BarMargin = barRenderWidth * (1.0f - PointWidth) / 2.0f;
        }

        public int SeriesCount
        {
            get
            {
                // Counts visible views afresh on each read, apart from the VisibleSeriesCount
                // field.
                return Layer.SeriesViews.Cast<ChartSeries2>().Count(view => view.Visible);
            }
        }

        static public double getHoleValue(double propHoleValue, ChartAxis axisX, ChartAxis axisY)
        {
            if (double.IsNaN(propHoleValue))
            {
                return axisY.Min;
            }
            return propHoleValue;
        }

        /// <summary>
        /// <para>Returns bar size and position.</para>
        /// </summary>
        protected virtual bool ComputeBarBounds(ChartSeries2 seriesView, int seriesNumber, int seriesIndex, ref RectangleF rect, ref PointF barCenter)
        {
            DataSeriesWrapper seriesColl = seriesView.Series;
            float holeValue = Layer.AxisY.ToWorldFromValue(Layer.AxisY.HoleValue);
            float seriesValue = Layer.AxisY.ToWorldFromValue(seriesColl[seriesIndex]);
            // A value below the hole value trades places with it, so the height is never negative;
            // isReversed records the swap.
            bool isReversed = holeValue > seriesValue;
            if (isReversed)
            {
                var val = holeValue;
                holeValue = seriesValue;
                seriesValue = val;
            }
            float srartX, endX;
            Layer.AxisX.GetPointBounds(seriesIndex, out srartX, out endX);
            float pointStart = srartX + BarWidth * seriesNumber + BarMargin;
            rect = new RectangleF(pointStart, holeValue, BarWidth, seriesValue - holeValue);
            // The bar is trimmed wherever it passes either end of the X axis world range, down to
            // zero width if it lies fully outside.
            float dist = Layer.AxisX.WorldX1 - rect.Left;
            if (dist > 0)
            {
                rect.X += dist;
                rect.Width = System.Math.Max(0f, rect.Width - dist);
            }

            dist = rect.Right - Layer.AxisX.WorldX2;
            if (dist > 0)
            {
                rect.Width = System.Math.Max(0f, rect.Width - dist);
            }

            // The anchor sits at the bar's horizontal middle and at its value end: the bottom edge
            // normally, the top edge after a swap. The result is false when the height or BarWidth
            // is below 80, and callers then drop the border; a bar 40 tall, for example, returns
            // false.
            barCenter = new PointF(rect.X + rect.Width / 2, isReversed ? rect.Top : rect.Bottom);
            return !(System.Math.Abs(rect.Height) < 80 || BarWidth < 80);
        }

        public float PointWidth
        {
            get
            {
                return pointWidth;
            }
            set
            {
                // The value is clamped to 0 through 20; values above 1 make BarMargin negative, so
                // the bar group becomes wider than the cell.
                pointWidth = System.Math.Min(System.Math.Max(0.0f, value), 20.0f);
            }
        }

    }


}
