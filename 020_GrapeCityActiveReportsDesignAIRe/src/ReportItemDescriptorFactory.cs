/*
 * Static helper that builds a ReportItemDescriptor from a report item and its description; the
 * class is abstract, so it cannot be instantiated.
 */
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal abstract class ReportItemDescriptorFactory
    {
        public static ReportItemDescriptor CreateReportItemDescriptor(ReportItem reportItem, string description)
        {
            return new ReportItemDescriptor(reportItem, description);
        }
    }
}
