/*
 * Counts the bound values that are not null by passing _AggregateUtility._reduce a callback that
 * adds one per non-null value and a starting total of 0.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CountAggregate : IAggregate
    {
        public static readonly _CountAggregate _defaultAggregate = new _CountAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return _AggregateUtility._reduce(items,
                binding,
                (a, b) =>
                {
                    // A null value returns the running count a unchanged, so it is not counted.
                    if (b != null)
                    {
                        return (double)a + 1;
                    }
                    return a;
                }, 
                0);
        }
    }
}
