/*
 * Translates an AI chart type into a chart designer template type by member name. Any chart type
 * without a same-named template makes Map throw ArgumentException.
 */
using System;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using AITypes = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    internal static class ChartTypeMapper
    {
        public static DvChartDesigner.DvChartTemplateType Map(AITypes.ChartType chart)
        {
            if (Enum.TryParse(chart.ToString(), out DvChartDesigner.DvChartTemplateType template))
            {
                return template;
            }

            throw new ArgumentException(nameof(chart));
        }
    }
}
