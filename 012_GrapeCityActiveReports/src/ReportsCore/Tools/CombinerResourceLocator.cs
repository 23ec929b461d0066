/*
 * Resource locator that serves several PageReports under their names and otherwise delegates to
 * their own locators. AddReport registers reports, GetResource answers lookups, and Fork returns
 * the matching report's locator for subreports.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
  internal class CombinerResourceLocator: ResourceLocator
  {
    private readonly Dictionary<string, PageReport> _reports = new Dictionary<string, PageReport>();

    public override Resource GetResource(ResourceInfo resourceInfo)
    {
      // A name that matches a registered report returns that report serialised to RDL as UTF-8
      // bytes.
      if (_reports.TryGetValue(resourceInfo.Name, out var report))
        return new Resource(new MemoryStream(Encoding.UTF8.GetBytes(report.ToRdlString())), null);
      
      // Otherwise each report's locator is tried in dictionary order, and the first resource with
      // a value wins. If none has one, an empty Resource is returned.
      foreach (var value in _reports.Values)
      {
        if (value.ResourceLocator == null)
          continue;
        var resource = value.ResourceLocator.GetResource(resourceInfo);
        if (resource.Value != null)
          return resource;
      }

      return new Resource();
    }

    internal void AddReport(string reportName, PageReport report)
    {
      // A duplicate name is ignored, so the first report added under a name is kept.
      if (!_reports.ContainsKey(reportName))
        _reports.Add(reportName, report);
      // BaseUri comes from the first added report whose locator has one, and it is not replaced
      // afterwards.
      if (BaseUri == null)
      {
        if (report.ResourceLocator?.BaseUri != null)
        {
          BaseUri = report.ResourceLocator.BaseUri;
        }
      }
    }

    public override ResourceLocator Fork(string subreportName)
    {
      // Unknown names, and reports without a locator, fall back to this combiner.
      if (!_reports.TryGetValue(subreportName, out var report) || report.ResourceLocator == null)
        return this;
      return report.ResourceLocator;
    }
  }
}
