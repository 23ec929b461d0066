/*
 * Resolves resources for a set of reports registered by name. A name match returns that report
 * serialized to RDL as UTF-8 bytes; otherwise each registered report's own locator is asked in
 * turn. AddReport keeps the first report for each name and adopts the first base URI found. Fork
 * hands subreport lookups to that report's locator when it has one.
 */
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    internal class ReportResourceLocator : ResourceLocator
    {
        private readonly Dictionary<string, PageReport> _reports = new Dictionary<string, PageReport>();

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            if (_reports.TryGetValue(resourceInfo.Name, out PageReport report))
            {
                return new Resource(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(report.ToRdlString())));
            }

            // On a name miss, the first non-null result from any registered report's locator wins.
            // The order follows dictionary enumeration.
            foreach (var subreport in _reports.Values)
            {
                if (subreport.ResourceLocator == null)
                    continue;
                var r = subreport.ResourceLocator.GetResource(resourceInfo);
                if (r.Value != null)
                    return r;
            }
            return new Resource(null);
        }

        internal void AddReport(string reportName, PageReport report)
        {
            if (!_reports.ContainsKey(reportName))
                _reports.Add(reportName, report);
            // BaseUri is taken only once, from the first added report whose locator has one.
            if (BaseUri != null)
                return;
            if (report.ResourceLocator?.BaseUri != null)
            {
                BaseUri = report.ResourceLocator.BaseUri;
            }
        }

        public override ResourceLocator Fork(string subreportName)
        {
            return _reports.TryGetValue(subreportName, out PageReport report) && report.ResourceLocator != null ? report.ResourceLocator : this;
        }
    }
}
