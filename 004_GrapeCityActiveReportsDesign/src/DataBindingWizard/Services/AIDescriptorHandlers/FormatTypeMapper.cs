/*
 * Converts an AI format type to the wizard's format type by matching member names. AITablixHandler
 * calls it for every tablix value, so an unmatched name aborts that model's creation with
 * ArgumentException.
 */
using System;
using AITypes = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using ColumnsChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    internal static class FormatTypeMapper
    {
        public static ColumnsChart.FormatType Map(AITypes.FormatType formatType)
        {
            if (Enum.TryParse(formatType.ToString(), out ColumnsChart.FormatType format))
            {
                return format;
            }

            throw new ArgumentException(nameof(formatType));
        }
    }
}
