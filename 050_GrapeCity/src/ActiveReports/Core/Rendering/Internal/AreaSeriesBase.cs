/*
 * Collects the visible series' values into a series-by-point matrix, turning empty or missing
 * points into zero. It rescales each point's stack when IsStacked100Pct is set, then passes the
 * matrix to the subclass's DrawAreas and draws markers. CalcPointMinMax supplies the per-point
 * positive and negative totals used by that rescaling. ItemRendererBase, also here, draws one box
 * per step between successive values of a series, coloured by whether the value rose above the
 * current high.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class AreaSeriesBase : ChartLayoutBase
	{
		private bool isStacked100Pct;

		protected abstract void DrawAreas(Graphics3DBase graphics, double[,] values);

		public bool IsStacked100Pct
		{
			get
			{
				return isStacked100Pct;
			}
			set
			{
				isStacked100Pct = value;
			}
		}

		protected override void DrawSeries(Graphics3DBase graphics, ChartLayer layer)
		{
			ScaleAxis axisY = layer.AxisY as ScaleAxis;
			// An empty or inverted Y range is rejected before any value is read.
			if (axisY.Max <= axisY.Min)
			{
				throw new InvalidOperationException("Stacked chart requires AxisY.Min to be less than AxisY.Max");
			}
			// Rows count only visible series, so row n matches the n-th visible series, not
			// SeriesViews[n].
			double[,] values = new double[visibleSeriesCount, qty];
			ReserveSlots(visibleSeriesCount, qty);
			int seriesIndex = 0;
			foreach (ChartSeries2 seriesView in layer.SeriesViews)
			{
				if (seriesView.Visible)
				{
					// count stops at the end of the series; columns beyond it, and every column
					// when firstIndex is past the end, are set to zero.
					int count = Math.Min(seriesView.Series.Count - firstIndex, qty);
					int i;
					for (i = 0; i < count; i++)
					{
						int index = firstIndex + i;
						double value = seriesView.Series[index];
						if (seriesView.Series.IsEmpty(index))
						{
							value = 0.0;
						}
						values[seriesIndex, i] = value;
					}
					while (i < qty)
					{
						values[seriesIndex, i++] = 0.0;
					}
					seriesIndex++;
				}
			}
			if (IsStacked100Pct)
			{
				double totalMin = 0.0;
				double totalMax = 0.0;
				for (int j = 0; j < qty; j++)
				{
					CalcPointMinMax(layer, j + firstIndex, out var min, out var max);
					totalMin = Math.Min(totalMin, min);
					totalMax = Math.Max(totalMax, max);
				}
				// limit is the larger of -AxisY.Min (when some point has a negative total) and
				// AxisY.Max (when some point has a positive total); while it stays 0, no point is
				// rescaled.
				double limit = 0.0;
				if (totalMin < 0.0 && axisY.Min < 0.0)
				{
					limit = Math.Max(limit, -(double)axisY.Min);
				}
				if (totalMax > 0.0 && axisY.Max > 0.0)
				{
					limit = Math.Max(limit, (double)axisY.Max);
				}
				for (int k = 0; k < qty && limit > 0.0; k++)
				{
					double negativeSum = 0.0;
					double positiveSum = 0.0;
					for (int n = visibleSeriesCount; --n >= 0;)
					{
						if (values[n, k] > 0.0)
						{
							positiveSum += values[n, k];
						}
						else
						{
							negativeSum += values[n, k];
						}
					}
					// Example: values 30 and -10 on an axis from -50 to 100 give limit 100 and
					// scale min(100, 5, 3.33) = 3.33, then min(3.33, 100 / 40) = 2.5, so the
					// values become 75 and -25 and the stack spans exactly 100.
					if (negativeSum != 0.0 || positiveSum != 0.0)
					{
						double scale = 100.0;
						if (negativeSum < 0.0 && axisY.Min < 0.0)
						{
							scale = Math.Min(scale, (double)axisY.Min / negativeSum);
						}
						if (positiveSum > 0.0 && axisY.Max > 0.0)
						{
							scale = Math.Min(scale, (double)axisY.Max / positiveSum);
						}
						// A scale still at 100 means neither side fitted an axis limit; it is
						// unbounded, and the final Min takes the limit-based scale.
						if (scale == 100.0)
						{
							scale = double.MaxValue;
						}
						scale = Math.Min(scale, limit / (positiveSum - negativeSum));
						for (int n = visibleSeriesCount; --n >= 0;)
						{
							values[n, k] *= scale;
						}
					}
				}
			}
			DrawAreas(graphics, values);
			DrawMarkers(graphics, layer);
		}

		/// <summary>
		/// Sums the filtered series at one absolute point index, positives into max and zeros and
		/// negatives into min; series too short or empty there are skipped, so both stay 0 when
		/// none count.
		/// </summary>
		public static void CalcPointMinMax(ChartLayer layer, int pointIndex, out double min, out double max)
		{
			min = (max = 0.0);
			foreach (ChartSeries2 filteredSeries in layer.Renderer.GetFilteredSeriesColl())
			{
				if (filteredSeries.Series.Count > pointIndex && !filteredSeries.Series.IsEmpty(pointIndex))
				{
					double value = filteredSeries.Series[pointIndex];
					if (value > 0.0)
					{
						max += value;
					}
					else
					{
						min += value;
					}
				}
			}
		}
	}

	internal class ItemRendererBase : TrendSeriesBase, IPointWidthHolder
	{
		/// <summary>
		/// Fraction of each cell a box takes, 0.9 by default.
		/// </summary>
		private float pointWidth = 0.9f;

		protected ItemRendererBase(bool value)
			: base(value)
		{
		}

		public ItemRendererBase()
			: this(false)
		{
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return new global::LegendItem2[0];
		}

		protected override void DrawBars(Graphics3DBase graphics, ChartSeries2 seriesView, int seriesIndex)
		{
			IChartDataSeries series = seriesView.Series;
			int dataPointIndex = SeriesIndex(SeriesIndexes.DataPointIndex);
			IChartDataSeries dataPoints = ((seriesView.SeriesSet.Count > dataPointIndex) ? seriesView.SeriesSet[dataPointIndex] : null);
			ArrayList lst = new ArrayList();
			float low;
			float high = (low = (float)series[0]);
			// Example: values 10, 15, 8 give an uptrend box from 10 to 15, then, since 8 is not
			// above 15, a downtrend box from 8 up to the old low 10.
			for (int i = 1; i < series.Count; i++)
			{
				float value = (float)series[i];
				Direction direction;
				if (value > high)
				{
					direction = Direction.Uptrend;
					low = high;
					high = value;
				}
				else
				{
					direction = Direction.Downtrend;
					high = low;
					low = value;
				}
				int pointIndex = firstIndex + i;
				Layer.AxisX.GetPointBounds(pointIndex, out var left, out var right);
				// Boxes are centered in the cell: a cell from 0 to 100 with width 0.9 gives x 5
				// and width 90.
				float x = left + (right - left) * (1f - pointWidth) / 2f;
				float width = (right - left) * pointWidth;
				float y = Layer.AxisY.ToWorldFromValue(low);
				float height = Layer.AxisY.ToWorldFromValue(high) - y;
				RectangleF bounds = new RectangleF(x, y, width, height);
				// When a DataPointIndex series exists, its value at i is the item index; otherwise
				// i itself is used.
				int itemIndex = ((dataPoints != null) ? ((int)dataPoints[i]) : i);
				ChartDrawable item = CreateSwingItem(bounds, direction, seriesView, itemIndex);
				if (item != null)
				{
					lst.Add(item);
				}
				PointF pointF = new PointF(x + width / 2f, y + height / 2f);
				PutMarkerPosition(seriesIndex, i, pointF);
			}
			SortItems(lst, graphics);
			foreach (ChartDrawable drawable in lst)
			{
				drawable.__n2498be2d378c521162be5bd4(graphics);
			}
			// After drawing, the plane moves forward along its normal by half the first point's
			// box depth and stays there for drawing that follows.
			Layer.AxisX.GetPointBounds(firstIndex, out var firstLeft, out var firstRight);
			float depth = (firstRight - firstLeft) * pointWidth;
			Vector3d origin = graphics.PlaneOrigin + graphics.PlaneNormal * depth / 2f;
			graphics.SetPlane(origin, graphics.PlaneAxisX, graphics.PlaneAxisY);
		}

		protected virtual ChartDrawable CreateSwingItem(RectangleF bounds, Direction direction, ChartSeries2 seriesView, int itemIndex)
		{
			LineBreakStyle style = seriesView.Style as LineBreakStyle;
			Backdrop2 backdrop;
			// A fresh backdrop is copied from the style's up- or downswing backdrop, or set to
			// Coral or Blue when that is null, and then fitted to the box.
			ChartBackdrop graphicsBackdrop = new ChartBackdrop();
			if (direction == Direction.Downtrend)
			{
				backdrop = style.BoxDownswingBackdrop;
				if (backdrop == null)
				{
					graphicsBackdrop.Color = Color.Coral;
				}
				else
				{
					graphicsBackdrop.CopyFrom(backdrop.GraphicsBackdrop);
				}
			}
			else
			{
				backdrop = style.BoxUpswingBackdrop;
				if (backdrop == null)
				{
					graphicsBackdrop.Color = Color.Blue;
				}
				else
				{
					graphicsBackdrop.CopyFrom(backdrop.GraphicsBackdrop);
				}
			}
			graphicsBackdrop.FitToRectangle(bounds);
			return new Rectangle2(style.Line, graphicsBackdrop, bounds)
			{
				sfp = seriesView.ControlMouseHandler,
				sfo = itemIndex
			};
		}

		public float PointWidth
		{
			get
			{
				return pointWidth;
			}
			set
			{
				// Values are clamped to the range 0 to 1.
				pointWidth = Math.Min(Math.Max(0f, value), 1f);
			}
		}
	}
}
