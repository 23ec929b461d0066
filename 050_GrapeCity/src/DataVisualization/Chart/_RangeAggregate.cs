/*
 * Returns the spread between the largest and smallest bound values, taken from _CompareAggregate's
 * max and min aggregates, as maxValue minus minValue.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeAggregate : IAggregate
    {
        public static readonly _RangeAggregate _defaultAggregate = new _RangeAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            var max = _CompareAggregate._maxAggregate._aggregate(items, binding);
            var min = _CompareAggregate._minAggregate._aggregate(items, binding);
            // An empty-string result from either aggregate makes the range NaN.
            if (max == (DataValueType)"" || min == (DataValueType)"")
            {
                return double.NaN;
            }
            // NaN is returned here only when both extremes have the type name symbol.
            if (TypeScript.Functions.TypeOf(max) == "symbol" && TypeScript.Functions.TypeOf(min) == "symbol")
            {
                return double.NaN;
            }
            // A null extreme counts as 0, so a max of 7 with a null min gives a range of 7.
            double maxValue = max == null ? 0 : (double)max;
            double minValue = min == null ? 0 : (double)min;
            return (double)(maxValue - minValue);
        }
    }
}
