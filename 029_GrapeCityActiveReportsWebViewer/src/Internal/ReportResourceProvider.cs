/*
 * Loads reports by id through the runtime initializer. For a section or page report, it also
 * remembers the report's resource locator with its id. GetResourceLocator then answers for the
 * most recently loaded id without loading the report again.
 */
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ReportResourceProvider : IReportSource
    {
        private readonly IRuntimeReportInitializer _reportInitializer;

        /// <summary>
        /// A single-entry cache of report id and locator. Each section or page report loaded by
        /// GetReport replaces it. Any other report type leaves the previous entry in place.
        /// </summary>
        private (string, ResourceLocator) _lastResourceLocator;

        public ReportResourceProvider(IRuntimeReportInitializer runtimeReportInitializer)
        {
            _reportInitializer = runtimeReportInitializer;
        }

        public object GetReport(string reportId)
        {
            object report = _reportInitializer.GetReport(reportId);
            SectionReport report2;
            PageReport report3;
            if ((report2 = (report as SectionReport)) != null)
            {
                _lastResourceLocator = (reportId, report2.ResourceLocator);
            }
            else if ((report3 = (report as PageReport)) != null)
            {
                _lastResourceLocator = (reportId, report3.ResourceLocator);
            }

            return report;
        }

        public ResourceLocator GetResourceLocator(string reportId)
        {
            (string, ResourceLocator) tuple = _lastResourceLocator;
            // On a miss, GetReport loads the report, and for section and page reports that also
            // refills the cache with this id.
            if (tuple.Item1 == reportId)
            {
                return tuple.Item2;
            }

            object report = GetReport(reportId);
            SectionReport report2;
            if ((report2 = (report as SectionReport)) != null)
            {
                return report2.ResourceLocator;
            }

            PageReport report3;
            if ((report3 = (report as PageReport)) != null)
            {
                return report3.ResourceLocator;
            }

            // Report types other than section and page reports have no locator here, so the result
            // is null.
            return null;
        }
    }
}
