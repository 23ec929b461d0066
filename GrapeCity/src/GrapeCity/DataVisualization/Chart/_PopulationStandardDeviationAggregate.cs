/*
 * Returns the square root of _PopulationVarianceAggregate's result for the same items and binding,
 * so it is 0 whenever that variance returns 0 for zero or one counted value.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PopulationStandardDeviationAggregate : IAggregate
    {
        public static readonly _PopulationStandardDeviationAggregate _defaultAggregate = new _PopulationStandardDeviationAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)Math.sqrt(((double)_PopulationVarianceAggregate._defaultAggregate._aggregate(items, binding)));
        }
    }
}
