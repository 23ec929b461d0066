/*
 * Public entry point that builds a new Document Intelligence analyzer from the given settings on
 * each Create call; invalid settings throw from the analyzer's constructor.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.ReportFromImage
{
    public sealed class ReportImageAnalyzerFactory : IOcrReportImageAnalyzerFactory
    {
        public IOcrReportImageAnalyzer Create(NameValueCollection settings)
        {
            return new Implementation.DocumentIntelligenceOcrAnalyzer(settings);
        }
    }
}
