/*
 * Computes the radius used for symbol-point labels on polygonal radial plots. Instead of the
 * axis's circular radius, it returns the distance from the centre to the straight edge between the
 * two ticks around the label's angle. It returns null when there is no radial axis or the angle
 * lies outside the axis's start-to-start-plus-sweep range.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Data label view for symbol points of polygonal radial plots.
    /// </summary>
    public class _PolygonalSymbolDataLabelView : _RadialSymbolDataLabelView
    {
        public _PolygonalSymbolDataLabelView(ISymbolCartesianPointView pointView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option) : base(pointView, content, option)
        {
        }

        protected override double? _calculateRadius(IRadialAxisView axisY, double sweep)
        {
            if (axisY == null)
            {
                return null;
            }
            var startAngle = axisY._startAngle();
            var endAngle = startAngle + axisY._sweep;
            if (sweep < startAngle || sweep > endAngle)
            {
                return null;
            }

            // The loop leaves startTick at the last tick whose angle is not above sweep and
            // endTick at the first tick above it, so the pair brackets one polygon edge. The
            // result is R·cos(half edge)/cos(angle from the edge's middle). For example, ticks at
            // 0 and π/2 with sweep π/4 give cos(π/4)/cos(0)·R ≈ 0.707R.
            var ticks = axisY._scaleModel._ticks();
            var startTick = 0;
            var endTick = ticks.Count - 1;
            {
                var i = 0;
                while (i < ticks.Count)
                {
                    var tick = axisY._scaleModel._value(ticks.get(i));
                    if (tick.Value > sweep)
                    {
                        endTick = i;
                        break;
                    }

                    startTick = i;
                    i++;
                }
            }
            var startAngle1 = axisY._scaleModel._value(ticks.get(startTick)).Value;
            var endAngle1 = axisY._scaleModel._value(ticks.get(endTick)).Value;
            var sweep1 = endAngle1 - startAngle1;
            return GrapeCity.DataVisualization.TypeScript.Math.cos(sweep1 / 2d) / GrapeCity.DataVisualization.TypeScript.Math.cos(GrapeCity.DataVisualization.TypeScript.Math.abs(endAngle1 - sweep - sweep1 / 2d)) * axisY._radius;
        }
    }
}
