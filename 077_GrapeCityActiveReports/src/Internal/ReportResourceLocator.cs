/*
 * Resolves resources for a set of named page reports. A request whose name matches a registered
 * report gets that report's RDL. Any other request is passed in turn to the registered reports'
 * own locators.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
    internal class ReportResourceLocator : ResourceLocator
    {
        private readonly Dictionary<string, PageReport> _reports = new Dictionary<string, PageReport>();

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            if (_reports.TryGetValue(resourceInfo.Name, out var report))
            {
                // The report is serialized afresh on every request and returned as UTF-8 bytes.
                var r = new Resource(new MemoryStream(Encoding.UTF8.GetBytes(report.ToRdlString())), null);
                return r;
            }
            else
            {
                // Dictionary order is not defined, so when several locators can supply the same
                // resource, which one answers is not fixed. The first one that returns a non-null
                // value wins.
                foreach (var locator in _reports.Values)
                {
                    if (locator.ResourceLocator == null)
                        continue;
                    var res = locator.ResourceLocator.GetResource(resourceInfo);
                    if (res.Value != null)
                    {
                        return res;
                    }
                }
            }
            // When nothing is found, the method returns a Resource with a null value rather than
            // null itself.
            return new Resource(null, null);
        }

        internal void AddReport(string name, PageReport report)
        {
            // A repeated name keeps the first report added under it.
            if (!_reports.ContainsKey(name))
            {
                _reports.Add(name, report);
            }
            // BaseUri is taken from the first added report whose locator has one and is not
            // replaced afterwards.
            if (this.BaseUri == null)
            {
                //base Uri
                if (report.ResourceLocator?.BaseUri != null)
                {
                    this.BaseUri = report.ResourceLocator.BaseUri;
                }
            }
        }

        public override ResourceLocator Fork(string uriString)
        {
            // Forking to a registered report's name hands back that report's own locator; any
            // other URI keeps using this locator.
            if (_reports.TryGetValue(uriString, out var report) && report.ResourceLocator != null)
            {
                return report.ResourceLocator;
            }
            return this;
        }
    }
}
