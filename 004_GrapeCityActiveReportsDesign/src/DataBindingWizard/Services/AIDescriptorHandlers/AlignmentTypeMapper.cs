/*
 * Converts an AI alignment value to the wizard's alignment type by matching enum member names, so
 * both enums must spell their members the same, case included.
 */
using System;
using AITypes = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using ColumnsChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    internal static class AlignmentTypeMapper
    {
        public static ColumnsChart.AlignmentType Map(AITypes.AlignmentType alignmentType)
        {
            if (Enum.TryParse(alignmentType.ToString(), out ColumnsChart.AlignmentType alignment))
            {
                return alignment;
            }

            // Reached when the name has no counterpart in the target enum.
            throw new ArgumentException(nameof(alignmentType));
        }
    }
}
