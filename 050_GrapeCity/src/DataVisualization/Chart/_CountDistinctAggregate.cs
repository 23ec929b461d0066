/*
 * Counts how many different non-null bound values occur. A _Map remembers values already counted,
 * so each distinct value adds one to the total only the first time it is seen.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CountDistinctAggregate : IAggregate
    {
        public static readonly _CountDistinctAggregate _defaultAggregate = new _CountDistinctAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            // A new map is made on every call, so one aggregation never affects another, and the
            // shared _defaultAggregate instance keeps no state.
            var patternValue = new _Map<DataValueType, int?>();
            return _AggregateUtility._reduce(items,
                binding,
                (a, b) =>
                {
                    if (b != null)
                    {
                        var value = patternValue._get(b);
                        // A value already marked 1 is skipped, so values 3, 3 and 5 give a count
                        // of 2.
                        if (!(value == 1))
                        {
                            patternValue._set(b, 1);
                            return a + 1;
                        }
                    }
                    return a;
                },
                0);
        }
    }
}
