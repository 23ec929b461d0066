/*
 * Finds how far a label's anchor lies from the plot center when the radial axis is drawn as a
 * polygon, with straight edges between tick angles rather than an arc. It overrides only the
 * radius step that the radial symbol label layout calls before placing a label.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using System;
    using TS = GrapeCity.DataVisualization.TypeScript;

    public class _PolygonalSymbolDataLabelView : _RadialSymbolDataLabelView
    {
        public _PolygonalSymbolDataLabelView(ISymbolCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option)
            : base(pointView, content, option)
        {
        }

        protected override System.Nullable<double> _calculateRadius(IRadialAxisView axisY, double sweep)
        {
            System.Nullable<double> calculatedRadius;

            if (axisY == null)
            {
                calculatedRadius = null;
                return calculatedRadius;
            }


            var startAngle = axisY._startAngle();
            var endAngle = startAngle + axisY._sweep;

            // An angle outside the axis range has no edge, so the result is null.
            if (sweep < startAngle)
            {
                calculatedRadius = null;
                return calculatedRadius;
            }


            if (sweep > endAngle)
            {
                calculatedRadius = null;
                return calculatedRadius;
            }

            var ticks = axisY._scaleModel._ticks();
            double startT = 0;
            double endT = ticks.Count - 1;
            // This finds the two ticks around the sweep angle: startT is the last tick at or below
            // it, and endT is the first tick above it. If no tick lies above it, both stay on the
            // last tick.
            for (int i = 0; i < ticks.Count; i++)
            {
                // Despite its name, the variable holds each tick's angle here.
                calculatedRadius = axisY._scaleModel._value(ticks[i] as double?);
                if (calculatedRadius.Value > sweep)
                {
                    endT = i;
                    break;
                }
                startT = i;
            }

            calculatedRadius = axisY._scaleModel._value(ticks[(int)startT] as double?);
            var startValue = calculatedRadius.Value;
            calculatedRadius = axisY._scaleModel._value(ticks[(int)endT] as double?);
            var endValue = calculatedRadius.Value;
            var delta = endValue - startValue;
            // This gives the distance from the center to the edge's chord along the sweep angle,
            // since endValue - delta/2 is the edge's middle angle. With four ticks (delta = π/2)
            // and R = 100, a sweep at a tick gives 100, and one at the edge's middle gives
            // cos(π/4)·100 ≈ 70.7.
            return TS.Math.cos(delta / 2) / TS.Math.cos(TS.Math.abs(endValue - sweep - delta / 2)) * axisY._radius;
        }
    }
}
