/*
 * Returns the number of items as a double, counting every item whatever its value; the binding is
 * not used.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CountOfAllAggregate : IAggregate
    {
        public static readonly _CountOfAllAggregate _defaultAggregate = new _CountOfAllAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (double)items.Count;
        }
    }
}
