/*
 * Ordered, index-accessible list of ReportPartProperty items with no added behavior.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class ReportPartPropertiesCollection : Collection<ReportPartProperty>
    {
    }
}
