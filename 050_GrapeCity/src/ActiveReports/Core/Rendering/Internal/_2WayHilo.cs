/*
 * Draws point-and-figure style columns. Each column spans a low and a high value and is filled
 * with box-sized cells: X marks for rising columns and circles for falling ones, with the
 * direction alternating column by column. TrendSeriesBase.DrawSeries takes the first series view
 * from GetFilteredSeriesColl and needs at least two points. It then calls the subclass's DrawBars
 * and draws the registered markers. DrawBars places each column in its category slot, registers a
 * marker at its centre, and passes the items through SortItems, which depth-sorts only when the
 * constructor flag asks for it.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Collections;
using System.Drawing;
using System;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class OpenCloseBarSeries : TrendSeriesBase
	{
		/// <summary>
		/// Passing false turns off depth sorting, so columns are drawn in data order.
		/// </summary>
		public OpenCloseBarSeries() : base(false) { }

		private const float GAP = 0.1f;

		/// <summary>
		/// SeriesSet holds the high values at index 0, the low values at 1 and optional data-point
		/// indices at 2; these indices report that layout.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes idx)
		{
			int n = -1;
			switch (idx)
			{
				case SeriesIndexes.Count:
					n = 2; //Use Min and Max for data point enumeration
					break;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					n = 0; //Use Max for min and max value determination
					break;
				case SeriesIndexes.DataPointIndex:
					n = 2;
					break;
			}
			return n;
		}

		public override int[] SeriesIndexA(SeriesIndexes idx)
		{
			switch (idx)
			{
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					// Both the high and the low series take part in finding the value range.
					return new int[] { 0, 1 };
			}
			return base.SeriesIndexA(idx);
		}

		protected override void DrawBars(Graphics3DBase device, ChartSeries2 sv, int startPoint)
		{
			IChartDataSeries max = (IChartDataSeries)sv.SeriesSet[0];
			IChartDataSeries min = (IChartDataSeries)sv.SeriesSet[1];
			int dataIndexIndex = SeriesIndex(SeriesIndexes.DataPointIndex);
			// The index series is optional; without it the column position i serves as the data
			// point index.
			IChartDataSeries dataIndexSer = (sv.SeriesSet.Count <= dataIndexIndex) ? null : (IChartDataSeries)sv.SeriesSet[dataIndexIndex];

			float boxSize = (sv.Style as KagiStyle).BoxSize;
			ArrayList coll = new ArrayList();

			bool ascending = true; // First box: true = ascending; false = descending
			for (int i = 0; i < max.Count; i++)
			{
				float left, right;
				int pos = firstIndex + i;
				Layer.AxisX.GetPointBounds(pos, out left, out right);

				double minValue = min[i], maxValue = max[i];

				// Only the first point may arrive reversed. Its values are swapped and the column
				// turns descending, so the alternation starts with O instead of X.
				if (i == 0 && minValue > maxValue)
				{
					double tmp = maxValue;
					maxValue = minValue;
					minValue = tmp;
					ascending = false; // first box is descending and starts at the bottom
				}
				float top = (float)Layer.AxisY.ToWorldFromValue(minValue);
				float bottom = (float)Layer.AxisY.ToWorldFromValue(maxValue);
				RectangleF box = new RectangleF(left, top, right - left, bottom - top);
				// The cell count is the range in box units, rounded. For example, low 10, high 25
				// and box size 5 give 3 cells; a range under half a box gives 0 cells and an empty
				// column.
				int count = Convert.ToInt32(Math.Round((maxValue - minValue) / boxSize));
				ChartDrawable m = CreateBarItem(box, ascending ? Direction.Uptrend : Direction.Downtrend, count, sv);
				if (m != null)
				{
					int dataPointIndex = dataIndexSer != null ? (int)dataIndexSer[i] : i;
					m.MouseInfo = sv.ControlMouseHandler;
					m.DataPointIndex = dataPointIndex;
					coll.Add(m);
				}
				// The direction flips after every point, whether or not an item was created.
				ascending = !ascending; //toggle direction for next box

				// The marker goes at the column centre, under series slot startPoint.
				PointF pts = new PointF((left + right) / 2, top + (bottom - top) / 2);
				PutMarkerPosition(startPoint, i, pts);
			}
			SortItems(coll, device);
			foreach (ChartDrawable marker in coll)
				marker.Draw(device);
		}

		protected ChartDrawable CreateBarItem(RectangleF bounds, TrendSeriesBase.Direction dir, int figureNum, ChartSeries2 sv)
		{
			KagiStyle cfig = sv.Style as KagiStyle;
			// Falling columns use DowntrendLine and rising ones UptrendLine, falling back to coral
			// and blue pens.
			Pen2 lStyle = dir == TrendSeriesBase.Direction.Downtrend ? cfig.DowntrendLine : cfig.UptrendLine;
			if (lStyle == null)
				lStyle = dir == TrendSeriesBase.Direction.Downtrend ? new Pen2(Color.Coral) : new Pen2(Color.Blue);
			return new FigureMarkerItem(lStyle, bounds, dir, figureNum);
		}

		private class FigureMarkerItem : ChartDrawable
		{
			private const float GAP = 0.05f;
			private Pen2 lineStyle;
			private RectangleF bounds;
			private TrendSeriesBase.Direction dir;
			private int figureNum;
			
			public FigureMarkerItem(Pen2 lineStyle, RectangleF bounds, TrendSeriesBase.Direction dir, int figureNum)
			{
				this.lineStyle = lineStyle;
				this.bounds = bounds;
				this.dir = dir;
				this.figureNum = figureNum;
			}

			protected override void DrawItem(Graphics3DBase device)
			{
				float x = bounds.X;
				float y = bounds.Y;
				float cellWidth = bounds.Width;
				// Each cell is an equal slice of the column, and GAP trims 5% off its top and
				// bottom. For example, height 100 with 4 cells gives 25-unit slices, each drawn
				// 22.5 high starting 1.25 into the slice.
				float cellHeight = bounds.Height / figureNum;
				float left = x;
				cellHeight *= (1 - 2 * GAP);
				// With figureNum 0 the loop body never runs, so nothing is drawn.
				for (int i = 0; i < figureNum; i++)
				{
					float top = y + (i + GAP) * bounds.Height / figureNum;
					if (dir == Direction.Uptrend)
					{
						// Rising cells draw two open diagonals that form an X across the full cell
						// width.
						PointF[] pts1 = new PointF[] { new PointF(left, top), new PointF(left + cellWidth, top + cellHeight) };
						PointF[] pts2 = new PointF[] { new PointF(left + cellWidth, top), new PointF(left, top + cellHeight) };
						device.DrawPolygon(lineStyle, pts1, false, false);
						device.DrawPolygon(lineStyle, pts2, false, false);
					}
					else
					{
						// Falling cells draw an ellipse fitted to the cell.
						device.DrawCircle(lineStyle, new PointF((left + cellWidth / 2), (top + cellHeight / 2)), cellWidth / 2, cellHeight / 2);
					}
				}
			}
		}
	}

	internal abstract class TrendSeriesBase : ChartLayoutBase
	{
		/// <summary>
		/// When true, SortItems depth-sorts the items, which must then implement ICenteredItem.
		/// </summary>
		private readonly bool needPresortMarkers;

		protected abstract void DrawBars(Graphics3DBase device, ChartSeries2 sv, int startPoint);

		protected TrendSeriesBase(bool needPresortMarkers)
		{
			this.needPresortMarkers = needPresortMarkers;
		}

		protected sealed override void DrawSeries(Graphics3DBase device, ChartLayer styleChart)
		{
			ChartSeries2 sv = null;
			foreach (ChartSeries2 v in GetFilteredSeriesColl())
			{
				sv = v;
				break;
			}
			if (sv == null)
				return;

			// At least two points are needed before anything, markers included, is drawn.
			if (sv.Series.Count >= 2)
			{
				ReserveSlots(visibleSeriesCount, pointCount);
				DrawBars(device, sv, 0);
				DrawMarkers(device, styleChart);
			}
		}

		/// <summary>
		/// Default layout: values come from series 0, and count and data point indices from series
		/// 1; other requests return -1.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes idx)
		{
			int n = -1;
			switch (idx)
			{
				case SeriesIndexes.Count:
					n = 1; //Use Max for data point enumeration
					break;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					n = 0; //Use Max for min and max value determination
					break;
				case SeriesIndexes.DataPointIndex:
					n = 1;
					break;
			}
			return n;
		}

		protected void SortItems(ArrayList coll, Graphics3DBase device)
		{
			if (needPresortMarkers)
				coll.Sort(new DepthComparer(device));
		}

		internal sealed class DepthComparer : IComparer
		{
			private Vector3d o;

			public DepthComparer(Graphics3DBase device)
			{
				this.o = device.GetObserverPoint();
			}

			public int Compare(object x, object y)
			{
				if (x == y) return 0;
				ICenteredItem xMarker = (ICenteredItem)x;
				ICenteredItem yMarker = (ICenteredItem)y;
				// Items farther from the observer along X compare as smaller, so sorting puts them
				// first and nearer items are drawn over them.
				double xDist = Math.Abs(o.X - xMarker.Center.X);
				return Math.Sign(Math.Abs(o.X - yMarker.Center.X) - xDist);
			}
		}

		internal enum Direction { Uptrend = 1, Downtrend = 2 }

		internal interface ICenteredItem
		{
			PointF Center { get; }
		}
	}
}
