/*
 * Translates between AggregateType values and localized aggregate names. The forward map holds
 * five entries, and the reverse map is derived from it. A miss in either direction falls back to
 * Sum. TablixValueViewModel uses this class both to show names and to store the user's choice back
 * as an enum.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers
{
    internal static class AggregateTypeMapper
    {
        private static readonly Dictionary<AggregateType, string> AggregateTypeMap
            = new Dictionary<AggregateType, string>
            {
                {AggregateType.Sum, DataBindingWizardResources.AggregateTypeSum},
                {AggregateType.Count, DataBindingWizardResources.AggregateTypeCount},
                {AggregateType.Average, DataBindingWizardResources.AggregateTypeAverage},
                {AggregateType.Min, DataBindingWizardResources.AggregateTypeMin},
                {AggregateType.Max, DataBindingWizardResources.AggregateTypeMax}
            };

        /// <summary>
        /// The inverse of AggregateTypeMap. ToDictionary throws when the class is first used if two
        /// aggregate resource strings are equal.
        /// </summary>
        private static readonly Dictionary<string, AggregateType> StringFormatTypeMap =
            AggregateTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetAggregateName(AggregateType aggregateType)
        {
            if (!AggregateTypeMap.TryGetValue(aggregateType, out string mapValue))
            {
                // An enum value outside the five mapped ones is shown as Sum.
                return DataBindingWizardResources.AggregateTypeSum;
            }
            
            return mapValue;
        }

        public static AggregateType GetAggregateType(string aggregateType)
        {
            if (!StringFormatTypeMap.TryGetValue(aggregateType, out AggregateType mapValue))
            {
                // An unknown name becomes Sum. A null name throws ArgumentNullException from the
                // dictionary.
                return AggregateType.Sum;
            }

            return mapValue;
        }

        public static string[] GetAggregateNames()
        {
            // Returns all five names. TablixValueViewModel builds its own filtered list instead of
            // calling this.
            return AggregateTypeMap.Values.ToArray();
        }
    }
}
