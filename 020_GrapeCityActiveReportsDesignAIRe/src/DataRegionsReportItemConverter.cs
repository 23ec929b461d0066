/*
 * Turns a data regions result into report item descriptors by dispatching on the runtime type of
 * its DataRegions. Tables are tried first, then tablixes, then charts, and each branch is taken
 * only when its model holds at least one entry. The matching converter receives the same converter
 * settings. A descriptor of a known type with an empty list, or one of any other type, yields an
 * empty sequence rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class DataRegionsReportItemConverter : IReportItemConverter
    {
        public IEnumerable<ReportItemDescriptor> ConvertToReportItems(
            DataRegionsResult dataRegionsResult,
            ConverterSettings converterSettings)
        {
            if (dataRegionsResult.DataRegions is TableResultDescriptor tableResultDescriptor && tableResultDescriptor.Model.Tables.Any())
            {
                return ReportItemConverter.ConvertToReportItem(tableResultDescriptor, converterSettings);
            }

            if (dataRegionsResult.DataRegions is TablixResultDescriptor tablixResultDescriptor && tablixResultDescriptor.Model.Tablixes.Any())
            {
                return TablixDescriptorConverter.ConvertToReportItem(tablixResultDescriptor, converterSettings);
            }
            
            if (dataRegionsResult.DataRegions is ChartResultDescriptor chartResultDescriptor && chartResultDescriptor.Model.Charts.Any())
            {
                return ChartConverter.ConvertToReportItem(chartResultDescriptor, converterSettings);
            }

            return Enumerable.Empty<ReportItemDescriptor>();
        }
    }
}
