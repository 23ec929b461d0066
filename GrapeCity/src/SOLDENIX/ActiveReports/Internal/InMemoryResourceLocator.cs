/*
 * Serves page reports registered by name as RDL resources and passes other lookups to those
 * reports' own locators. AddReport fills the dictionary and may set BaseUri, while GetResource and
 * Fork read it.
 */
using GrapeCity.ActiveReports;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
    internal class InMemoryResourceLocator : ResourceLocator
    {
        private readonly Dictionary<string, PageReport> _reports = new Dictionary<string, PageReport>();

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            // The app is trying to get a report resource for itself.
            if (_reports.TryGetValue(resourceInfo.Name, out var reportResource))
            {
                // The report is serialised to RDL again on each request and returned as a UTF-8
                // stream.
                return new Resource(new MemoryStream(Encoding.UTF8.GetBytes(reportResource.ToRdlString())), null);
            }

            // A report is trying to get a subreport resource inside it.
            foreach (var fileReport in _reports.Values)
            {
                if (fileReport.ResourceLocator == null)
                    continue;
                var reportResource2 = fileReport.ResourceLocator.GetResource(resourceInfo);
                // The first stored report whose locator yields a non-null value wins; if none
                // does, an empty resource is returned.
                if (reportResource2.Value != null)
                {
                    return reportResource2;
                }
            }

            return new Resource(null, null);
        }

        internal void AddReport(string name, PageReport report)
        {
            // A repeated name keeps the first report and ignores the new one.
            if (!_reports.ContainsKey(name))
            {
                _reports.Add(name, report);
            }

            // BaseUri is set once, from the first added report whose locator has a base URI.
            if (BaseUri == null)
            {
                if (report.ResourceLocator != null && report.ResourceLocator.BaseUri != null)
                {
                    BaseUri = report.ResourceLocator.BaseUri;
                }
            }
        }

        public override ResourceLocator Fork(string name)
        {
            if (_reports.TryGetValue(name, out var fileReport))
            {
                if (fileReport.ResourceLocator != null)
                {
                    return fileReport.ResourceLocator;
                }
            }
            // An unknown name, or a report without a locator, forks to this locator.
            return this;
        }
    }
}
