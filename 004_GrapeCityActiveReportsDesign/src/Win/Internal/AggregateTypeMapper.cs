/*
 * Converts between AggregateType values and their localized names from DataBindingWizardResources
 * in both directions, and lists the names for a picker. A lookup that misses in either direction
 * falls back to Sum or its name instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class AggregateTypeMapper
    {
        private static readonly Dictionary<AggregateType, string> AggregateTypeMap = new Dictionary<AggregateType, string>
        {
            { AggregateType.Sum, AggregateTypeSum },
            { AggregateType.Count, AggregateTypeCount },
            { AggregateType.Average, AggregateTypeAverage },
            { AggregateType.Min, AggregateTypeMin },
            { AggregateType.Max, AggregateTypeMax },
        };

        /// <summary>
        /// Built by inverting AggregateTypeMap, so the resource strings must be distinct:
        /// ToDictionary throws on a duplicate key, which would fail static initialization of the
        /// class.
        /// </summary>
        private static readonly Dictionary<string, AggregateType> StringFormatTypeMap = AggregateTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetAggregateName(AggregateType aggregateType)
        {
            return AggregateTypeMap.TryGetValue(aggregateType, out var value) ? value : AggregateTypeSum;
        }

        /// <summary>
        /// Returns AggregateType for given AggregateType name.
        /// </summary>
        /// <param name="aggregateType">AggregateType name</param>
        /// <returns><see cref="AggregateType"/>.</returns>
        public static AggregateType GetAggregateType(string aggregateType)
        {
            // Matching is exact and case-sensitive, so any text other than a current resource
            // string yields Sum; a null name throws from TryGetValue.
            return StringFormatTypeMap.TryGetValue(aggregateType, out var value) ? value : AggregateType.Sum;
        }

        public static string[] GetAggregateNames()
        {
            return AggregateTypeMap.Values.ToArray();
        }
    }
}
