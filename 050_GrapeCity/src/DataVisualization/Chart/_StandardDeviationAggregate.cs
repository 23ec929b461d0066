/*
 * Gives the standard deviation as the square root of what _VarianceAggregate returns for the same
 * items and binding.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StandardDeviationAggregate : IAggregate
    {
        public static readonly _StandardDeviationAggregate _defaultAggregate = new _StandardDeviationAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            // This takes _VarianceAggregate, while _PopulationStandardDeviationAggregate takes
            // _PopulationVarianceAggregate; the variance source is the only difference between
            // them.
            return TypeScript.Math.sqrt((double)_VarianceAggregate._defaultAggregate._aggregate(items, binding));
        }
    }
}
