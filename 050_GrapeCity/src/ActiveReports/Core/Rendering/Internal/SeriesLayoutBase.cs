/*
 * A single-series point-by-point layout and the drawables it renders. SeriesLayoutBase limits the
 * filtered series to the first visible one. It calls BeginSeries once, ComputePoint for each
 * non-empty point in the clipped range, and EndSeries, then places markers at the positions
 * ComputePoint returned. CandlestickBar and OhlcBar are drawables that hold one point's high, low,
 * open and close in world units and draw them from a style.
 */
#nullable disable
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class SeriesLayoutBase: ChartLayoutBase
	{
		protected abstract void BeginSeries(Graphics3DBase device, ChartSeries2 view);

		protected abstract void EndSeries(Graphics3DBase device, ChartSeries2 view);

		protected abstract void ComputePoint(Graphics3DBase device, float x, int pointIdx, out PointF markPos);

		/// <summary>
		/// Returns at most one series, the first visible one, so these layouts ignore every other
		/// series.
		/// </summary>
		public override IEnumerable GetFilteredSeriesColl()
		{
			ArrayList visibleSeries = new ArrayList();
			foreach (ChartSeries2 seriesView in this.Layer.SeriesViews)
			{
				if (seriesView.Visible)
				{
					visibleSeries.Add(seriesView);
					break;
				}
			}
			return visibleSeries;
		}

		protected override void DrawSeries(Graphics3DBase device, ChartLayer chartLayer)
		{
			ChartSeries2 viewInfo = null;
			foreach (object obj in this.GetFilteredSeriesColl())
			{
				viewInfo = (ChartSeries2)obj;
				break;
			}
			if (viewInfo == null)
			{
				return;
			}
			// Rejects a view with fewer data series than this chart type needs, as its SeriesIndex
			// reports.
			if (viewInfo.SeriesSet.Count < this.SeriesIndex(SeriesIndexes.Count))
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "You should specify at least {0} series in the series view for this chart type", this.SeriesIndex(SeriesIndexes.Count)));
			}
			// Positions are indexed from the clipped range's start, not the absolute point index;
			// empty points keep the default PointF.
			PointF[] markPositions = new PointF[viewInfo.Series.Count];
			this.BeginSeries(device, viewInfo);
			DataSeriesWrapper series = viewInfo.Series;
			int pointIndex = this.firstIndex;
			int count = this.pointCount;
			for (int i = 0; i < count; i++)
			{
				if (!series.IsEmpty(pointIndex))
				{
					// Each point is drawn within its own scope, carrying the series mouse handler
					// and the point index.
					using (new DrawingScope(viewInfo.ControlMouseHandler, device, pointIndex))
					{
						float left;
						float right;
						this.Layer.AxisX.GetPointBounds(pointIndex, out left, out right);
						// The point's x is the middle of its slot on the X axis.
						this.ComputePoint(device, (left + right) / 2f, pointIndex, out markPositions[i]);
					}
				}
				pointIndex++;
			}
			this.EndSeries(device, viewInfo);
			// Positions are stored under series index 0, matching the single series drawn.
			this.Layer.MarkerData.PutPosition(0, markPositions);
			this.Layer.MarkerData.DrawMarkers(device, viewInfo, 0, null);
		}

		/// <summary>
		/// For Value or YValue this returns every series index from 0 to Count-1, for example {0,
		/// 1, 2, 3} when Count is 4.
		/// </summary>
		public override int[] SeriesIndexA(SeriesIndexes idx)
		{
			int count = this.SeriesIndex(SeriesIndexes.Count);
			if (idx == SeriesIndexes.Value || idx == SeriesIndexes.YValue)
			{
				int[] indexes = new int[count];
				for (int i = 0; i < count; i++)
				{
					indexes[i] = i;
				}
				return indexes;
			}
			return base.SeriesIndexA(idx);
		}
	}
    internal class CandlestickBar: ChartDrawable
	{
		private CandleStyle style;

		private float high;

		private float low;

		private float open;

		private float close;

		private float x;

		/// <summary>
		/// A negative value means no override, and the style's BodyWidth is used.
		/// </summary>
		private float overriddenWidth = -1f;

		public CandleStyle DrawStyle
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
			}
		}

		public float OverriddenWidth
		{
			get
			{
				return this.overriddenWidth;
			}
			set
			{
				this.overriddenWidth = value;
			}
		}

		public void SetValues(double x, double hi, double low, double open, double close)
		{
			this.x = (float)x;
			// High and low are swapped if needed, so high is never below low; open and close are
			// kept as given.
			this.high = (float)Math.Max(hi, low);
			this.low = (float)Math.Min(hi, low);
			this.open = (float)open;
			this.close = (float)close;
		}

		protected override void DrawBar(Graphics3DBase device)
		{
			if (this.style == null)
			{
				return;
			}
			// The wick is skipped when its pen is null or invisible, or when it would have no
			// length.
			if (!GraphicsHelper.LineIsNullOrInvisible(this.style.WickLine) && this.low != this.high)
			{
				PointF[] points = new PointF[]
				{
					new PointF(this.x, this.low),
					new PointF(this.x, this.high)
				};
				device.DrawPolygon(this.style.WickLine, points, false);
			}
			float width = ((this.OverriddenWidth >= 0f) ? this.OverriddenWidth : this.style.BodyWidth);
			if (width > 0f)
			{
				float halfWidth = width / 2f;
				PointF[] body = new PointF[]
				{
					new PointF(this.x - halfWidth, this.open),
					new PointF(this.x - halfWidth, this.close),
					new PointF(this.x + halfWidth, this.close),
					new PointF(this.x + halfWidth, this.open)
				};
				// The backdrop choice compares open and close in world units.
				Backdrop2 backdrop = ((this.open < this.close) ? this.style.BodyUpswingBk : this.style.BodyDownswingBk);
				if (backdrop != null && backdrop.GraphicsBackdrop != null)
				{
					backdrop.GraphicsBackdrop.AutoFit = true;
					RectangleF rect = new RectangleF(this.x - halfWidth, Math.Min(this.open, this.close), width, Math.Abs(this.close - this.open));
					backdrop.GraphicsBackdrop.FitToRectangle(rect);
					// Bodies of half a unit or less in height are not filled, but the border below
					// is still drawn.
					if (backdrop.GraphicsBackdrop != null && Math.Abs(this.open - this.close) > 0.5f)
					{
						device.FillPolygon(backdrop.GraphicsBackdrop, body);
					}
				}
				if (this.style.BodyBorder != null)
				{
					device.DrawPolygon(this.style.BodyBorder, body, true);
				}
			}
		}
	}
    internal class OhlcBar: ChartDrawable
	{
		private OhlcStyle style;

		private float high;

		private float low;

		private float open;

		private float close;

		private float x;

		/// <summary>
		/// A negative value means no override; otherwise half of it is used as the tick length.
		/// </summary>
		private float overriddenWidth = -1f;

		public OhlcStyle DrawStyle
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
			}
		}

		public float OverriddenWidth
		{
			get
			{
				return this.overriddenWidth;
			}
			set
			{
				this.overriddenWidth = value;
			}
		}

		public void SetValues(double x, double hi, double low, double open, double close)
		{
			this.x = (float)x;
			this.high = (float)hi;
			this.low = (float)low;
			this.open = (float)open;
			this.close = (float)close;
		}

		protected override void DrawBar(Graphics3DBase device)
		{
			// Without a high-low pen the whole bar is skipped, including the open and close ticks.
			if (this.style == null || this.style.HiloLine == null)
			{
				return;
			}
			float tickLength = ((this.OverriddenWidth >= 0f) ? (this.OverriddenWidth / 2f) : this.style.TickLen);
			if (tickLength > 0f)
			{
				if (this.style.OpenLine != null)
				{
					// The open tick extends left of x and the close tick extends right.
					OhlcBar.DrawLine(device, this.style.OpenLine, this.x - tickLength, this.open, this.x, this.open);
				}
				if (this.style.CloseLine != null)
				{
					OhlcBar.DrawLine(device, this.style.CloseLine, this.x, this.close, this.x + tickLength, this.close);
				}
			}
			if (this.low != this.high)
			{
				OhlcBar.DrawLine(device, this.style.HiloLine, this.x, this.high, this.x, this.low);
			}
		}

		/// <summary>
		/// Draws a two-point open line unless the pen is null or invisible.
		/// </summary>
		private static void DrawLine(Graphics3DBase device, Pen2 pen, float x1, float y1, float x2, float y2)
		{
			if (!GraphicsHelper.LineIsNullOrInvisible(pen))
			{
				PointF[] points = new PointF[]
				{
					new PointF(x1, y1),
					new PointF(x2, y2)
				};
				device.DrawPolygon(pen, points, false);
			}
		}
	}
}
