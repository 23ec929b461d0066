/*
 * Sums the bound values by folding through _AggregateUtility._reduce from 0. Numbers other than
 * NaN add their own value and true adds 1, while false, NaN and values with other type names add
 * nothing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SumAggregate : IAggregate
    {
        public static readonly _SumAggregate _defaultAggregate = new _SumAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return _AggregateUtility._reduce(items,
                binding,
                (a, b) =>
                {
                    switch (TypeScript.Functions.TypeOf(b))
                    {
                        case DataValueTypeName.number:
                            // NaN is skipped, so one NaN value does not turn the whole sum into
                            // NaN.
                            if (!Functions.isNaN((double)b))
                            {
                                return (double)a + (double)b;
                            }
                            break;
                        case DataValueTypeName.boolean:
                            // For example, the values 2, true, false and NaN sum to 3.
                            if (_DataValueTypeExtension._toBool(b))
                            {
                                return (double)a + 1;
                            }
                            break;
                    }
                    return a;
                }, 
                0);
        }
    }
}
