/*
 * Builds an image analyzer from a name-value settings collection.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage
{
    public interface IOcrReportImageAnalyzerFactory
    {
        IOcrReportImageAnalyzer Create(NameValueCollection settings);
    }
}
