/*
 * Colors a Cartesian series with a linear gradient in user space that spans the y-axis scale from
 * minimum to maximum. Each color range fills the band from where the previous range ended up to
 * its own upper bound, and the out-of-range color fills any space left below and above. Series
 * whose y values use a range encoding get no gradient.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using global::System.Diagnostics;
	using global::GrapeCity.DataVisualization.TypeScript;
	using global::GrapeCity.DataVisualization.Options;
	using global::GrapeCity.DataVisualization.ComponentModel;
	using global::GrapeCity.DataVisualization.Common;
	

	public class _PiecewiseXyCartesianPlotColorPolicy : IPlotColorPolicy
	{
		private readonly List<IColorRangeOption> _ranges;
		private readonly ICssColor _outOfRangeColor;
		public _PiecewiseXyCartesianPlotColorPolicy(List<IColorRangeOption> ranges, IColor outOfRangeColor)
		{
			this._ranges = ranges;
			// A gradient is reduced to the color of its first stop, and any other color type
			// leaves this null, which makes _buildColor return null.
			this._outOfRangeColor = _buildCssColor(outOfRangeColor);
		}
		private ICssColor _buildCssColor(IColor color)
		{
			if (color is ICssColor)
				return color as ICssColor;
			if (color is ILinearGradientColor)
				return new _CssColor((color as ILinearGradientColor).colorStops[0].color);
			return null;
		}
		public IColor _buildColor(IView view)
		{
			if (_ranges.Count == 0)
				return null;
			if (_outOfRangeColor == null)
				return null;
			if (view is ICartesianSeriesView)
			{
				var seriesView = view as ICartesianSeriesView;
				var groupView = seriesView._getCartesianGroupView();
				if (groupView._getCartesianGroupDataModel()._yValueDefinition() is IRangeValueEncodingDefinition)
					return null;

			
				var plotView = seriesView._getPlotView() as ICartesianPlotView;
				var scaleModel = groupView._yAxisView()._scaleModel;
				var max = scaleModel._value(scaleModel._maximum);
				var min = scaleModel._value(scaleModel._minimum);
				if (max == null)
					return null;
				if (min == null)
					return null;
				List<IColorStop> stops = null;
				// Equal bounds would divide by zero when computing offsets, so the whole span gets
				// a flat out-of-range fill instead.
				if (max == min)
				{
					stops = new List<IColorStop>();
					stops.Add(new _ColorStop(this._outOfRangeColor.color, 0));
					stops.Add(new _ColorStop(this._outOfRangeColor.color, 1));
				}
				else
				{
					stops = _buildColorStops(scaleModel, (double)min, (double)max, _ranges);
				}
				if (stops.Count == 0)
					return null;
				// With swapped axes the value axis is horizontal, so the gradient runs along x
				// instead of y.
				if (plotView._swapAxes())
				{
					return new _LinearGradientColor(GradientUnits.UserSpaceOnUse, (double)min, 0, (double)max, 0, stops);
				}
				else
				{
					return new _LinearGradientColor(GradientUnits.UserSpaceOnUse, 0, (double)min, 0, (double)max, stops);	
				}
			}
			return null;
		}
		public List<IColorStop> _buildColorStops(IAxisScaleModel scaleModel, double start, double end, List<IColorRangeOption> ranges)
		{
			List<IColorStop> stops = new List<IColorStop>() { new _ColorStop(this._outOfRangeColor.color, 0) };
			double start2 = start;
			foreach (var range in ranges)
			{
				var max = scaleModel._value(range.to);
				if (max == null)
					continue;
				// Offsets are fractions of the axis span: with min 0, max 100 and ranges ending at
				// 40 and 70, the bands are 0–0.4 and 0.4–0.7. A range ending at or below the
				// previous end, or below min, is skipped.
				double offset1 = (start2 - start) / (end - start);
				double offset2 = ((double)max - start) / (end - start);
				// start2 keeps the unclamped bound, so once a range ends past the maximum, the
				// next range starts above 1 and the loop stops.
				if (offset1 > 1)
					break;
				if (offset2 > 1)
					offset2 = 1;
				if (offset2 <= offset1)
					continue;
				var color = this._buildColor(range.color);
				ArrayExtension.push(stops, ArrayExtension.toArray(this._buildColorStops(color, offset1, offset2)));
				start2 = (double)max;
			}
			// The closing out-of-range band runs from the last range end to 1; the clamp turns it
			// into a zero-width band when a range already reached the maximum.
			ArrayExtension.push(stops, ArrayExtension.toArray(this._buildColorStops(_outOfRangeColor, Math.min((start2 - start) / (end - start), 1), 1)));
			return stops;
		}
		/// <summary>
		/// A missing option, or one that does not convert to a CSS or gradient color, falls back to
		/// the out-of-range color.
		/// </summary>
		private IColor _buildColor(IColorOption option)
		{
			IColor color = this._outOfRangeColor;
			if (option == null)
				color = this._outOfRangeColor;
			else
				color = _OptionUtility._colorFromOption(option);
			if (color is ICssColor || color is ILinearGradientColor)
				return color;
			return this._outOfRangeColor;
		}
		private List<IColorStop> _buildColorStops(IColor color, double start, double end)
		{
			List<IColorStop> stops = new List<IColorStop>();
			if (color is ICssColor)
			{
				ArrayExtension.push(stops, new _ColorStop((color as ICssColor).color, start));
				ArrayExtension.push(stops, new _ColorStop((color as ICssColor).color, end));
			}
			else if (color is ILinearGradientColor)
			{
				foreach (var stop in (color as ILinearGradientColor).colorStops)
				{
					// Each gradient stop is rescaled into the band, so stop 0.5 in the band
					// 0.4–0.7 lands at 0.55.
					ArrayExtension.push(stops, new _ColorStop(stop.color, stop.stop * (end - start) + start));
				}
			}
			
			return stops;
		}
	}
}
