/*
 * Converts an AI chart aggregate to the chart view model's aggregate type by parsing the source
 * member's name, case-sensitively, into the target enum.
 */
using System;
using AITypes = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    internal static class ChartAggregationMapper
    {
        public static RdnChart.AggregateType Map(AITypes.ChartAggregateType aggregateType)
        {
            if (Enum.TryParse(aggregateType.ToString(), out RdnChart.AggregateType rdnAggType))
            {
                return rdnAggType;
            }

            // Thrown when no target member has that name; the message is the parameter name.
            throw new ArgumentException(nameof(aggregateType));
        }
    }
}
