using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using System.Collections.Generic;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.ReportItemDescriptorFactory;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class ChartConverter : ReportItemDescriptorFactory
    {
        /// <summary>
        /// Builds one descriptor per chart definition, in order, and skips any builder that returns
        /// null. No charts gives an empty list. The builders' chart (the chart definition model) is
        /// handed on as the report's chart item, the DV chart, as the report writer saves it: the
        /// designer, the designer's serialization and the JSON writer take that one.
        /// </summary>
        public static IEnumerable<ReportItemDescriptor> ConvertToReportItem(ChartResultDescriptor chartResultDescriptor, ConverterSettings chartConverterSettings)
        {
            var items = new List<ReportItemDescriptor>();

            foreach (var def in chartResultDescriptor.Model.Charts)
            {
                var chartConverter = new ChartReportItemBuilder(def, chartConverterSettings);
                var chart = chartConverter.BuildReportItem();

                if (chart != null)
                {
                    items.Add(CreateReportItemDescriptor(ChartXmlWriter.ToDV((ActiveReports.Core.ReportItems.Chart.Definition.Chart)chart), def.Description));
                }
            }

            return items;
        }
    }
}
