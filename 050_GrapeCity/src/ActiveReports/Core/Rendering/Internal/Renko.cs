using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using static System.Math;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Box chart built from a single series: each move of at least BoxSize adds a column of boxes,
	/// and smaller moves are ignored.
	/// </summary>
	internal class PointAndFigureSeries : SeriesRendererBase
	{
		private const float GAP = 0.1f;

		private double[] ticksteps;
		private const int MAX_DATA_POINTS = 1000;

		protected bool sortItems;

		/// <summary>
		/// Filled by PrepareData; DrawBoxes needs it to be non-null, so PrepareData must run before
		/// drawing.
		/// </summary>
		private IList<FigureBox> activeSteps = null;

		public double[] TickSteps
		{
			get { return ticksteps; }
		}
		private ChartSeries2 FirstSeriesView
		{
			get
			{
				ChartSeries2 csv = null;
				foreach (ChartSeries2 ssv in GetFilteredSeriesColl())
				{
					csv = ssv;
					break;
				}
				return csv;
			}
		}
		public PointAndFigureSeries()
		{
			sortItems = false;
		}

		/// <summary>
		/// The X axis is not ranged from the data because column count depends on the box
		/// computation, not on the point count.
		/// </summary>
		public override bool IsAxisRanged
		{
			get
			{
				return false;
			}
		}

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
			}
			return n;
		}

		public override void Draw(Graphics3DBase device)
		{
			DrawFigures(device, Layer);
		}

		/// <summary>
		/// Gets a list of box steps and also a collection of separate tick counts.
		/// </summary>
		/// <param name="series">Source series</param>
		/// <param name="boxSize">Box dimension</param>
		/// <param name="steps">List of box steps</param>
		/// <param name="ticksteps">Tick count grouping</param>
		internal static void ComputeFigures(IChartDataSeries series, float boxSize, out IList<FigureBox> steps, out double[] ticksteps)
		{
			// With fewer than two values there is no move to measure, so both outputs are null.
			if (series == null || series.Count < 2)
			{
				ticksteps = null;
				steps = null;
				return;
			}
			ticksteps = new double[series.Count];
			steps = new List<FigureBox>();

			TrendSeriesBase.Direction dir;
			//counting the boxes in order to limit the max possible amount of the data points in case of too big overall X-range
			int totcnt = 0;
			double cmin = series[0];
			double val = series[0]; //before
			int i = 1;
			int cnt = 0;
			double vj;
			while (i < series.Count)
			{
				vj = series[i];
				// A rise of at least one box snaps the top down to a whole number of boxes; for
				// example, val 10, box 2, value 15 gives a top of 15 - 1 = 14.
				if (vj >= val + boxSize)
				{
					dir = TrendSeriesBase.Direction.Uptrend;
					cmin = val;
					val = vj - (vj - val) % boxSize;
				}
				else
				{
					// A move must fall at least one box below the current bottom to count as a
					// downtrend.
					if (!(vj <= cmin - boxSize))
					{
						i++; //value does not exceed the current box by @BoxSize
						continue;
					}
					dir = TrendSeriesBase.Direction.Downtrend;
					val = cmin;
					cmin = vj + (cmin - vj) % boxSize;
				}
				// For example, a bottom of 10 and a top of 14 with box 2 gives 2 boxes.
				int js = (int)Round((val - cmin) / boxSize); //count of boxes in the column
				totcnt += js;
				i++;
				// The next column starts one box back from the edge just reached, so reversals
				// overlap by one box.
				if (dir == TrendSeriesBase.Direction.Uptrend)
				{
					cmin = val - boxSize;
				}
				else
				{
					val = cmin + boxSize;
				}
				cnt += js;
			}
			// The first pass only counts boxes so the box size can be enlarged when there would be
			// more than MAX_DATA_POINTS; for example, 1500 boxes of size 10 give a box size of 15.
			if (totcnt > MAX_DATA_POINTS) //box size is adjusted depending on the amount of the boxes calculated
			{
				boxSize = boxSize * totcnt / MAX_DATA_POINTS;
			}

			//forming the columns
			cmin = series[0];
			val = series[0]; //before
			i = 1;
			int offsetX = 0;
			while (i < series.Count)
			{
				vj = series[i];
				if (vj >= val + boxSize)
				{
					dir = TrendSeriesBase.Direction.Uptrend;
					cmin = val;
					val = vj - (vj - val) % boxSize;
				}
				else
				{
					if (!(vj <= cmin - boxSize))
					{
						i++; //the following values are compared with the current box and not a new just formed one
						continue;
					}
					dir = TrendSeriesBase.Direction.Downtrend;
					val = cmin;
					cmin = vj + (cmin - vj) % boxSize;
				}
				int js = (int)Round((val - cmin) / boxSize);
				// Box count recorded against the index of the value that completed the column.
				ticksteps[i] = js;
				float ws = 1f; //If changed the columns will have blank space between them
				float hs = boxSize;
				for (int j = 0; j < js; j++)
				{
					// Each box is one X unit wide minus GAP on both sides; downtrend boxes are
					// listed top to bottom.
					RectangleF rect = new RectangleF(offsetX + j * ws + GAP, (float)cmin + ((dir == TrendSeriesBase.Direction.Uptrend) ? j : js - j - 1) * hs, ws - 2 * GAP, hs);
					var step = new FigureBox(rect, dir, i);
					steps.Add(step);
				}
				if (dir == TrendSeriesBase.Direction.Uptrend)
				{
					cmin = val - boxSize;
				}
				else
				{
					val = cmin + boxSize;
				}
				// Every box advances X by one unit, so all boxes in the chart sit side by side.
				offsetX += js;
				i++;
			}
		}

		public void PrepareData()
		{
			var sv = FirstSeriesView;
			if (sv == null)
				return;

			RenkoStyle f = sv.Style as RenkoStyle;
			ComputeFigures(sv.Series, (float)f.BoxSize, out activeSteps, out ticksteps);
		}

		public void AdjustRange(ref int startPoint, ref int pointCount)
		{
			pointCount = 0;
		}
		protected void DrawFigures(Graphics3DBase device, ChartLayer styleChart)
		{
			ChartSeries2 sv = FirstSeriesView;
			if (sv == null)
				return;
			IChartDataSeries ser = sv.Series;
			if (ser == null || ser.Count < 2)
				return;

			int n = ser.Count;

			if (n >= 2)
			{
				ReserveSlots(1, n);
				DrawBoxes(device, sv);
				DrawMarkers(device, styleChart);
			}
		}
		private void DrawBoxes(Graphics3DBase device, ChartSeries2 sv)
		{
			RenkoStyle ss = (RenkoStyle)sv.Style;

			double xStartOffset;
			int n;
			Layer.AxisX.GetFirstTick(Layer.AxisX.MajorTick, out xStartOffset, out n);
			// Shifts by half a unit so each box's unit slot is centred on the ticks.
			xStartOffset -= 0.5;
			ArrayList markersToDrawColl = new ArrayList();
			int prevIndex = -1;
			for (int i = 0; i < activeSteps.Count; i++)
			{
				FigureBox step = activeSteps[i];
				float left = (float)Layer.AxisX.ToWorldFromValue(xStartOffset + step.Bounds.X, false);
				float top = (float)Layer.AxisY.ToWorldFromValue(step.Bounds.Y);
				float right = (float)Layer.AxisX.ToWorldFromValue(xStartOffset + step.Bounds.X + step.Bounds.Width, false);
				float bottom = (float)Layer.AxisY.ToWorldFromValue(step.Bounds.Y + step.Bounds.Height);
				RectangleF bRect = new RectangleF(left, top, right - left, bottom - top);
				ChartDrawable m = CreateBoxItem(bRect, step.Direction, ss);

				if (m != null)
				{
					m.MouseInfo = sv.ControlMouseHandler;
					m.DataPointIndex = step.DataIndex;
					if (sortItems)
						markersToDrawColl.Add(m);

				}
				PointF plInt = new PointF(left + bRect.Width / 2, top + bRect.Height);

				// A column has several boxes with the same data index; only the first box records
				// the marker position.
				if (prevIndex != step.DataIndex) // to avoid doubles
					PutMarkerPosition(0, step.DataIndex, plInt);

				prevIndex = step.DataIndex;

				// When sorting is off, boxes are drawn immediately in computation order.
				if (!sortItems && m != null)
					m.Draw(device);
			}

			if (sortItems)
			{
				markersToDrawColl.Sort(new TrendSeriesBase.DepthComparer(device));
				foreach (ChartDrawable marker in markersToDrawColl)
					marker.Draw(device);
			}
		}

		protected virtual ChartDrawable CreateBoxItem(RectangleF bounds, TrendSeriesBase.Direction direction, RenkoStyle style)
		{
			ChartBackdrop frColor = (direction == TrendSeriesBase.Direction.Downtrend) ? style.BoxDownswingBackdrop : style.BoxUpswingBackdrop;
			if (frColor == null)
				frColor = (direction == TrendSeriesBase.Direction.Downtrend) ? new ChartBackdrop(Color.Coral) : new ChartBackdrop(Color.Blue);
			return new Rectangle2(style.Line, frColor, bounds);
		}

		/// <summary>
		/// Representation of a single box step.
		/// </summary>
		internal struct FigureBox
		{
			public RectangleF Bounds;
			public TrendSeriesBase.Direction Direction;
			public int DataIndex;

			public FigureBox(RectangleF bounds, TrendSeriesBase.Direction direction, int dataIndex)
			{
				this.Bounds = bounds;
				this.Direction = direction;
				this.DataIndex = dataIndex;
			}
		}
	}

	/// <summary>
	/// 3D variant drawing the boxes as depth-sorted parallelepipeds.
	/// </summary>
	internal sealed class Box3DSeries : PointAndFigureSeries
	{
		public Box3DSeries()
		{
			this.sortItems = true;
		}

		protected override ChartDrawable CreateBoxItem(RectangleF bounds, TrendSeriesBase.Direction direction, RenkoStyle style)
		{
			ChartBackdrop frColor = (direction == TrendSeriesBase.Direction.Downtrend) ? style.BoxDownswingBackdrop : style.BoxUpswingBackdrop;
			if (frColor == null)
				frColor = (direction == TrendSeriesBase.Direction.Downtrend) ? new ChartBackdrop(Color.Coral) : new ChartBackdrop(Color.Blue);
			return new Box3DItem(style.Line, frColor, bounds);
		}

		/// <summary>
		/// Drawing mechanism for a box step which has 3 dimensions.
		/// </summary>
		private class Box3DItem : ChartDrawable, TrendSeriesBase.ICenteredItem
		{
			private ChartDrawable stepparallelepiped;
			private PointF center;

			public PointF Center
			{
				get { return center; }
			}

			public Box3DItem(Pen2 lineStyle, ChartBackdrop fillStyle, RectangleF bounds)
			{
				Box3D ch = new Box3D(lineStyle, fillStyle, bounds);

				// Depth equal to the width gives the boxes a square footprint, and the Z offset
				// centres them on the plane.
				ch.Depth = bounds.Width;
				ch.OffsetZ = bounds.Width / 2.0f;
				stepparallelepiped = ch;
				center = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
			}

			protected override void DrawItem(Graphics3DBase device)
			{
				device.Draw(stepparallelepiped);
			}
		}
	}

	internal sealed class ClippedSeries : ClusteredSeriesRenderer
	{
		public override bool ClippingRequired
		{
			get
			{
				return true;
			}
		}
	}
}
