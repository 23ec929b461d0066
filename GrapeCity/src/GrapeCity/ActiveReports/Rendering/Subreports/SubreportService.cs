/*
 * Loads subreport definitions on demand for one parent report and keeps each loaded Report, so
 * later requests for the same component get the same instance. ResolveSubreport first asks the
 * ReportStore. When templates were supplied, it picks the embedded definition text by parent and
 * name; otherwise it asks the ResourceLocator under the plain name, then with ".rdl" and ".rdlx"
 * appended. A loaded definition takes the parent's theme, style sheets and classes as the
 * component asks, is registered in the ReportStore and, for templates, cached by template slot.
 * All of this runs under one lock shared by every call.
 */
namespace GrapeCity.ActiveReports.Rendering.Subreports
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Persistence;
    using GrapeCity.ActiveReports.Rendering.Properties;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class SubreportService
    {
        /// <summary>
        /// The parent report whose theme, style sheets and classes are copied into loaded
        /// subreports.
        /// </summary>
        private readonly Report _report;
        // subreports definitions that will be used for rendering
        private readonly SubreportsInfo _templates;
        // cache with previously resolved and materialized subreports
        private readonly Report[] _subreports;
        /// <summary>
        /// Per-component registry, checked before any loading and updated after each successful
        /// load.
        /// </summary>
        private readonly ReportStore _reportStore;

        internal SubreportService(ReportStore reportStore, SubreportsInfo templates = null)
            : this(reportStore.RootReport, reportStore, templates)
        {
        }

        /// <summary>
        /// Guards the ReportStore lookup, the slot cache and the loading itself, so two threads
        /// asking for the same subreport do not both load it.
        /// </summary>
        private readonly object _syncRoot = new object();

        public SubreportService(Report report, ReportStore reportStore, SubreportsInfo templates = null)
        {
            _report = report ?? throw new ArgumentNullException(nameof(report));
            _reportStore = reportStore ?? throw new ArgumentNullException(nameof(reportStore));
            _templates = templates;
            if (_templates?.Definitions != null)
            {
                _subreports = new Report[_templates.Definitions.Length];
            }
        }

        internal Report ResolveSubreport(Subreport component, ResourceLocator resourceLocator)
        {
            // use this instance of Report if it has already been resolved
            Report subreportDef;
            string reportName;
            int templateIndex = -1;
            Resource resource = default;
            // The whole resolution, including stream reading and parsing, stays inside the lock,
            // so another thread cannot load the same subreport between the lookup and the
            // registration.
            lock (_syncRoot)
            {
                subreportDef = _reportStore.GetSubReport(component);
                if (subreportDef != null)
                {
                    return subreportDef;
                }
                reportName = component.ReportName;
                if (_templates != null)
                {
                    Report parentReport;
                    parentReport = RomUtils.GetReportFrodalteVik(component);
                    var parentIndex = 0; // zero - the root report
                    // A parent found in cache slot i maps to index i+1 in Map, because index 0 is
                    // kept for the root; a parent not found in the cache keeps index 0.
                    for (int i = 0; i < _subreports.Length; i++)
                    {
                        if (ReferenceEquals(_subreports[i], parentReport))
                        {
                            parentIndex = i + 1;
                            break;
                        }
                    }
                    var subreportsMap = _templates.Map[parentIndex];
                    // Map values are one-based template positions: for example, a parent found in
                    // slot 2 gives parentIndex 3, and if Map[3] lists this ReportName as 5, then
                    // Definitions[4] and cache slot 4 are used.
                    templateIndex = subreportsMap[reportName] - 1;
                    // first, check if this subreport has already been materialized
                    subreportDef = _subreports[templateIndex];
                    if (subreportDef != null)
                    {
                        return subreportDef;
                    }
                    // The stored definition text is wrapped in a UTF-8 stream, so the template
                    // path does not call the resource locator.
                    resource = new Resource(new MemoryStream(Encoding.UTF8.GetBytes(_templates.Definitions[templateIndex])), resource.ParentUri);
                }
                if (resource.Value == null)
                {
                    resource = LocateSubreportResource(component.Name, reportName, resourceLocator);
                }
                // if resource has not been found, try to append '.rdl' and '.rdlx' extensions
                // and try to find resource with modified name
                if (resource.Value == null)
                {
                    resource = LocateSubreportResource(component.Name, reportName + ".rdl", resourceLocator);
                }
                if (resource.Value == null)
                {
                    resource = LocateSubreportResource(component.Name, reportName + ".rdlx", resourceLocator);
                }
                if (resource.Value != null)
                {
                    ResourceLocator subreportResourceLocator = null;
                    // When the resource came from a location other than the current base, loading
                    // uses a forked locator whose BaseUri is that location, so the subreport's own
                    // relative references resolve from where it was found.
                    if (resource.ParentUri != null && resourceLocator.BaseUri != resource.ParentUri)
                    {
                        subreportResourceLocator = resourceLocator.Fork(component.ReportName);
                        subreportResourceLocator.BaseUri = resource.ParentUri ?? resourceLocator.BaseUri;
                    }
                    using (var reader = new StreamReader(resource.Value))
                    {
                        subreportDef = PersistenceFilter.Load(reader, subreportResourceLocator ?? resourceLocator, true);
                    }
                    if (component.SubstituteThemeOnSubreport)
                    {
                        subreportDef.ThemeUri = _report.ThemeUri;
                    }
                    if (component.InheritStyleSheet)
                    {
                        subreportDef.StyleSheetSource = _report.StyleSheetSource;
                        subreportDef.StyleSheetValue = _report.StyleSheetValue;
                        subreportDef.EmbeddedStyleSheets.Clear();
                        subreportDef.EmbeddedStyleSheets.AddRange(_report.EmbeddedStyleSheets);
                    }
                    subreportDef.Name = reportName;
                    // A parent class is added only when the subreport has no class with the same
                    // ClassName, so the subreport's own definitions win.
                    foreach (var reportClass in _report.Classes.Where(reportClass => subreportDef.Classes.All(@class => @class.ClassName != reportClass.ClassName)))
                    {
                        subreportDef.Classes.Add(reportClass);
                    }
                    var dataSources = subreportDef.DataSources;
                    if (dataSources != null)
                    {
                        // A data source whose provider is "SemanticDP" stops loading with an
                        // exception, before the definition is registered or cached.
                        if (dataSources.Any(dataSource => dataSource.ConnectionProperties != null && dataSource.ConnectionProperties.DataProvider == "SemanticDP"))
                        {
                            throw new Exception(Resources.SemanticSubreportNotSupported);
                        }
                    }
                    _reportStore.Register(component, subreportDef);
                    if (templateIndex >= 0)
                    {
                        _subreports[templateIndex] = subreportDef;
                    }
                }
                // Null when no resource was found under any of the three names.
                return subreportDef;
            }
        }

        private Resource LocateSubreportResource(string subreportComponentName, string reportName, ResourceLocator resourceLocator)
        {
            // A null or empty name throws on the first lookup, before the ".rdl" and ".rdlx"
            // variants are tried.
            if (string.IsNullOrEmpty(reportName))
            {
                throw DataBuilderException.SubreportNotSpecified(subreportComponentName);
            }
            var resourceInfo = new ResourceInfo(reportName, ResourceType.Subreport);
            return resourceLocator.GetResource(resourceInfo);
        }
    }
}
