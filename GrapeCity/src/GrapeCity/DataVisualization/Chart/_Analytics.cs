/*
 * Computes summary values over chart data items: _AggregateValueBuilder maps an Aggregate kind to
 * a shared instance of the matching aggregator and returns its result. Each item is first turned
 * into a DataValueType, either through the optional binding or by direct conversion, and then
 * folded left to right by _AggregateUtility._reduce. Min and max share one comparer class whose
 * callback decides when a new value replaces the current one, with extra rules for mixing numbers,
 * booleans, strings and other types.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateValueBuilder
    {
        public static readonly _AggregateValueBuilder _defaultAggregateValueBuilder = new _AggregateValueBuilder();

        /// <summary>
        /// Each case hands the same items and binding to a static aggregator instance, so no state
        /// is built per call.
        /// </summary>
        public GrapeCity.DataVisualization.Options.DataValueType _build(Aggregate aggregate, List<object> items, IBinding<DataValueType> binding = null)
        {
            switch (aggregate)
            {
                case Aggregate.Min:
                    return _CompareAggregate._minAggregate._aggregate(items, binding);
                case Aggregate.Max:
                    return _CompareAggregate._maxAggregate._aggregate(items, binding);
                case Aggregate.CountOfAll:
                    return _CountOfAllAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.CountDistinct:
                    return _CountDistinctAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Range:
                    return _RangeAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Count:
                    return _CountAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Average:
                    return _AverageAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Variance:
                    return _VarianceAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.PopulationVariance:
                    return _PopulationVarianceAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.StandardDeviation:
                    return _StandardDeviationAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.PopulationStandardDeviation:
                    return _PopulationStandardDeviationAggregate._defaultAggregate._aggregate(items, binding);
                case Aggregate.Sum:
                    return _SumAggregate._defaultAggregate._aggregate(items, binding);
                // An Aggregate value with no case here throws AssertError with InvalidArgument.
                default:
                    throw new AssertError(ErrorCode.InvalidArgument, aggregate);
            }
        }
    }

    public class _AggregateUtility
    {
        /// <summary>
        /// A left fold: the accumulator starts as initialValue and each item's value replaces it
        /// with the callback's return, so an empty list gives initialValue back unchanged.
        /// </summary>
        public static T _reduce<T>(List<object> items, IBinding<DataValueType> binding, AggregateReduceCallback<T> callback, T initialValue)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                DataValueType currentValue;
                // When a binding is given it decides which value is read from each item; without
                // one, the item itself is converted.
                if (binding != null)
                {
                    currentValue = binding._getValue(items[i]);
                }
                else
                {
                    currentValue = _DataValueTypeExtension._toDataValueType(items[i]);
                }
                initialValue = callback(initialValue, currentValue);
            }
            return initialValue;
        }
    }

    public class _AverageAggregate : IAggregate
    {
        public static readonly _AverageAggregate _defaultAggregate = new _AverageAggregate();

        public GrapeCity.DataVisualization.Options.DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            DataValueType count;

            // The divisor comes from _CountNumberAggregate, not from the general count aggregator,
            // so it can differ from the number of items.
            count = _CountNumberAggregate._defaultAggregate._aggregate(items, binding);
            // Returning 0 here avoids dividing by a zero count.
            if (count == 0)
            {
                return 0;
            }
            // Both sides are cast to double before dividing; for example a sum of 12 over a count
            // of 3 gives 4.
            return (DataValueType)((double)_SumAggregate._defaultAggregate._aggregate(items, binding) / (double)count);
        }
    }

    public class _CompareAggregate : IAggregate
    {
        /// <summary>
        /// For max the callback is true when the held value is smaller than the new one, so the
        /// larger value wins; min uses the opposite test.
        /// </summary>
        public static readonly _CompareAggregate _maxAggregate = new _CompareAggregate((a, b) => a < b);
        public static readonly _CompareAggregate _minAggregate = new _CompareAggregate((a, b) => a > b);

        private readonly AggregateCompareCallback _callback;

        public _CompareAggregate(AggregateCompareCallback compareCallback)
        {
            _callback = compareCallback;
        }

        public GrapeCity.DataVisualization.Options.DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            // The seed is null, so the first value read is taken as is, and an empty list gives
            // null.
            return _AggregateUtility._reduce<DataValueType>(items, binding, (result, currentValue) =>
            {
                string resultType = Functions.TypeOf(result);
                string currentType = Functions.TypeOf(currentValue);
                if (result == null)
                {
                    return currentValue;
                }
                // A NaN held value is replaced by the next number or boolean, so a NaN set by the
                // mixed-type rule further down does not stick.
                if (resultType == "number")
                {
                    if ((currentType == "number" || currentType == "boolean")
                        && (Functions.isNaN((double)result) || _callback(result, currentValue)))
                    {
                        return currentValue;
                    }
                    return result;
                }
                if (resultType == "boolean")
                {
                    if (currentType == "number")
                    {
                        // A held boolean is compared as 1 or 0 against a number, and on a tie the
                        // number replaces it.
                        DataValueType resultNumber = _DataValueTypeExtension._toBool(result) ? (DataValueType)1d : (DataValueType)0d;
                        if (_callback(resultNumber, currentValue) || resultNumber == currentValue)
                        {
                            return currentValue;
                        }
                        return result;
                    }
                    if (currentType == "boolean" && _callback(result, currentValue))
                    {
                        return currentValue;
                    }
                    return result;
                }
                // Strings are compared only with strings; for max over 3, "a", 5 the string falls
                // through to the end and keeps 3, then 5 replaces it.
                if (resultType == "string" && currentType == "string")
                {
                    if (_callback(result, currentValue))
                    {
                        return currentValue;
                    }
                    return result;
                }
                // Reached when the held value is not a number or boolean, or a string paired with
                // a string; a number or boolean then takes its place, for example a held "x"
                // followed by 2 gives 2.
                if (currentType == "number" || currentType == "boolean")
                {
                    return currentValue;
                }
                // Against such a held value, a string, symbol, function or object turns the result
                // into NaN.
                if (currentType == "string" || currentType == "symbol"
                    || currentType == "function" || currentType == "object")
                {
                    return (DataValueType)double.NaN;
                }
                // Any other type, such as an undefined value, leaves the held value as it was.
                return result;
            }, null);
        }
    }
}
