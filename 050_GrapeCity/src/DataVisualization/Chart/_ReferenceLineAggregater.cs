/*
 * Turns a list of values into one number using the aggregate kind chosen in a reference-line
 * option, handing the work to the matching Statics routine. It returns null for a null or empty
 * list, when no aggregate kind is set, or when the kind matches no case.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ReferenceLineAggregater
    {
        public static double? aggregate(List<double?> values, IReferenceLineOverlayOption option)
        {
            ReferenceLineAggregate? aggregate2 = null;
            if (values == null)
            {
                return null;
            }
            if (values.Count <= 0)
            {
                return null;
            }
            aggregate2 = option.aggregate;
            if (!aggregate2.HasValue)
            {
                return null;
            }
            // Each case returns straight from the Statics helper. Only a kind outside these cases
            // reaches the null return at the end.
            switch (aggregate2.GetValueOrDefault())
            {
                case ReferenceLineAggregate.Sum:
                    return Statics.Sum(values);
                case ReferenceLineAggregate.Count:
                    return Statics.Count(values);
                case ReferenceLineAggregate.Average:
                    return Statics.Average(values);
                case ReferenceLineAggregate.Max:
                    return Statics.Max(values);
                case ReferenceLineAggregate.Min:
                    return Statics.Min(values);
                case ReferenceLineAggregate.Median:
                    return Statics.Median(values);
                case ReferenceLineAggregate.Percentile:
                    // Any percentile type other than Inclusive, including an unset one, takes the
                    // exclusive routine. Both routines receive the same option.arguments.k.
                    if (option.arguments.percentileType != PercentileType.Inclusive)
                    {
                        return Statics.PercentileEXC(values, option.arguments.k);
                    }
                    return Statics.PercentileINC(values, option.arguments.k);
            }
            return null;
        }
    }
}
