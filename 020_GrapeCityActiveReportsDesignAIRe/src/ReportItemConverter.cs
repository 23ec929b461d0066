/*
 * Turns each table definition in a table result into a report item descriptor: each table is built
 * by TableReportItemBuilder with the shared converter settings and paired with its definition's
 * description.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal sealed class ReportItemConverter : ReportItemDescriptorFactory
{
    public static IEnumerable<ReportItemDescriptor> ConvertToReportItem(TableResultDescriptor tableResultDescriptor, ConverterSettings tableConverterSettings)
    {
        var descriptors = new List<ReportItemDescriptor>();
        foreach (var tableDefinition in tableResultDescriptor.Model.Tables)
        {
            var reportItem = new TableReportItemBuilder(tableDefinition, tableConverterSettings).BuildReportItem();

            // A definition whose builder returns null is dropped, so the result can hold fewer
            // descriptors than there are tables.
            if (reportItem != null)
            {
                descriptors.Add(CreateReportItemDescriptor(reportItem, tableDefinition.Description));
            }
        }

        return descriptors;
    }
}
