using GrapeCity.ActiveReports;
using System;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web.Internal
{
    /// <summary>
    /// A report provider that locates precompiled report classes in a specified assembly or,
    /// if no assembly is provided, somewhere in the loaded assemblies.
    /// </summary>
    internal class ReportLocator : IReportProvider, GrapeCity.ActiveReports.Web.Viewer.Internal.IReportSource
    {
        /// <summary>
        /// Explicit assembly to search. When null, the loaded assemblies are searched on each call
        /// instead.
        /// </summary>
        private readonly Assembly _assembly;
        private readonly string _defaultNamespace;
        /// <summary>
        /// Holds only the id and ResourceLocator of the most recently created report. Each
        /// GetReport call replaces it, and until the first call it is (null, null).
        /// </summary>
        private (string, ResourceLocator) _cache;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLocator"/>.
        /// </summary>
        /// <param name="assembly">The explicit assembly containing the precompiled report. Can be null.</param>
        /// <param name="defaultNamespace">The default namespace assumed for the precompiled reports.</param>
        public ReportLocator(Assembly assembly, string defaultNamespace)
        {
            this._assembly = assembly;
            this._defaultNamespace = defaultNamespace;
        }

        /// <summary>
        /// Gets a report instance from the precompiled report class.
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public object GetReport(string reportId)
        {
            // The loaded-assembly search matches reportId as a full type name, without the default
            // namespace. An id that needs the namespace prefix is therefore found only when an
            // explicit assembly is given.
            var findAssembly = this._assembly ?? GetAssemblyWithReport(reportId);

            // The namespaced name is tried first, then the bare id. Lookup ignores case and
            // returns null rather than throwing when nothing matches. For example, with namespace
            // "App.Reports" and id "Sales", "App.Reports.Sales" is tried before "Sales".
            var reportType = findAssembly?.GetType(this._defaultNamespace + "." + reportId, false, true);
            if (reportType == null)
                reportType = findAssembly?.GetType(reportId, false, true);
            if (reportType == null)
                return null;
            // The type needs a public parameterless constructor, and it must derive from
            // SectionReport or the cast throws.
            var report = (SectionReport)Activator.CreateInstance(reportType);
            // The locator is cached here so a following GetResourceLocator call for the same id
            // does not create a second instance.
            this._cache = (reportId, report.ResourceLocator);
            return report;
        }

        /// <summary>
        /// Gets a ResourceLocator for the specified report. Internal use only.
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public ResourceLocator GetResourceLocator(string reportId)
        {
            // The tuple is copied once so the id check and the returned locator come from the same
            // cached pair.
            var cache = this._cache;
            // On a cache miss a new report is created, which also replaces the cache. Before any
            // report is created, a null id matches the initial (null, null) entry and returns
            // null.
            return cache.Item1 == reportId ? cache.Item2 : ((SectionReport)this.GetReport(reportId))?.ResourceLocator;
        }

        /// <summary>
        /// In the case of a null assembly for the assembly, efforts to find instances of assemblies use GetAssemblies.
        /// </summary>
        /// <param name="reportName"></param>
        /// <returns></returns>
        private static Assembly GetAssemblyWithReport(string reportName)
        {
            // Returns the first match in load order, or null when no loaded assembly has the type.
            // The name comparison ignores case.
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType(reportName, false, true) != null);
        }
    }
}
