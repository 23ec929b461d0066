/*
 * Draws area series as filled polygons stacked on one another. Each point's x is the midpoint of
 * its axis offsets. Each visible series adds its values to running totals, so its polygon runs
 * from the previous series' top edge, or the zero baseline for the first, up to the new totals.
 * The fill backdrop is fitted to the polygon's bounds, the outline is stroked, and each point's
 * position is stored in the layout.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class AreaRenderer : ValueSeriesRenderer
	{
		public AreaRenderer(LabelLayer model) : this(model, false)
		{
		}

		protected AreaRenderer(LabelLayer model, bool variant) : base(model, variant)
		{
		}

		protected override void DrawSeries(GraphicsStateBase graphics, double[,] values, ref PointLayout layout)
		{
			NumericAxis xAxis = ((SeriesRenderer)this).Model.HorizontalAxis as NumericAxis;
			LogarithmicScale yAxis = ((SeriesRenderer)this).Model.VerticalAxis as LogarithmicScale;
			int start;
			int count;
			xAxis.GetPadding(out start, out count);
			// Screen position of value zero; the first series' polygon closes along it.
			float baseline = yAxis.ValueToPosition(0d);
			float[] xs = new float[pointCount];
			double[] totals = new double[pointCount];
			for (int i = 0; i < pointCount; i++)
			{
				totals[i] = 0d;
				float left;
				float right;
				xAxis.GetOffsets(i + start, out left, out right);
				xs[i] = (left + right) / 2f;
			}
			int seriesIndex = 0;
			SeriesDescriptor previous = null;
			foreach (SeriesDescriptor series in this.GetVisibleSeries())
			{
				if (series.MouseHandler != null)
				{
					graphics.EndDrawing();
				}
				// The first series needs two baseline corners plus its points, and later series
				// need the previous edge plus the new one, so 3 points give 5 and then 6 vertices.
				PointF[] points = new PointF[(previous == null) ? pointCount + 2 : pointCount * 2];
				int next = 0;
				if (previous == null)
				{
					points[next++] = new PointF(xs[pointCount - 1], baseline);
					points[next++] = new PointF(xs[0], baseline);
				}
				else
				{
					// Walking the lower edge right to left lets the new edge run left to right, so
					// the vertices go round the band without crossing.
					for (int i = pointCount - 1; i >= 0; i--)
					{
						points[next++] = new PointF(xs[i], yAxis.ValueToPosition(totals[i]));
					}
				}
				for (int i = 0; i < pointCount; i++)
				{
					// Row seriesIndex of values is read for the seriesIndex-th visible series, not
					// for the model's full series list.
					totals[i] += values[seriesIndex, i];
				}
				for (int i = 0; i < pointCount; i++)
				{
					PointF point = new PointF(xs[i], yAxis.ValueToPosition(totals[i]));
					points[next++] = point;
					layout.SetPoint(seriesIndex, i, point);
				}
				LineStyle2 style = series.Style as LineStyle2;
				if (style != null && style.Fill != null)
				{
					style.Fill.BackdropSource.InvertedY = true;
					float top = float.MaxValue;
					float bottom = float.MinValue;
					int bottomIndex = -1;
					// Scanning backwards with a strict comparison means that, among ties for the
					// largest Y, the highest index is kept.
					for (int i = points.Length - 1; i >= 0; i--)
					{
						top = Math.Min(top, points[i].Y);
						if (bottom < points[i].Y)
						{
							bottom = points[i].Y;
							bottomIndex = i;
						}
					}
					PointF[] outline = new PointF[points.Length];
					for (int i = 0; i < points.Length; i++)
					{
						// Rotates the polygon to start at the largest-Y vertex, so 5 points with
						// bottomIndex 3 give the order 3, 4, 0, 1, 2.
						outline[i] = points[(i + bottomIndex) % points.Length];
					}
					RectangleF bounds = new RectangleF(xs[0], top, xs[pointCount - 1] - xs[0], bottom - top);
					style.Fill.BackdropSource.InvertedY = true;
					style.Fill.BackdropSource.FitToRectangle(bounds);
					Backdrop backdrop = style.Fill.BackdropSource;
					if (backdrop != null)
					{
						graphics.DrawBackdropOutline(backdrop, outline);
					}
				}
				if (style != null && style.Stroke != null)
				{
					graphics.DrawLine(style.Stroke, points, true);
				}
				if (series.MouseHandler != null)
				{
					graphics.DrawMouseHandler(series.MouseHandler, new DrawParams(-1, xAxis));
				}
				previous = series;
				seriesIndex++;
			}
		}

		public override LegendMarker[] GetLegendItems(SeriesDescriptor series)
		{
			return this.BuildLegendItems(series, StdLegendMarkers.Area);
		}
	}
}
