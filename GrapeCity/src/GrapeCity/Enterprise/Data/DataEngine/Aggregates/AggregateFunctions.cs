/*
 * Keeps the set of aggregate function kinds that expressions may name, and converts between each
 * kind and its text name. The All array feeds the Lookup dictionary, whose keys come from Name, so
 * a member must appear in the array and have a case in Name before it can be parsed. Parse and the
 * aggregate helpers resolve names through Lookup without regard to letter case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    public static class AggregateFunctions
    {
        /// <summary>
        /// Order here does not affect lookup, but a member left out of this array can never be
        /// parsed, even if Name has a case for it.
        /// </summary>
        internal static readonly AggregateFunction[] All = new AggregateFunction[]
        {
            AggregateFunction.Sum,
            AggregateFunction.Avg,
            AggregateFunction.Max,
            AggregateFunction.Min,
            AggregateFunction.Count,
            AggregateFunction.CountDistinct,
            AggregateFunction.CountRows,
            AggregateFunction.StDev,
            AggregateFunction.StDevP,
            AggregateFunction.Var,
            AggregateFunction.VarP,
            AggregateFunction.First,
            AggregateFunction.Last,
            AggregateFunction.Aggregate,
            AggregateFunction.Median,
            AggregateFunction.Mode,
            AggregateFunction.DistinctSum,
            AggregateFunction.AggregateIf,
            AggregateFunction.ToArray
        };

        /// <summary>
        /// Built once when the type initializes, and ToDictionary throws if two members give names
        /// that are equal ignoring case, so each name must be unique. For example, both "sum" and
        /// "SUM" find Sum.
        /// </summary>
        internal static readonly IDictionary<string, AggregateFunction> Lookup = All.ToDictionary(f => f.Name(), f => f, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns AggregateFunction.Empty for an unknown name instead of throwing, but a null name
        /// makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static AggregateFunction Parse(string name)
        {
            AggregateFunction result;
            if (!Lookup.TryGetValue(name, out result))
                return AggregateFunction.Empty;
            return result;
        }

        /// <summary>
        /// Each returned name matches the member's own name, and these strings are the dictionary
        /// keys that Parse relies on.
        /// </summary>
        public static string Name(this AggregateFunction f)
        {
            switch (f)
            {
                case AggregateFunction.Sum:
                    return "Sum";
                case AggregateFunction.Avg:
                    return "Avg";
                case AggregateFunction.Max:
                    return "Max";
                case AggregateFunction.Min:
                    return "Min";
                case AggregateFunction.Count:
                    return "Count";
                case AggregateFunction.CountDistinct:
                    return "CountDistinct";
                case AggregateFunction.CountRows:
                    return "CountRows";
                case AggregateFunction.StDev:
                    return "StDev";
                case AggregateFunction.StDevP:
                    return "StDevP";
                case AggregateFunction.Var:
                    return "Var";
                case AggregateFunction.VarP:
                    return "VarP";
                case AggregateFunction.First:
                    return "First";
                case AggregateFunction.Last:
                    return "Last";
                case AggregateFunction.Aggregate:
                    return "Aggregate";
                case AggregateFunction.Median:
                    return "Median";
                case AggregateFunction.Mode:
                    return "Mode";
                case AggregateFunction.DistinctSum:
                    return "DistinctSum";
                case AggregateFunction.AggregateIf:
                    return "AggregateIf";
                case AggregateFunction.ToArray:
                    return "ToArray";
                // Members with no case here, such as Empty, give an empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
