/*
 * Extension methods that make sure a designer service container holds the data access and
 * configuration services the report designers depend on. Each service is handed to EnsureService
 * as a factory delegate. Most of these factories capture the container itself, so the services
 * they create can resolve further services from it.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.ArDesigner;
using DesignerConfiguration = GrapeCity.ActiveReports.Design.Configuration;
using ReportingConfiguration = GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Tools;
using LazyDataProvidersFactory = GrapeCity.ActiveReports.Design.Win.Internal.LazyDataProvidersFactory;
using SchemaProvider = GrapeCity.ActiveReports.Design.Win.Internal.SchemaProvider;
using DataSourceSchemaRouter = GrapeCity.ActiveReports.Design.Win.Internal.DataSourceSchemaRouter;
using ReportData = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Services
{
    /// <summary>
    /// Hidden from IntelliSense even though the class is public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DesignerServices
    {
        public static void EnsureDataServices(this IServiceContainer serviceContainer)
        {
            // The data providers factory is wrapped lazily, so provider configuration is read on
            // its first use and not here.
            serviceContainer.EnsureService<IDataProvidersFactory>(() => LazyDataProvidersFactory.Create(serviceContainer));
            // The schema provider is the data source schema router, as the designer loaders register it.
            serviceContainer.EnsureService<SchemaProvider>(() => new DataSourceSchemaRouter(serviceContainer));
            // The connection, schema and validation services, under the names the data binding wizards read them.
            serviceContainer.EnsureService<ReportData.IConnectionProvider>(() => new ReportData.DataSourceSchemaProvider.ConnectionProvider(serviceContainer));
            serviceContainer.EnsureService<ReportData.IDataSourceSchemaProvider>(() => new ReportData.DataSourceSchemaProvider.DataSourceSchemaProvider(serviceContainer));
            serviceContainer.EnsureService<ReportData.IDataSourceManager>(() => ReportData.DataSourceSchemaProvider.DataSourceManager.Create(serviceContainer));
        }

        public static void EnsureConfigServices(this IServiceContainer serviceContainer)
        {
            // The configuration manager and provider are resolved right away from the process-wide
            // GlobalServices, so the delegates below only hand back these instances. The design
            // configuration, by contrast, is fetched inside its own delegate.
            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
            // Falls back to a new DefaultConfigurationProvider when GlobalServices has none
            // registered.
            var configurationProvider = GlobalServices.Instance.GetService(typeof(ReportingConfiguration.IConfigurationProvider)) as ReportingConfiguration.IConfigurationProvider ?? new ReportingConfiguration.DefaultConfigurationProvider();
            serviceContainer.EnsureService<ReportingConfiguration.IConfigurationProvider>(() => configurationProvider);
            serviceContainer.EnsureService<ReportingConfiguration.IConfigurationManager>(() => configurationManager);
            serviceContainer.EnsureService<DesignerConfiguration.IDesignConfiguration>(() => GlobalServices.Instance.EnsureDesignConfiguration());
        }
    }
}
