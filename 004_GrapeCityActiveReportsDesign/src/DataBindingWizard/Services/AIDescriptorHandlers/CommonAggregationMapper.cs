/*
 * Converts an AI aggregate type to the tablix values aggregate type by member name.
 * AITablixHandler uses this mapper for each tablix value.
 */
using System;
using AITypes = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using RdnTablix = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    internal static class CommonAggregationMapper
    {
        public static RdnTablix.AggregateType Map(AITypes.AggregateType aggregateType)
        {
            if (Enum.TryParse(aggregateType.ToString(), out RdnTablix.AggregateType rdnAggType))
            {
                return rdnAggType;
            }

            // Unmatched names throw rather than fall back to a default.
            throw new ArgumentException(nameof(aggregateType));
        }
    }
}
