/*
 * Counts the bound values that are non-NaN numbers or booleans, folding with a total that starts
 * at 0; any other kind of value adds nothing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CountNumberAggregate : IAggregate
    {
        public static readonly _CountNumberAggregate _defaultAggregate = new _CountNumberAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)_AggregateUtility._reduce<double?>(items, binding, (total, value) =>
            {
                switch (Functions.TypeOf(value))
                {
                    case "number":
                        {
                            // NaN is typed as a number but is not counted here, so the values 1,
                            // NaN, true and "x" give 2.
                            if (!Functions.isNaN(value))
                            {
                                return total.Value + 1;
                            }
                            break;
                        }
                    case "boolean":
                        {
                            // Booleans count whether true or false, unlike the sum aggregate,
                            // which adds one only for true.
                            return total.Value + 1;
                        }
                }
                return total;
            }, 0);
        }
    }
}
