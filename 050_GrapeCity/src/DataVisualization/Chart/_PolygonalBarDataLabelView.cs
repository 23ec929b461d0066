/*
 * Gives polygonal bar data labels a radius that follows the straight grid edges instead of a
 * circle, by overriding the radial bar label's radius calculation.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _PolygonalBarDataLabelView : _RadialBarDataLabelView
{
	public _PolygonalBarDataLabelView(IBarRadialCartesianPointView pointView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
		: base(pointView, content, option)
	{
	}

	protected override double? _calculateRadius(IRadialAxisView axisY, double sweep)
	{
		if (axisY == null)
		{
			return null;
		}
		double startAngle = axisY._startAngle();
		double endAngle = startAngle + axisY._sweep;
		if (sweep < startAngle || sweep > endAngle)
		{
			return null;
		}
		System.Collections.Generic.List<double> ticks = axisY._scaleModel._ticks();
		double lowerIndex = 0.0;
		double upperIndex = ticks.Count - 1;
		// Finds the last tick not past the angle and the first tick past it; if no tick is past
		// it, both indexes end at the last tick.
		for (int i = 0; i < ticks.Count; i++)
		{
			double tick = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(ticks, i);
			double? tickAngle = axisY._scaleModel._value(new double?(tick));
			if (tickAngle.Value > sweep)
			{
				upperIndex = i;
				break;
			}
			lowerIndex = i;
		}
		double? result = axisY._scaleModel._value(new double?(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(ticks, lowerIndex)));
		double lowerAngle = (double)result.Value;
		result = axisY._scaleModel._value(new double?(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(ticks, upperIndex)));
		double upperAngle = (double)result.Value;
		double delta = upperAngle - lowerAngle;
		// This is the distance from the center to the chord joining the two tick vertices,
		// measured along the angle. With ticks at 0 and π/2 and an angle of π/4, cos(π/4)/cos(0)
		// gives about 0.707 of the radius.
		return new double?(GrapeCity.DataVisualization.TypeScript.Math.cos(delta / 2.0) / GrapeCity.DataVisualization.TypeScript.Math.cos(GrapeCity.DataVisualization.TypeScript.Math.abs(new double?(upperAngle - sweep - delta / 2.0))) * axisY._radius);
	}
}
