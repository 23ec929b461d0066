/*
 * Counts distinct non-null bound values. A map created fresh on each call records every value
 * already counted, and the fold adds one only the first time a value appears.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CountDistinctAggregate : IAggregate
    {
        public static readonly _CountDistinctAggregate _defaultAggregate = new _CountDistinctAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            var map = new _Map<GrapeCity.DataVisualization.Options.DataValueType, int?>();
            return (DataValueType)_AggregateUtility._reduce<double?>(items, binding, (total, value) =>
            {
                {
                    // A value already marked with 1 in the map is skipped, so the values 2, 2 and
                    // 5 give a count of 2.
                    var seen = map._get(value);
                    var marker = 1;
                    if ((seen.GetValueOrDefault() == marker) && seen.HasValue)
                    {
                        return total;
                    }
                }
                if (value != (DataValueType)null)
                {
                    // Only non-null values are marked and counted, so null never adds to the
                    // total, however often it appears.
                    map._set(value, 1);
                    return total.Value + 1;
                }
                return total;
            }, 0);
        }
    }
}
