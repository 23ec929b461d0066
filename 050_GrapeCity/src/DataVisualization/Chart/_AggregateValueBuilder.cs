/*
 * Maps an Aggregate enum value to the matching shared aggregate instance and returns that
 * instance's result over the items. The builder keeps no state, so the static default instance can
 * serve every caller, and _build depends only on its arguments.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Build a value from a number of values.
    /// </summary>
    public class _AggregateValueBuilder
    {
        /// <summary>
        /// The default aggregate value builder.
        /// </summary>
        public readonly static _AggregateValueBuilder _defaultAggregateValueBuilder = new _AggregateValueBuilder();
        /// <summary>
        /// Builds a value.
        /// </summary>
        /// <param name="aggregate">The aggregate function being used.</param>
        /// <param name="items">The items over which to aggregate.</param>
        /// <param name="binding">The binding to use to select values.</param>
        /// <returns>A scalar value</returns>
        public DataValueType _build(Aggregate aggregate, List<Object> items, IBinding<DataValueType> binding = null)
        {
            // Each case calls a static singleton and forwards the binding unchanged, including
            // null, so how values are picked from items is left to each aggregate.
            switch(aggregate)
            {
                case Aggregate.Sum:
                    return _SumAggregate._defaultAggregate._aggregate(items, binding);
                // Min and Max share one class whose instances differ only in the compare callback
                // deciding which of two values survives.
                case Aggregate.Min:
                    return _CompareAggregate._minAggregate._aggregate(items, binding);
                case Aggregate.Max:
                    return _CompareAggregate._maxAggregate._aggregate(items, binding);
                // From the shown code, the average divides the sum by the count of numeric values
                // and returns 0 when that count is 0 instead of dividing by zero.
                case Aggregate.Average:
                    return _AverageAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Range: 
                    return _RangeAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Variance:
                    return _VarianceAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.PopulationVariance:
                    return _PopulationVarianceAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.StandardDeviation:
                    return _StandardDeviationAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.PopulationStandardDeviation:
                    return _PopulationStandardDeviationAggregate._defaultAggregate._aggregate(items, binding);
                // Count, CountOfAll and CountDistinct are three separate aggregates with their own
                // classes.
                case Aggregate.Count:
                    return _CountAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.CountOfAll:
                    return _CountOfAllAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.CountDistinct:
                    return _CountDistinctAggregate._defaultAggregate._aggregate(items, binding);
                // Any value not listed, such as an integer cast to Aggregate outside the defined
                // members, throws AssertError with InvalidArgument and the offending value.
                default:
                    throw new AssertError(ErrorCode.InvalidArgument, aggregate);
            }
        }
    }
}
