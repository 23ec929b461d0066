/*
 * Contract for reading a report image from a stream into a ReportImageOcrResult. The cancellation
 * token is optional and may be null.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage
{
    public interface IOcrReportImageAnalyzer
    {
        Task<ReportImageOcrResult> AnalyzeReportImage(Stream image, CancellationToken? cancellationToken = null);
    }
}
