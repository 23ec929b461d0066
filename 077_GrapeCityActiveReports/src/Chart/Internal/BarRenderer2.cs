/*
 * Draws stacked bars, stacking positive and negative values on separate running totals within each
 * category. DrawStackedValues turns the scaled value matrix from the base class into one rectangle
 * per non-zero value and asks the overridable CreateBarShape for its shape. It also adds series
 * lines joining neighbouring bars of the same series. All items are then sorted by distance to the
 * observer and added to the device, each under its series' mouse handler. BarGapRatio sets the gap
 * as a percentage of bar width.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	internal class BarRenderer2 : StackedChartRenderer, IBarGapSettings
	{
		private float barGapRatio = 100F;

		public BarRenderer2(SeriesView layer)
			: base(layer, false)
		{
		}

		protected BarRenderer2(SeriesView layer, bool stacked100Pct)
			: base(layer, stacked100Pct)
		{
		}

		protected sealed override void DrawStackedValues(ProjectionRenderer device, double[,] values, ref MarkerLayer markers)
		{
			CategoryAxis axisX = Layer.AxisX as CategoryAxis;
			LogarithmicAxis axisY = Layer.AxisY as LogarithmicAxis;
			int firstPoint,
				pointCount;
			axisX.GetPointsRange(out firstPoint, out pointCount);
			// Each category takes one bar plus a gap of BarGapRatio percent of it. A WorldWidth of
			// 300 with 3 categories and ratio 100 gives bars of 50 and gaps of 50.
			float barWidth = axisX.WorldWidth / ((pointCount) * (BarGapRatio / 100F + 1));
			float gapWidth = BarGapRatio / 100F * barWidth;
			RectangleF bar = new RectangleF(0, 0, barWidth, 0);
			bar.X = axisX.ToWorldFromValue(axisX.Min + .5) - barWidth / 2;
			IEnumerable seriesColl = GetFilteredSeriesColl();
			// For each series, seriesTops holds two corners per category, left then right, which
			// the series lines connect.
			List<List<PointF>> seriesTops = new List<List<PointF>>();
			ArrayList items = new ArrayList(pointCount * Layer.SeriesViews.Count);
			for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
			{
				double positiveTotal = 0;
				double negativeTotal = 0;
				bar.Y = axisY.ToWorldFromValue(positiveTotal);
				int seriesIndex = 0;
				foreach (ChartSeries2 series in seriesColl)
				{
					if (seriesTops.Count < seriesIndex + 1)
					{
						seriesTops.Add(new List<PointF>());
					}

					double value = values[seriesIndex, pointIndex];
					// Positive values grow from positiveTotal and negative values from
					// negativeTotal, so values 5, -2 and 3 give bars spanning 0..5, 0..-2 and
					// 5..8. A zero value gets a zero-height bar, with no shape and no marker.
					if (value >= 0)
					{
						bar.Y = axisY.ToWorldFromValue(positiveTotal);
						positiveTotal += value;
						bar.Height = axisY.ToWorldFromValue(positiveTotal) - bar.Y;
					}
					else if (value < 0)
					{
						bar.Y = axisY.ToWorldFromValue(negativeTotal);
						negativeTotal += value;
						bar.Height = axisY.ToWorldFromValue(negativeTotal) - bar.Y;
					}

					int dataIndex = startIndex + pointIndex;
					float left,
						right;
					axisX.GetPointBounds(dataIndex, out left, out right);
					// X is recomputed from the point bounds so the bar is centred on its category.
					bar.X = (left + right) / 2 - barWidth / 2;
					PointF center = default(PointF);
					if (value != 0)
					{
						// bar.Bottom is the world position of the new running total, because
						// Height was taken as that position minus Y. The marker is therefore
						// placed before the rectangle is normalised.
						markers.PutMarkerPosition(seriesIndex, pointIndex, new PointF((left + right) / 2, bar.Bottom));
						// Flipping to a non-negative height gives CreateBarShape an upright
						// rectangle, which its Height > 0 check and backdrop fitting rely on.
						if (bar.Height < 0)
						{
							bar.Y = bar.Bottom;
							bar.Height = -bar.Height;
						}

						LineStyle2 style = series.Point[dataIndex].SeriesStyle as LineStyle2;
						center = new PointF(((bar.Left + bar.Right) / 2), ((bar.Top + bar.Bottom) / 2));
						SceneItem shape = CreateBarShape(device, bar, style);
						if (shape != null)
						{
							items.Add(new ShapeItem(shape, series, dataIndex, center));
						}
					}

					// The recorded level is bar.Y plus the height for positive values, and bar.Y
					// otherwise.
					float topOffset = value > 0 ? bar.Height : 0;
					seriesTops[seriesIndex].Add(new PointF(bar.Location.X, bar.Location.Y + topOffset));
					seriesTops[seriesIndex].Add(new PointF(bar.Location.X + bar.Width, bar.Location.Y + topOffset));
					if (pointIndex > 0)
					{
						// Joins this category's left corner (entry 2p) to the previous category's
						// right corner (entry 2p-1); for p = 1 these are entries 2 and 1.
						SplineItem seriesLine = new SplineItem(Layer.SeriesLine, new PointF[] {
																		seriesTops[seriesIndex][2 * pointIndex],
																		seriesTops[seriesIndex][(2 * pointIndex) - 1] });
						items.Add(new ShapeItem(seriesLine, series, pointIndex, center));
					}

					seriesIndex++;
				}

				bar.Offset(gapWidth + barWidth, 0);
			}

			// swapAxes is true when the X axis direction is not X. It is passed to the
			// observer-distance sort.
			bool swapAxes = !(axisX.AxisDirection == AxisDirection.X);
			items.Sort(new ShapeItem.ObserverDistanceComparer(device.GetObserverPoint(), swapAxes));
			foreach (ShapeItem item in items)
			{
				// Each shape is added inside a MouseHandlerScope built from its series' handler
				// and item index.
				using (new ChartUtilities.MouseHandlerScope(item.SeriesView.ControlMouseHandler, device, item.ItemIndex))
				{
					device.AddItem(item.Shape);
				}
			}
		}

		protected virtual SceneItem CreateBarShape(ProjectionRenderer device, RectangleF bounds, LineStyle2 style)
		{
			if (style == null)
			{
				return null;
			}

			Backdrop backdrop = null;
			// A border needs a width of at least 4. The backdrop is cloned per bar and fitted only
			// for a positive height. When neither exists, no shape is made.
			Line border = bounds.Width >= 4 && style.BorderLine != null ? style.BorderLine : null;
			if (style.Backdrop != null && bounds.Height > 0)
			{
				backdrop = style.Backdrop.GraphicsBackdrop.Clone() as Backdrop;
				backdrop.IsInvertedY = true;
				backdrop.FitToRectangle(bounds);
			}

			if (backdrop == null && border == null)
			{
				return null;
			}

			return new RectangleShape(border, backdrop, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return CreateLegendItemsWithMarker(seriesView, StdLegendMarkers.Bar);
		}

		public float BarGapRatio
		{
			get
			{
				return barGapRatio;
			}
			set
			{
				// Negative ratios clamp to 0, which leaves no gap between bars; there is no upper
				// bound.
				barGapRatio = System.Math.Max(0, value);
			}
		}
	}
}
