/*
 * Counts the items whose bound value is not null, by folding over the items with a running total
 * that starts at 0 and gains one for each non-null value.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CountAggregate : IAggregate
    {
        public static readonly _CountAggregate _defaultAggregate = new _CountAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)_AggregateUtility._reduce<double?>(items, binding, (double? total, DataValueType value) =>
            {
                // Nulls leave the total unchanged, so the values 3, null and "a" give a count of
                // 2.
                if (value != (DataValueType)null)
                {
                    return total.Value + 1;
                }
                return total;
            }, 0);
        }
    }
}
