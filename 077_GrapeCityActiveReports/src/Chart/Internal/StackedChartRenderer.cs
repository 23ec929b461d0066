/*
 * Base class for stacked renderers. DrawLayer reads each filtered series into a series-by-category
 * value matrix and, in the 100 percent mode, rescales each category. It then hands the matrix to
 * the subclass's DrawStackedValues, along with a MarkerLayer that the subclass fills with
 * positions. After drawing, the markers are bound to the series and added to the context.
 * CalcPointMinMax sums the positive and negative values of one data point across the series.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class StackedChartRenderer : ChartSeriesRenderer
	{
		private readonly bool isStacked100Pct;
		protected abstract void DrawStackedValues(ProjectionRenderer device, double[,] values, ref MarkerLayer markers);
		protected StackedChartRenderer(SeriesView layer, bool stacked100Pct)
			: base(layer)
		{
			isStacked100Pct = stacked100Pct;
		}

		public bool IsStacked100Pct
		{
			get
			{
				return isStacked100Pct;
			}
		}

		protected override void DrawLayer(ProjectionRenderer device, ref RenderContext context)
		{
			LogarithmicAxis axisY = Layer.AxisY as LogarithmicAxis;
			// This check runs before anything is drawn; a Y range whose Max is not above its Min
			// throws.
			if (axisY.Max <= axisY.Min)
			{
				throw new InvalidOperationException("Stacked chart requires AxisY.Min to be less than AxisY.Max");
			}

			MarkerLayer markers = new MarkerLayer(Layer, context.zPos, context.zScale, false);
			double[,] values = new double[seriesCount, pointCount];
			markers.InitMarkerPositions(seriesCount, pointCount);
			int seriesIndex = 0;
			foreach (ChartSeries2 series in GetFilteredSeriesColl())
			{
				int count = System.Math.Min(series.Series.Count - startIndex, pointCount);
				int pointIndex = 0;
				for (; pointIndex < count; pointIndex++)
				{
					int dataIndex = startIndex + pointIndex;
					double value;
					// Empty points count as 0. On a logarithmic axis each value becomes its
					// logarithm in LogBase, and non-positive values become 0, so 100 with base 10
					// gives 2.
					value = series.Series.IsEmpty(dataIndex) ? 0 : series.Series[dataIndex];
					if (axisY.IsLogarithmic)
					{
						value = value > 0 ? System.Math.Log((double)value, axisY.LogBase) : 0;
					}

					values[seriesIndex, pointIndex] = value;
				}

				// Series shorter than the visible range get zeros for the missing categories, so
				// every cell of the row is set.
				for (; pointIndex < pointCount; values[seriesIndex, pointIndex++] = 0)
				{
				}

				seriesIndex++;
			}

			if (IsStacked100Pct)
			{
				double min = 0;
				double max = 0;
				for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
				{
					int dataIndex = startIndex + pointIndex;
					double pointMin;
					double pointMax;
					CalcPointMinMax(Layer, dataIndex, out pointMin, out pointMax);
					min = System.Math.Min(min, pointMin);
					max = System.Math.Max(max, pointMax);
				}

				// The scale limit is the larger of the axis maximum and the size of the minimum,
				// used only when data exists on that side.
				double limit = 0;
				if (min < 0 && axisY.Min < 0)
				{
					limit = System.Math.Max(limit, -axisY.Min);
				}

				if (max > 0 && axisY.Max > 0)
				{
					limit = System.Math.Max(limit, axisY.Max);
				}

				// For each category, the scale is the smallest of 100, Max over the positive sum,
				// Min over the negative sum and limit over the total magnitude, and every value is
				// multiplied by it. With an axis of 0..100 and values 30 and 20, both Max/50 and
				// limit/50 give 2, so the values become 60 and 40 and fill the axis. A category
				// with only zeros, or a limit of 0, is left unchanged.
				for (int pointIndex = 0; pointIndex < pointCount && limit > 0; pointIndex++)
				{
					double negativeSum = 0;
					double positiveSum = 0;
					// Zero values fall into negativeSum but add nothing to it.
					for (int index = seriesCount; (index = index - 1) >= 0;)
					{
						if (values[index, pointIndex] > 0)
						{
							positiveSum = positiveSum + values[index, pointIndex];
						}
						else
						{
							negativeSum = negativeSum + values[index, pointIndex];
						}
					}

					if (negativeSum != 0 || positiveSum != 0)
					{
						double scale = 100;
						if (negativeSum < 0 && axisY.Min < 0)
						{
							scale = System.Math.Min(scale, axisY.Min / negativeSum);
						}

						if (positiveSum > 0 && axisY.Max > 0)
						{
							scale = System.Math.Min(scale, axisY.Max / positiveSum);
						}

						// When neither sign's scale was narrowed by the axis, the result is unbounded, and
						// the limit-based scale below takes effect.
						if (scale == 100)
						{
							scale = double.MaxValue;
						}

						scale = System.Math.Min(scale, limit / (positiveSum - negativeSum));
						int index2 = seriesCount;
						while ((index2 = index2 - 1) >= 0)
						{
							ref double cell = ref values[index2, pointIndex];
							cell = cell * scale;
						}
					}
				}
			}

			DrawStackedValues(device, values, ref markers);
			markers.FillSeriesColl(GetFilteredSeriesColl());
			context.MarkerLayers.Add(markers);
		}

		/// <summary>
		/// Sums by data index across layer.Renderer's filtered series, using the same logarithm
		/// rule as DrawLayer. Both results start at 0, so min is never above 0 and max never below
		/// it.
		/// </summary>
		public static void CalcPointMinMax(SeriesView layer, int pointIndex, out double min, out double max)
		{
			LogarithmicAxis axisY = layer.AxisY as LogarithmicAxis;
			min = max = 0;
			foreach (ChartSeries2 series in layer.Renderer.GetFilteredSeriesColl())
			{
				// The check uses > pointIndex, so only indexes below Count reach IsEmpty.
				if (series.Series.Count > pointIndex && !series.Series.IsEmpty(pointIndex))
				{
					double value = series.Series[pointIndex];
					if (axisY.IsLogarithmic)
					{
						value = value > 0 ? System.Math.Log(value, axisY.LogBase) : 0;
					}

					if (value > 0)
					{
						max = max + value;
					}
					else
					{
						min = min + value;
					}
				}
			}
		}
	}
}
