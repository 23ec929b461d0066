/*
 * Adapts two caller-supplied delegates to IReportProvider and passes each report id straight
 * through. The delegates are invoked without a null check, so calling a null one throws
 * NullReferenceException.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class DelegateReportProvider : IReportProvider
    {
        private readonly GetReportFn getReport;
        private readonly GetReportDescriptorFn getReportDescriptor;

        public DelegateReportProvider(GetReportFn getReport, GetReportDescriptorFn getReportDescriptor)
        {
            this.getReport = getReport;
            this.getReportDescriptor = getReportDescriptor;
        }

        public Stream GetReport(string reportId)
        {
            return getReport(reportId);
        }

        public ReportDescriptor GetReportDescriptor(string reportId)
        {
            return getReportDescriptor(reportId);
        }
    }
}
