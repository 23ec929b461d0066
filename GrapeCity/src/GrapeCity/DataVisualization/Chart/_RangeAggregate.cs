/*
 * Returns the difference between the max and min results of _CompareAggregate. It gives NaN when
 * either result is an empty string or both are symbols, and otherwise converts both to doubles.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeAggregate : IAggregate
    {
        public static readonly _RangeAggregate _defaultAggregate = new _RangeAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            DataValueType max = _CompareAggregate._maxAggregate._aggregate(items, binding);
            DataValueType min = _CompareAggregate._minAggregate._aggregate(items, binding);
            if (max == (DataValueType)"" || min == (DataValueType)"")
            {
                return (DataValueType)Double.NaN;
            }
            // The check needs both results to be symbols; if only one is a symbol, it falls
            // through to the double conversions below.
            if (Functions.TypeOf(max) == "symbol" && Functions.TypeOf(min) == "symbol")
            {
                return (DataValueType)Double.NaN;
            }
            // A null max or min counts as 0, so a null min with a max of 7 gives 7.
            double maxValue = max == (DataValueType)null ? 0 : (double)max;
            double minValue = min == (DataValueType)null ? 0 : (double)min;
            double ret = (double)((maxValue - minValue));
            return (DataValueType)ret;
        }
    }
}
