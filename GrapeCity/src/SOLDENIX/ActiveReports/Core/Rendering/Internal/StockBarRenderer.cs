/*
 * Draws a reversal chart from paired high and low values. Each data point becomes a column
 * spanning its two values, alternating between uptrend and downtrend, and is filled with one X or
 * ellipse per box of the style's BoxSize. CreateSegment builds the columns, and SortSegments
 * leaves them unsorted because the base is constructed with false. Columns are then rendered, with
 * a marker at each column's center.
 */
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class StockBarRenderer : TrendRendererBase
    {
        private const float GAP = 0.1f;

        public StockBarRenderer()
            : base(false)
        {
        }

        public override int SeriesIndex(SeriesIndexes indType)
        {
            int seriesIndex = -1;
            switch (indType)
            {
                case SeriesIndexes.Count:
                    // Two value series hold the highs and lows; a third, if present, supplies data
                    // point indexes.
                    seriesIndex = 2;
                    break;
                case SeriesIndexes.Value:
                case SeriesIndexes.YValue:
                    seriesIndex = 0;
                    break;
                case SeriesIndexes.DataPointIndex:
                    seriesIndex = 2;
                    break;
            }
            return seriesIndex;
        }

        public override int[] SeriesIndexA(SeriesIndexes indType)
        {
            if (indType == SeriesIndexes.Value || indType == SeriesIndexes.YValue)
            {
                // Both the high and the low series count as value series.
                return new int[] { 0, 1};
            }
            return base.SeriesIndexA(indType);
        }

		protected override void DrawSegments(Viewport3D graphics, SeriesView connectorSeriesView, int n)
        {
            IChartValueSeries highValues = connectorSeriesView.SeriesSet[0];
            IChartValueSeries lowValues = connectorSeriesView.SeriesSet[1];
            int iIndex = this.SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.DataPointIndex);
            // Data point indexes come from the third series when it exists; otherwise the loop
            // index is used.
            IChartValueSeries pointIndSer = connectorSeriesView.SeriesSet.Count > iIndex ? connectorSeriesView.SeriesSet[iIndex] : null;
            float gapx = (connectorSeriesView.Style as TrendReversalStyle).BoxSize;

			ArrayList priceDataList = new ArrayList();
            bool isUp = true;
			for (int i = 0; i < highValues.Count; i++)
			{    
                // find the x-coords belonged to this series-index value
                float xmax, xmin;
                Layer.AxisX.GetPointBounds(startIndex + i, out xmin, out xmax);

                double close = lowValues[i], open = highValues[i];
                // Only the first point is checked: if its low exceeds its high, the two are
                // swapped and the chart starts in a downtrend.
                if (i == 0 && close > open)
                {
                    double temp = open;
                    open = close;
                    close = temp;
                    isUp = false;
                }
                // height holds the world y of close and width the world distance to open, so the
                // rectangle spans close to open vertically.
                float height = Layer.AxisY.ToWorldFromValue(close);
                float width = Layer.AxisY.ToWorldFromValue(open) - height;
				RectangleF bo = new RectangleF(xmin, height, xmax - xmin, width);
                // Example: high 20, low 14 and box size 2 give round(6 / 2) = 3 boxes.
                int boxCount = System.Convert.ToInt32(System.Math.Round((open - close) / gapx));
				Drawable intItem = this.CreateSegment(bo,
                    isUp ? Direction.Uptrend : Direction.Downtrend, boxCount, connectorSeriesView);
                PointF midPointItem;
				if (intItem != null)
				{
					int indSer = pointIndSer != null ? (int)pointIndSer[i] : i;
					intItem.Owner = connectorSeriesView.ControlMouseHandler;
					intItem.ZOrder = indSer;
					priceDataList.Add(intItem);
				}
                // Direction flips on every point regardless of the values.
                isUp = ! isUp;
                midPointItem = new PointF((xmin + xmax) / 2.0F, height + width / 2.0F);
                this.SetMarkerPosition(n, i, midPointItem);
			}

			this.SortSegments(priceDataList, graphics);

            // Now draw the sorted list
			foreach (Drawable px in priceDataList)
			{
				px.Render(graphics);
			}
        }

        protected Drawable CreateSegment(RectangleF bounds, Direction dir,
            int boxCount, SeriesView view)
        {
            TrendReversalStyle style = view.Style as TrendReversalStyle;
            // A missing pen falls back to coral for downtrend and blue for uptrend.
            Pen2 penStyle = dir == Direction.Downtrend ? style.DowntrendLine : style.UptrendLine;
            if (penStyle == null)
            {
                penStyle = dir == Direction.Downtrend ? new Pen2(Color.Coral) : new Pen2(Color.Blue);
            }
            return new TrendSegment(penStyle, bounds, dir, boxCount);
        }

		private class TrendSegment : Drawable
		{
			private const float GAP = 0.05F;
			private Pen2 penStyle;
			private RectangleF bounds;
			private Direction marketDirection;
			private int nofBoxes;

			public TrendSegment( Pen2 penStyle,
				RectangleF bounds,
				Direction marketDirection,
				int noOfBoxes ) : base()
			{
				this.penStyle = penStyle;
				this.bounds = bounds;
				this.marketDirection = marketDirection;
				nofBoxes = noOfBoxes;
			}

			protected override void RenderContent(Viewport3D graphics)
			{
				float x = bounds.X;
				float y = bounds.Y;
				float wd = bounds.Width;
				// Each box gets a slot of Height / nofBoxes, and its glyph is 90% of that slot,
				// starting 5% into it. Example: height 30 with 3 boxes gives slots of 10 and
				// glyphs 9 high at offsets 0.5, 10.5 and 20.5. With zero boxes the loop draws
				// nothing.
				float ht = bounds.Height / nofBoxes; // default rectsize
				float xpos = x;
				ht *= 0.9F;
				for (int i = 0; i < nofBoxes; ++i)
				{
					float ypos = y + (i + GAP) * bounds.Height / nofBoxes;
					// Uptrend boxes are an X made of two diagonals; downtrend boxes are an ellipse
					// filling the glyph area.
					if( this.marketDirection == Direction.Uptrend )
					{
						PointF[] p = {
										 new PointF(xpos, ypos),
										 new PointF(xpos+wd, ypos + ht)
									 };
						PointF[] q = {
										 new PointF(xpos + wd, ypos),
										 new PointF(xpos, ypos + ht)
									 };
						graphics.DrawPolygonTranslated(penStyle, p, false, false);
						graphics.DrawPolygonTranslated(penStyle, q, false, false);
					}
					else
						graphics.DrawEllipseTranslated(penStyle, new PointF(xpos + wd / 2F, ypos + ht / 2F), wd / 2F, ht / 2F);
				}
			}
		}

	}
}
