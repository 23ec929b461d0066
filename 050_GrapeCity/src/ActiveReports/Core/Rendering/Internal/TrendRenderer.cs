/*
 * Draws a trend series as a chain of shapes. DrawBars moves the plane half the layer depth band
 * toward +Z and walks the values, starting a new segment each time a value leaves the range of the
 * two values before it. Each finished segment goes to CreateTrendShape with its direction. The
 * shapes are sorted with SortItems and drawn together, and ChangeBoxRenderer overrides
 * CreateTrendShape to draw boxes instead of lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Vector3d = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class TrendRenderer : TrendSeriesBase
	{
		protected TrendRenderer(bool drawBackToFront) : base(drawBackToFront)
		{ }
        public TrendRenderer() : this(false) { }

		protected override void DrawBars(Graphics3DBase device, ChartSeries2 view, int seriesIndex)
		{
			Vector3d vector = device.PlaneOrigin;
			vector.Z += base.Layer.pxj * base.Layer.pxk / 2f;
			device.SetPlane(vector, device.PlaneAxisX, device.PlaneAxisY);
			IChartDataSeries series = view.Series;
			ArrayList shapes = new ArrayList();
			List<PointF> points = new List<PointF>();
			// Reads series[0] and, when present, series[1] before the loop; an empty series draws
			// nothing.
			if (series.Count == 0)
			{
				return;
			}
			double firstValue = (double)series[0];
			// X positions come from point indexes offset by firstIndex, not from data values.
			PointF point = new PointF(base.Layer.AxisX.ToWorldFromValue(this.firstIndex), base.Layer.AxisY.ToWorldFromValue(firstValue));
			points.Add(point);
			this.PutMarkerPosition(seriesIndex, 0, point);
			float previous = (float)firstValue;
			float current = series.Count > 1 ? (float)series[1] : previous;
			// The starting direction compares the first two values: up when the second is not
			// lower than the first.
			TrendSeriesBase.Direction direction = Math.Sign(current - firstValue) >= 0 ? TrendSeriesBase.Direction.Uptrend : TrendSeriesBase.Direction.Downtrend;
			float low = Math.Min(previous, current);
			float high = Math.Max(previous, current);
			for (int i = 1; i < series.Count; i++)
			{
				current = (float)series[i];
				float x = base.Layer.AxisX.ToWorldFromValue((double)(this.firstIndex + i));
				// Each step first adds a point at the new X and the previous value, so the path is
				// drawn as steps.
				points.Add(new PointF(x, base.Layer.AxisY.ToWorldFromValue((double)previous)));
				// Example with values 10, 12, 15: at index 2 the range is 10 to 12, and 15 exceeds
				// it. The current segment therefore ends at (x2, 12), and a new Uptrend segment
				// starts from that break point.
				if (current > high || current < low)
				{
					TrendSeriesBase.Direction directionTrend;
					PointF breakPoint;
					if (current > high)
					{
						directionTrend = TrendSeriesBase.Direction.Uptrend;
						breakPoint = new PointF(x, base.Layer.AxisY.ToWorldFromValue((double)high));
					}
					else
					{
						directionTrend = TrendSeriesBase.Direction.Downtrend;
						breakPoint = new PointF(x, base.Layer.AxisY.ToWorldFromValue((double)low));
					}
					points.Add(breakPoint);
					// The closed segment keeps the old direction; the next one takes the
					// breakout's direction.
					ChartDrawable trendShape = this.CreateTrendShape(points.ToArray(), direction, view);
					shapes.Add(trendShape);
					points.Clear();
					points.Add(breakPoint);
					direction = directionTrend;
				}
				PointF nextPoint = new PointF(x, base.Layer.AxisY.ToWorldFromValue((double)current));
				points.Add(nextPoint);
				this.PutMarkerPosition(seriesIndex, i, nextPoint);
				low = Math.Min(previous, current);
				high = Math.Max(previous, current);
				previous = current;
			}
			if (points != null)
			{
				// The last open segment is always added as a shape.
				shapes.Add(this.CreateTrendShape(points.ToArray(), direction, view));
			}

            this.SortItems(shapes, device);
			device.Draw(shapes);
		}

		/// <summary>
		/// Draws each segment as a polyline in the up or down pen, falling back to blue for
		/// downswings and coral for upswings.
		/// </summary>
		protected virtual ChartDrawable CreateTrendShape(PointF[] points, Direction direction, ChartSeries2 style)
		{
			ReversalStyle priceDirectionSeriesStyle = style.Style as ReversalStyle;
			Pen2 lineStyle = (direction == Direction.Downtrend) ? priceDirectionSeriesStyle.DownswingLine : priceDirectionSeriesStyle.UpswingLine;
			if (lineStyle == null)
			{
				lineStyle = ((direction == Direction.Downtrend) ? new Pen2(Color.Blue) : new Pen2(Color.Coral));
			}

            return new Polyline3D(lineStyle, points);
		}
	}
}
