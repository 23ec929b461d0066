/*
 * Gives the population standard deviation as the square root of what _PopulationVarianceAggregate
 * returns for the same items and binding.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PopulationStandardDeviationAggregate : IAggregate
    {
        public static readonly _PopulationStandardDeviationAggregate _defaultAggregate = new _PopulationStandardDeviationAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            // When the variance is 0, as it is for fewer than two counted values, the deviation is
            // also 0.
            return TypeScript.Math.sqrt((double)_PopulationVarianceAggregate._defaultAggregate._aggregate(items, binding));
        }
    }
}
