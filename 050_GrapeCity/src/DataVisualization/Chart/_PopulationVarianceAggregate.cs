/*
 * Computes population variance as sumx / count - avg * avg, using the results of
 * _CountNumberAggregate, _SumSquareAggregate and _AverageAggregate, each of which makes its own
 * pass over the items.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PopulationVarianceAggregate : IAggregate
    {
        public static readonly _PopulationVarianceAggregate _defaultAggregate = new _PopulationVarianceAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            var count = (double)_CountNumberAggregate._defaultAggregate._aggregate(items, binding);
            var sumx = (double)_SumSquareAggregate._defaultAggregate._aggregate(items, binding);
            var avg = (double)_AverageAggregate._defaultAggregate._aggregate(items, binding);
            // With fewer than two counted values the result is 0 and no division happens; for
            // example, count 2, sumx 20 and avg 3 give 20 / 2 - 9 = 1.
            return (count > 1 ? (sumx / count) - avg * avg : 0);
        }
    }
}
