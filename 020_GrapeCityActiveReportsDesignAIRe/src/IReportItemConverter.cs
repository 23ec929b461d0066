/*
 * Contract that turns a data regions result into report item descriptors, with converter settings
 * passed along to steer the conversion.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal interface IReportItemConverter
{
    IEnumerable<ReportItemDescriptor> ConvertToReportItems(
        DataRegionsResult dataRegionsResult,
        ConverterSettings converterSettings);
}
