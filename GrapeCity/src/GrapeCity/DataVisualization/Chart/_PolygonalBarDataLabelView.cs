/*
 * Places data labels for a radial bar chart whose angular grid is a polygon, so each label's
 * radius follows the straight edge between neighbouring ticks.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using TsMath = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart {
    public class _PolygonalBarDataLabelView

    : _RadialBarDataLabelView

     {
        public _PolygonalBarDataLabelView(IBarRadialCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option) { }

        /// <summary>
        /// Returns null when the axis is missing or the angle is outside the axis span.
        /// </summary>
        protected override double? _calculateRadius(IRadialAxisView axisY, double sweep) {
            if (axisY == null) {
                return null;
            }
            double startAngle = axisY._startAngle();
            double endAngle = startAngle + axisY._sweep;
            if (sweep < startAngle) {
                return null;
            }
            if (sweep > endAngle) {
                return null;
            }
            List<double> ticks = axisY._scaleModel._ticks();
            double index = 0d;
            double end = ticks.Count - 1;
            int i = 0;
            // Stops at the first tick that scales past sweep, and index keeps the tick before it;
            // if none passes, end stays at the last tick.
            while (i < ticks.Count) {
                double value = ArrayExtension.@get<double>(ticks, i);
                double? scaled = axisY._scaleModel._value(new double?(value));
                if (scaled.Value > sweep) {
                    end = i;
                    break;
                }
                index = i;
                i++;
            }
            double t1 = axisY._scaleModel._value(new double?(ArrayExtension.@get<double>(ticks, index))).Value;
            double t2 = axisY._scaleModel._value(new double?(ArrayExtension.@get<double>(ticks, end))).Value;
            double angle = t2 - t1;

            // The edge lies radius·cos(angle/2) from the centre. With ticks at 0 and π/2, sweep
            // π/4 gives about 0.707·radius and sweep 0 gives radius.
            return TsMath.cos(angle / 2d) / TsMath.cos(TsMath.abs(new double?(t2 - sweep - angle / 2d))) * axisY._radius;
        }
    }
}
