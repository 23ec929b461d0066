/*
 * Returns the square root of _VarianceAggregate's result for the same items and binding, the
 * counterpart of the population version that wraps _PopulationVarianceAggregate.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _StandardDeviationAggregate : IAggregate
    {
        public static readonly _StandardDeviationAggregate _defaultAggregate = new _StandardDeviationAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            return (DataValueType)Math.sqrt(((double)_VarianceAggregate._defaultAggregate._aggregate(items, binding)));
        }
    }
}
