/*
 * Sums the bound values by folding with a total that starts at 0. A non-NaN number adds its value,
 * true adds 1, and false, NaN and any other kind of value add nothing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _SumAggregate : IAggregate
    {
        public static readonly _SumAggregate _defaultAggregate = new _SumAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)_AggregateUtility._reduce<double?>(items, binding, (total, value) =>
            {
                switch (Functions.TypeOf(value))
                {
                    case "number":
                        {
                            var number = (double)(value);
                            // NaN is skipped so a single bad value does not make the whole sum
                            // NaN; for example, 2, NaN and 3 give 5.
                            if (!Functions.isNaN(number))
                            {
                                return (total.Value + number);
                            }
                            break;
                        }
                    case "boolean":
                        {
                            // Only true contributes, so 4, true, false and "x" sum to 5.
                            if (_DataValueTypeExtension._toBool(value))
                            {
                                return (total.Value + 1);
                            }
                            break;
                        }
                }
                return total;
            }, 0);
        }
    }
}
