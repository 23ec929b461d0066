/*
 * Combines a report store and a resource provider into one object that serves as the designer
 * backend API. Every report call is forwarded unchanged to the store, and every resource call to
 * the provider. Both collaborators are required at construction. The configuration provider,
 * data-source locator and settings are plain settable properties that start null;
 * DataSourceContext.Create reads them later.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ReportDesignerBackend : IReportDesignerBackendApi, IReportStore, IResourceRepositoryProvider
    {
        private readonly IReportStore _reportStore;
        private readonly IResourceRepositoryProvider _resourceRepositoryProvider;

        public ReportDesignerBackend(IReportStore reportStore, IResourceRepositoryProvider resourceRepositoryProvider)
        {
            // Checking here reports a missing store or provider when the backend is built rather
            // than on the first forwarded call. Both checks throw a plain Exception, not
            // ArgumentNullException.
            _reportStore = reportStore ?? throw new Exception("ReportStore is not specified");
            _resourceRepositoryProvider = resourceRepositoryProvider ??
                                          throw new Exception("Resource provider is not specified");
        }

        public ReportDescriptor GetReportDescriptor(string reportId)
        {
            return _reportStore.GetReportDescriptor(reportId);
        }

        public Stream LoadReport(string reportId)
        {
            return _reportStore.LoadReport(reportId);
        }

        /// <summary>
        /// SaveSettings.None applies when callers omit the settings, and the store's returned
        /// string is passed back as is.
        /// </summary>
        public string SaveReport(ReportType reportType, string reportId, Stream reportData,
            SaveSettings settings = SaveSettings.None)
        {
            return _reportStore.SaveReport(reportType, reportId, reportData, settings);
        }

        public string UpdateReport(ReportType reportType, string reportId, Stream reportData)
        {
            return _reportStore.UpdateReport(reportType, reportId, reportData);
        }

        public GrapeCity.ActiveReports.Web.Designer.ReportInfo[] ListReports()
        {
            return _reportStore.ListReports();
        }

        public void DeleteReport(string reportId)
        {
            _reportStore.DeleteReport(reportId);
        }

        public Stream GetResource(ResourceInfo resource)
        {
            return _resourceRepositoryProvider.GetResource(resource);
        }

        public ResourceDescriptor[] ListResources(ResourceType resourceType)
        {
            return _resourceRepositoryProvider.ListResources(resourceType);
        }

        public ResourceDescriptor[] DescribeResources(ResourceInfo[] resources)
        {
            return _resourceRepositoryProvider.DescribeResources(resources);
        }

        /// <summary>
        /// These stay null unless assigned. DataSourceContext.Create hands ConfigurationProvider to
        /// ReportingConfiguration and LocateDataSource to the data-source context, and reads
        /// Settings only through null-conditional access.
        /// </summary>
        public GrapeCity.ActiveReports.Configuration.IConfigurationProvider ConfigurationProvider { get; set; }
        public Func<object> LocateDataSource { get; set; }
        public ReportDesignerSettings Settings { get; set; }
    }
}
