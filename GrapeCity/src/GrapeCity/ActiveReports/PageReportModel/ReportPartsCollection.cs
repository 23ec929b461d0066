/*
 * Ordered, index-accessible list of ReportPart items with no added behavior.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class ReportPartsCollection : Collection<ReportPart>
    {
    }
}
