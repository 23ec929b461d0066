/*
 * Draws stacked area series in two dimensions. DrawStackedValues receives the value matrix,
 * already read and scaled by the stacked base class, and keeps one running total per visible
 * category. Each series is filled as the band between the previous running total and the new one,
 * and the first series closes against the zero line instead. Marker positions are written at each
 * new top so markers can be placed after drawing. Legend entries use the area marker.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class AreaRenderer : StackedChartRenderer
	{
		public AreaRenderer(SeriesView layer)
			: base(layer, false)
		{
		}

		protected AreaRenderer(SeriesView layer, bool stacked100Pct)
			: base(layer, stacked100Pct)
		{
		}

		protected override void DrawStackedValues(ProjectionRenderer device, double[,] values, ref MarkerLayer markers)
		{
			CategoryAxis axisX = Layer.AxisX as CategoryAxis;
			LogarithmicAxis axisY = Layer.AxisY as LogarithmicAxis;
			int firstPoint,
				pointCount;
			axisX.GetPointsRange(out firstPoint, out pointCount);
			float baseY = axisY.ToWorldFromValue(0.0);
			// Category centres and running totals share the index pointIndex; the axis data index
			// is pointIndex plus firstPoint.
			float[] xCenters = new float[pointCount];
			double[] totals = new double[pointCount];
			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				totals[pointIndex] = 0;
				float left;
				float right;
				axisX.GetPointBounds(pointIndex + firstPoint, out left, out right);
				xCenters[pointIndex] = (left + right) / 2;
			}
			int seriesIndex = 0;
			ChartSeries2 previous = null;
			foreach (ChartSeries2 series in GetFilteredSeriesColl())
			{
				// When the series has a mouse handler, its fill and outline sit between this
				// EndRender call and the RegisterMouseHandler call below, which passes axisX in
				// DrawParams.
				if (series.ControlMouseHandler != null)
				{
					device.EndRender();
				}
				// The first series needs two baseline corners plus one top per category. Later
				// series need the previous tops in reverse plus the new tops. With 3 categories
				// that is 5 and 6 points.
				PointF[] outline = new PointF[previous == null ? pointCount + 2 : pointCount * 2];
				int count = 0;
				if (previous == null)
				{
					// The baseline corners go right, then left, so the polygon runs on into the
					// tops at the left edge and closes back at the right corner.
					outline[count++] = new PointF(xCenters[pointCount - 1], baseY);
					outline[count++] = new PointF(xCenters[0], baseY);
				}
				else
				{
					// Walks right to left over totals that are not yet updated, so these points
					// are the previous series' tops, which form the lower edge of this band.
					int reverseIndex = pointCount;
					while ((reverseIndex = reverseIndex - 1) >= 0)
					{
						outline[count++] = new PointF(xCenters[reverseIndex], axisY.ToWorldFromValue(totals[reverseIndex]));
					}
				}
				// Totals must grow only after the reversed lower edge has been taken; growing them
				// earlier would make both edges the same and collapse the band.
				for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
				{
					totals[pointIndex] += values[seriesIndex, pointIndex];
				}
				for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
				{
					PointF point = new PointF(xCenters[pointIndex], axisY.ToWorldFromValue(totals[pointIndex]));
					outline[count++] = point;
					markers.PutMarkerPosition(seriesIndex, pointIndex, point);
				}
				LineStyle2 style = series.Style as LineStyle2;
				if (style != null && style.Backdrop != null)
				{
					style.Backdrop.GraphicsBackdrop.IsInvertedY = true;
					float minY = float.MaxValue;
					float maxY = float.MinValue;
					// Scanning backward with a strict comparison keeps the highest index among
					// vertices that tie for the largest Y. The polygon is then rotated to start at
					// that vertex.
					int maxIndex = -1;
					int index = outline.Length;
					while ((index = index - 1) >= 0)
					{
						minY = System.Math.Min(minY, outline[index].Y);
						if (maxY < outline[index].Y)
						{
							maxY = outline[index].Y;
							maxIndex = index;
						}
					}
					PointF[] rotated = new PointF[outline.Length];
					for (int position = 0; position < outline.Length; position++)
					{
						rotated[position] = outline[(position + maxIndex) % outline.Length];
					}
					// The backdrop is fitted to a box from the first to the last category centre,
					// spanning this band's Y range.
					RectangleF bounds = new RectangleF(xCenters[0], minY, xCenters[pointCount - 1] - xCenters[0], maxY - minY);
					style.Backdrop.GraphicsBackdrop.IsInvertedY = true;
					style.Backdrop.GraphicsBackdrop.FitToRectangle(bounds);
					Backdrop backdrop = style.Backdrop.GraphicsBackdrop;
					if (backdrop != null)
						device.FillPolygon(backdrop, rotated);
				}
				if (style != null && style.Line != null)
				{
					// The final true closes the outline, joining its last point back to the first.
					device.DrawPolyline(style.Line, outline, true);
				}
				if (series.ControlMouseHandler != null)
				{
					device.RegisterMouseHandler(series.ControlMouseHandler, new DrawParams(-1, axisX));
				}
				previous = series;
				seriesIndex++;
			}
		}


		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return CreateLegendItemsWithMarker(seriesView, StdLegendMarkers.Area);
		}
	}
}
