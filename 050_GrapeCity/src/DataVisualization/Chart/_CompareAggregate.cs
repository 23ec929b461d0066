/*
 * Finds the minimum or maximum of a list by reducing the items through _AggregateUtility._reduce,
 * starting from null, with a merge step that understands mixed value types. A stored compare
 * callback decides whether the incoming value replaces the running one. Numbers and booleans are
 * compared with each other, strings only with strings, and an incompatible non-numeric value after
 * a string can turn the running value into NaN.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Aggregates using min or max.
    /// </summary>
    public class _CompareAggregate : IAggregate
    {
        /// <summary>
        /// The max aggregate.
        /// </summary>
        public static readonly _CompareAggregate _maxAggregate = new _CompareAggregate(
                 (a, b) => { return a < b; });
        /// <summary>
        /// The min aggregate.
        /// </summary>
        public static readonly _CompareAggregate _minAggregate = new _CompareAggregate(
                    (a, b) => { return a > b; });
        /// <summary>
        /// Called as (running, candidate); returning true makes the candidate the new running
        /// value, and ties keep the running value.
        /// </summary>
        private readonly AggregateCompareCallback _compareCallback;
        /// <summary>
        /// Initializes a new instance of the <see cref="_CompareAggregate"/> class with the specified compare callback.
        /// </summary>
        /// <param name="compareCallback">The compare callback.</param>
        public _CompareAggregate(AggregateCompareCallback compareCallback)
        {
            this._compareCallback = compareCallback;
        }

        /// <summary>
        /// Aggregates using min or max.
        /// </summary>
        /// <param name="items">The items over which to aggregate.</param>
        /// <param name="binding">The binding to use to select values to aggregate.</param>
        /// <returns></returns>
        public DataValueType _aggregate(List<Object> items, IBinding<DataValueType> binding)
        {
            // The null seed makes the first item become the running value through the null check
            // below.
            return _AggregateUtility._reduce<DataValueType>(items, binding, (a, b) =>
            {
                var ta = Functions.TypeOf(a);
                var tb = Functions.TypeOf(b);
                // A null running value is replaced by whatever the candidate is, even if that
                // candidate is null too.
                if (a == null)
                {
                    return b;
                }
                switch (ta)
                {
                    case "number":
                        if (tb == "number" || tb == "boolean")
                        {
                            // A NaN running number gives way to any numeric or boolean candidate,
                            // so a sequence NaN, 5 yields 5.
                            if (Functions.isNaN((double)a))
                            {
                                return b;
                            }
                            // For max with running 3 and candidate 7, 3 < 7 is true and 7 is
                            // returned; for min, 3 > 7 is false and 3 is kept.
                            if (this._compareCallback(a, b))
                            {
                                return b;
                            }
                            else
                            {
                                return a;
                            }
                        }
                        // A running number is kept when the candidate is a string or any other
                        // non-numeric type.
                        return a;
                    case "boolean":
                        if (tb == "number")
                        {
                            // The boolean is mapped to 1 or 0 for the comparison. On equality the
                            // number wins, so running true against candidate 1 yields the number
                            // 1.
                            var na = _DataValueTypeExtension._toBool(a) ? (DataValueType)1d : (DataValueType)0d;
                            if (this._compareCallback(na, b) || na == b)
                            {
                                return b;
                            }
                            else
                            {
                                return a;
                            }
                        }
                        if (tb == "boolean")
                        {
                            if (this._compareCallback(a, b))
                            {
                                return b;
                            }
                            else
                            {
                                return a;
                            }
                        }
                        // A running boolean is kept against strings and other types.
                        return a;
                    case "string":
                        if (tb == "string")
                        {
                            if (this._compareCallback(a, b))
                            {
                                return b;
                            }
                            else
                            {
                                return a;
                            }
                        }
                        // A string running value facing a non-string candidate falls through to
                        // the candidate-based switch below.
                        break;
                }
                // Reached when the running value is a string facing a non-string candidate, or is
                // of some other type. A number or boolean candidate replaces it, so "abc" then 4
                // gives 4. String, symbol, function or object candidates give NaN, which a later
                // number replaces through the NaN check.
                switch (tb)
                {
                    case "number":
                    case "boolean":
                        return b;
                    case "string":
                    case "symbol":
                    case "function":
                    case "object":
                        return (DataValueType)double.NaN;
                    // Candidates of any other type leave the running value unchanged.
                    default:
                        return a;
                }
            }, null);
        }
    }
}
