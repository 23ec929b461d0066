/*
 * Adds up the squares of the bound values, starting from 0. Numbers add their square, a true
 * boolean adds 1, and a false boolean or any other type adds nothing. For example, values 2, true
 * and "x" give 4 + 1 = 5.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Functions = GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SumSquareAggregate : IAggregate
    {
        public static readonly _SumSquareAggregate _defaultAggregate = new _SumSquareAggregate();

        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)_AggregateUtility._reduce<double?>(items, binding, (a, b) =>
            {
                switch (Functions.TypeOf(b))
                {
                    case "number":
                        return new double?(a.Value + ((double)b * (double)b));
                    case "boolean":
                        // A true value adds 1 because it counts as 1, and 1 squared is 1.
                        return _DataValueTypeExtension._toBool(b) ? new double?(a.Value + 1) : a;
                    default:
                        return a;
                }
            }, 0);
        }
    }
}
