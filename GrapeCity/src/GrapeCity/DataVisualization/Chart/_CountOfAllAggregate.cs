/*
 * Counts every item whatever its bound value, so nulls and non-numbers are included, and returns
 * the list's size as a double.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CountOfAllAggregate : IAggregate
    {
        public static readonly _CountOfAllAggregate _defaultAggregate = new _CountOfAllAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)(double)items.Count;
        }
    }
}
