/*
 * Lays out a point-and-figure chart for the first visible series. ComputeBoxes turns the price
 * values into box rectangles in data units, giving each box one column unit, and RenderBoxes maps
 * them through the axes and draws them. PrepareData must run before drawing, because DrawBoxes
 * reads the box list it stores. When symmetric is set, boxes are collected and sorted by distance
 * from the observer before rendering; otherwise each is rendered as soon as it is built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class PointAndFigureRenderer : SeriesRenderer2
    {
        /// <summary>
        /// GAP is the inset on each side of a box within its unit-wide column.
        /// </summary>
        private const float GAP = 0.1f;
        /// <summary>
        /// Upper limit on the total number of boxes; above it the box size is scaled up.
        /// </summary>
        private const int MAX_DATA_POINTS = 1000;
        private double[] tickSteps;
        protected bool symmetric;
        private IList<PointAndFigureBox> priceDataList;
        public double[] TickSteps { get => this.tickSteps; }
		/// <summary>
		/// Returns the first series from GetFilteredSeriesColl, or null when none is visible.
		/// </summary>
		private SeriesView priceSeries
		{
			get
			{
				SeriesView connectorSeriesView = null;
				foreach (SeriesView px in this.GetFilteredSeriesColl())
				{
					connectorSeriesView = px;
					break;
				}

				return connectorSeriesView;
			}
		}

		public override bool IsAxisRanged => false;

		public override int SeriesIndex(SeriesIndexes indType)
        {
            int indSeries = -1;
            switch (indType)
            {
                // Reports one series, with values read from index 0.
                case SeriesIndexes.Count:
                    indSeries = 1;
                    break;
                case SeriesIndexes.Value:
                case SeriesIndexes.YValue:
                    indSeries = 0;
                    break;
                default:
                    break;
            }
            return indSeries;
        }

        public override void Draw(Viewport3D graphics)
        {
			this.RenderBoxes(graphics, this.Layer);
        }

        /// <summary>
        /// Makes two passes with the same reversal rules: the first only counts boxes to decide
        /// whether boxSize must grow, and the second builds the boxes with the final size. Fewer
        /// than two values yields null outputs.
        /// </summary>
        internal static void ComputeBoxes(IChartValueSeries seriesSet, float boxSize, out IList<PointAndFigureBox> priceDataList, out double[] tickValues)
        {
            if (seriesSet == null || seriesSet.Count < 2)
            {
                tickValues = null;
                priceDataList = null;
                return;
            }
            tickValues = new double[seriesSet.Count];
            priceDataList = new List<PointAndFigureBox>();

            TrendRendererBase.Direction direction;

            int unitCount = 0;
            double minv = seriesSet[0];
            double maxv = seriesSet[0];

            // start from 1 to retrieve trend
            for (int i = 1; i < seriesSet.Count; i++)
            {
                double point = seriesSet[i];
                // A move counts only when it reaches at least one box beyond the current range,
                // and the new edge is snapped to a whole number of boxes from the old edge.
                // Example with boxSize 2 and values 10, 15: maxv becomes 15 - (5 % 2) = 14, giving
                // round(4 / 2) = 2 boxes.
                if (point >= maxv + boxSize)
                {
                    direction = TrendRendererBase.Direction.Uptrend;
                    minv = maxv;
                    maxv = point - (point - maxv) % boxSize;
                }
                else if (point <= minv - boxSize)
                {
                    direction = TrendRendererBase.Direction.Downtrend;
                    maxv = minv;
                    minv = point + (minv - point) % boxSize;
                }
                else
                    continue;
                int boxNo = (int)System.Math.Round((maxv - minv) / boxSize);
                unitCount += boxNo;

                // The range then shrinks to the last box so the next reversal is measured from it;
                // in the example minv becomes 12.
                if (direction == TrendRendererBase.Direction.Uptrend)
                    minv = maxv - boxSize;
                else
                    maxv = minv + boxSize;
            }
            // The box size grows with the unit count, so 2500 units of size 2 give a size of 5.
            if (unitCount > MAX_DATA_POINTS)
                boxSize = boxSize * unitCount / MAX_DATA_POINTS;

            // The second pass restarts from the first value.
            minv = seriesSet[0];
            maxv = seriesSet[0];
            int offSet = 1;
            // recompile cause if boxSize value is changed
            int drawCount = 0;
            // Continuing the example with values 10, 15, 11, 7: 11 lies inside 10..14 and is
            // skipped. 7 is at or below 12 - 2, so it starts a downtrend with minv 7 + (5 % 2) = 8
            // and 2 boxes.
            while (offSet < seriesSet.Count)
            {
                double point = seriesSet[offSet];
                if (point >= maxv + boxSize)
                {
                    direction = TrendRendererBase.Direction.Uptrend;
                    minv = maxv;
                    maxv = point - (point - maxv) % boxSize;
                }
                else if (point <= minv - boxSize)
                {
                    direction = TrendRendererBase.Direction.Downtrend;
                    maxv = minv;
                    minv = point + (minv - point) % boxSize;
                }
                else
                {
                    offSet++;
                    continue;
                }
                int boxNo = (int)System.Math.Round((maxv - minv) / boxSize);
                // tickValues keeps the box count per data index; indexes with no move, including
                // 0, stay 0.
                tickValues[offSet] = boxNo;
                float subWidth = 1;
                float unit = boxSize;

                for (int cnt = 0; cnt < boxNo; cnt++)
                {
                    // Each box gets its own x unit (drawCount + cnt) with width 1 - 2*GAP. Uptrend
                    // boxes stack upward from minv, and downtrend boxes are listed top first. In
                    // the example, the up boxes sit at x 0.1 and 1.1 with y 10 and 12, and the
                    // down boxes at x 2.1 and 3.1 with y 10 and 8.
                    RectangleF subTrend = new RectangleF(drawCount + cnt * subWidth + GAP,
                        (float)minv + (direction == TrendRendererBase.Direction.Uptrend ? cnt : boxNo - cnt - 1) * unit,
                        (subWidth - GAP * 2), unit);

					// prepare priceData list
					PointAndFigureBox priceData = new PointAndFigureBox(subTrend, direction, offSet);

                    priceDataList.Add(priceData);
                }
                if (direction == TrendRendererBase.Direction.Uptrend)
                    minv = maxv - boxSize;
                else
                    maxv = minv + boxSize;

                drawCount += boxNo;
                offSet++;
            }
        }

        public void PrepareData()
        {
            SeriesView series = this.priceSeries;
            if (series == null) return;
            PointAndFigureStyle style = series.Style as PointAndFigureStyle;
            // Stores the boxes and tick steps in fields read by DrawBoxes and TickSteps; with no
            // visible series the fields keep their previous values.
            PointAndFigureRenderer.ComputeBoxes(series.Series, style.BoxSize, out this.priceDataList, out this.tickSteps);
        }

        public void AdjustRange(ref int nofPoints, ref int nofTicks)
        {
            // Clears the tick count and leaves nofPoints unchanged.
            nofTicks = 0;
        }

        protected void RenderBoxes(Viewport3D graphics, Series2 layer)
        {
			SeriesView series = this.priceSeries;
			if (series == null) return;
			IChartValueSeries seriesSet = series.Series;
			// Drawing needs at least two values, matching ComputeBoxes.
			if (seriesSet == null || seriesSet.Count < 2) return;
			int max = seriesSet.Count;

			if (max >= 2)
			{ // in minimum 2 series
				this.ReserveMarkers(1, max);
				this.DrawBoxes(graphics, series);
				this.DrawMarkers(graphics, layer);
			}
		}

        private void DrawBoxes(Viewport3D graphics, SeriesView series)
		{
			PointAndFigureStyle style = (PointAndFigureStyle)series.Style;
            double begin;
            int nDecs;

			this.Layer.AxisX.GetFirstTick(this.Layer.AxisX.MajorTick, out begin, out nDecs);
			// Box x values count from 0, so they are offset from the first major tick and shifted
			// half a unit to center boxes on the ticks.
			begin -= 0.5; // center aligned	
			ArrayList PointsToDraw = new ArrayList();
			int nLastDataPoint = -1;
			for (int i = 0; i < this.priceDataList.Count; ++i)
			{
				// set DataSeriesIndex for context-menu/tooltip to work
                PointAndFigureBox priceData = this.priceDataList[i];
                float x = this.Layer.AxisX.ToWorldFromValue(begin + priceData.Bounds.X, false);
                float y = this.Layer.AxisY.ToWorldFromValue(priceData.Bounds.Y);
                // Width and height are the world-space differences between the box's far edges and
                // x or y, so they follow the axis direction.
                float xmax = this.Layer.AxisX.ToWorldFromValue(begin + priceData.Bounds.X + priceData.Bounds.Width, false) - x;
                float ymax = this.Layer.AxisY.ToWorldFromValue(priceData.Bounds.Y + priceData.Bounds.Height) - y;

                RectangleF bounds = new RectangleF(x, y, xmax, ymax);

                Drawable intItem = this.CreateBox(bounds, priceData.Direction, style);
				if (intItem != null)
				{
					intItem.Owner = series.ControlMouseHandler;
					intItem.ZOrder = priceData.DataIndex;
					if (this.symmetric)
						PointsToDraw.Add(intItem);
				}

                PointF midPointItem = new PointF(x + bounds.Width / 2.0F, y + bounds.Height);
				// Only the first box of each data index sets its marker, at the box's x center and
				// at y + height.
				if (nLastDataPoint != priceData.DataIndex)
				{
					this.SetMarkerPosition(0, priceData.DataIndex, midPointItem);
				}
				nLastDataPoint = priceData.DataIndex;
				if (!this.symmetric)
					intItem?.Render(graphics);
			}
			if (this.symmetric)
			{
				// Sorts farthest-from-observer first; in this mode CreateBox results must
				// implement ICenteredItem or the comparer's cast throws.
				PointsToDraw.Sort(new TrendRendererBase.ObserverXComparer(graphics));
				foreach (Drawable pvi in PointsToDraw)
				{
					pvi.Render(graphics);
				}
			}
		}

        protected virtual Drawable CreateBox(RectangleF bounds, TrendRendererBase.Direction dir, PointAndFigureStyle style)
		{
			// A missing style backdrop falls back to coral for downtrend and blue for uptrend.
			BackdropFill fillStyle = (dir == TrendRendererBase.Direction.Downtrend ? style.BoxDownswingBackdrop : style.BoxUpswingBackdrop);
			if (fillStyle == null)
			{
				fillStyle = dir == TrendRendererBase.Direction.Downtrend ? new BackdropFill(Color.Coral) : new BackdropFill(Color.Blue);
			}
			return new RectangleShape(style.Line, fillStyle, bounds);
		}

		/// <summary>
		/// One box: its rectangle in data units, its trend direction and the index of the value
		/// that produced it.
		/// </summary>
		internal struct PointAndFigureBox
		{
			public RectangleF Bounds;
            public TrendRendererBase.Direction Direction;
            public int DataIndex;
            public PointAndFigureBox(RectangleF bounds, TrendRendererBase.Direction dir, int index)
            {
                this.Bounds = bounds;
                this.Direction = dir;
                this.DataIndex = index;
            }
        }
    }
}
