/*
 * Stacks each point's absolute value onto a running total kept per x value index. Negative values
 * therefore extend the stack instead of reducing it.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelAbsoluteValuesPlotLayout : _BarPlotLayout
    {
        protected override void _stack(List<ICartesianSeriesView> seriesViews, string stack, string previous)
        {
            // Keyed by x value index and shared across every series, so series stack in the order
            // they are listed.
            var stacks = new _Map<double?, double?>();

            foreach (var seriesView in seriesViews)
            {
                foreach (var pointView in seriesView._filterPointViews())
                {
                    var xValueIndex = pointView._getXValueIndex();

                    // The first point at an index finds no entry and gets a null previous value.
                    double? previousDisplayValue = stacks._get(xValueIndex);
                    var value1 = _value1(pointView._value(), previousDisplayValue);

                    pointView._setPreviousDisplayValue(previousDisplayValue);
                    // Example: values 3 then -2 at the same index give displays 3 then 5, with
                    // previous values null then 3.
                    stacks._set(xValueIndex, value1);
                    pointView._setDisplayValue(value1);
                }
            }
        }

        private double? _value1(double? value, double? value0)
        {
            if (!value0.HasValue) return GrapeCity.DataVisualization.TypeScript.Math.abs(value.Value);
            return value0 + GrapeCity.DataVisualization.TypeScript.Math.abs(value.Value);
        }
    }
}
