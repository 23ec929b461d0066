/*
 * Counts the bound values that are numbers other than NaN, plus every boolean, by folding through
 * _AggregateUtility._reduce from 0; values with any other type name add nothing.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CountNumberAggregate : IAggregate
    {
        public static readonly _CountNumberAggregate _defaultAggregate = new _CountNumberAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return _AggregateUtility._reduce(items,
                binding,
                (a, b) =>
                {
                    switch (TypeScript.Functions.TypeOf(b))
                    {
                        case DataValueTypeName.number:
                            // A NaN breaks out of the switch and reaches return a, so it is not
                            // counted.
                            if (!Functions.isNaN((double)b))
                            {
                                return (double)a + 1;
                            }
                            break;
                        // Booleans count whether true or false, unlike _SumAggregate, which adds 1
                        // only for true.
                        case DataValueTypeName.boolean:
                            return (double)a + 1;
                    }
                    return a;
                },
                0);
        }
    }
}
