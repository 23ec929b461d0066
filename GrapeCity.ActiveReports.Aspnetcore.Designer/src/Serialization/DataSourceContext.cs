/*
 * Gathers what the designer's data features need into one object that is read-only after
 * construction: report and resource stores, a data-provider factory, a data-source locator and two
 * switches. Provider entries come from two sources. Those passed in the designer settings come
 * first, then those from the reporting configuration, and the merged collection seeds the factory.
 */
using System;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    // The configuration's provider entries (the Aspnetcore.Designer namespace holds the obsolete ones of that name).
    using DataProviderInfo = GrapeCity.ActiveReports.Configuration.DataProviderInfo;

    internal class DataSourceContext
    {
        internal readonly IDataProvidersFactory dataProvidersFactory;
        internal readonly Func<object> locateDataSource;
        internal readonly IReportStorage reportStoreAdapter;
        internal readonly IResourceProvider resourceAdapter;
        internal readonly bool allowCustomData;
        internal readonly bool enabledDataApi;

        internal DataSourceContext(
            IReportStorage reportStore,
            IResourceProvider resourceStore,
            Web.Designer.DataProviderInfo[] dataProviders,
            IConfigurationProvider configurationProvider,
            Func<object> locateDataSource,
            bool usePageScopedDataSourceProviders,
            bool useDataApi)
        {
            // Neither source is filtered against the other, so if both list the same invariant
            // name, both entries are kept, with the settings entry first.
            var collection = GetDataProviders(new ReportingConfiguration(configurationProvider), dataProviders);
            reportStoreAdapter = reportStore;
            resourceAdapter = resourceStore;
            dataProvidersFactory = new CustomDataProvidersFactory(collection);
            this.locateDataSource = locateDataSource;
            allowCustomData = usePageScopedDataSourceProviders;
            enabledDataApi = useDataApi;
        }

        private static Collection<DataProviderInfo> GetDataProviders(
            IConfigurationManager configManager,
            Web.Designer.DataProviderInfo[] dataProviders)
        {
            var collection = new Collection<DataProviderInfo>();
            if (dataProviders != null)
                foreach (var dataProvider in dataProviders)
                    collection.Add(new DataProviderInfo(dataProvider.InvariantName, dataProvider.AssemblyQualifiedName, dataProvider.AdapterAssemblyQualifiedName));
            // Configured entries with no assembly-qualified name are dropped; settings entries are
            // added without that check.
            foreach (var dataProvider in configManager.DataProviders)
                if (dataProvider.AssemblyQualifiedName != null) collection.Add(dataProvider);
            return collection;
        }

        internal static DataSourceContext Create(
            IReportDesignerBackendApi api)
        {
            var resourceStore = new ResourceService(api);
            // The API object is passed as both arguments of the report service and to the resource
            // service. Page-scoped providers are always allowed, and the data API counts as
            // enabled when Settings is null.
            return new DataSourceContext(new ReportDesignService(api, api), resourceStore,
                api.Settings?.DataProviders, api.ConfigurationProvider, api.LocateDataSource, true,
                api.Settings?.EnabledDataApi ?? true);
        }
    }
}
