/*
 * Builds, for each top-level data set, the schema fields a designer can offer, keyed by data set
 * name and data source name. GetDataSetFieldsMap finds the designer services, matches each data
 * set to the data source of its root data set, resolves credentials and asks the provider for the
 * query's schema. FilterRemovedFields then keeps only columns the data set declares, and
 * AddCalculatedFields appends the declared fields still missing. GetExistingCacheDataSets narrows
 * a finished map to the entries a cache already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using AiDataRegionsCache = global::GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches.IAIDataRegionsCache;
    using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
    internal static class DataSetFieldMapper
    {
        /// <summary>
        /// Asks the provider for T directly, then falls back to the IDIContainer it exposes; null
        /// means neither source could supply it, because GetRequiredService throwing
        /// InvalidOperationException is treated as absence.
        /// </summary>
        private static T? LookupService<T>(IServiceProvider serviceProvider) where T : class
        {
            if (serviceProvider.GetService(typeof(T)) is T directService)
                return directService;

            if (serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Tools.IDIContainer)) is not GrapeCity.ActiveReports.Design.Tools.IDIContainer container)
                return null;

            try
            {
                return container.GetRequiredService<T>();
            }
            catch (InvalidOperationException) { return null; }
        }

        internal static Dictionary<DataSetDescriptor, ISchemaField[]> GetDataSetFieldsMap(IEnumerable<IDataSet> dataSets, IServiceProvider serviceProvider, Report report)
        {
            var designerService = serviceProvider.FindService<IARDesignerService>();
            var designerServiceHost = designerService?.DesignerHost;
            var dataSourcesResolver = designerServiceHost?.FindService<IDataSourceSchemaProvider>();
            var dataProvidersResolver = designerServiceHost?.FindService<IDataSourceManager>();
            var result = new Dictionary<DataSetDescriptor, ISchemaField[]>();
            // Without either designer service or the data set list there is nothing to query, so
            // callers get an empty map rather than an exception.
            if (dataSourcesResolver == null || dataSets == null || dataProvidersResolver == null)
                return result;
            // Keyed by data set name, so duplicate names in report.DataSets make ToDictionary
            // throw; each value is the source named by the root data set, so nested sets share
            // their master's source.
            var dataSources = report.DataSets.ToDictionary(ds => ds.Name, ds => report.DataSources.FirstOrDefault(s => s.Name.Equals(GetDataSourceName(report?.DataSets, ds))));
            // Remembers sources whose credentials could not be resolved, so later data sets on the
            // same source are skipped without asking again.
            var dataSourcesWithoutConnectionStrings = new HashSet<DataSource>();
            foreach (var dataSet in dataSets)
            {
                if (dataSet.IsNested() ||
                    !dataSources.TryGetValue(dataSet.Name, out var dataSource))
                {
                    continue;
                }

                List<ISchemaField>? schemaFields;
                var datasetProvider = dataSource.ConnectionProperties?.DataProvider;
                // These providers are not queried for a schema; the list starts empty and is
                // filled only from the data set's declared fields in AddCalculatedFields.
                if (datasetProvider is "OBJECT" or "DATASET")
                {
                    schemaFields = new();
                }
                else
                {
                    if (dataSourcesWithoutConnectionStrings.Contains(dataSource))
                        continue;

                    var dataSourceService = LookupService<CredentialsHelper.ICredentialsService>(serviceProvider);
                    CredentialsHelper.Credentials dataSourceConnection;
                    try
                    {
                        // With no credentials service registered, the default Credentials value is
                        // passed on to the schema provider.
                        dataSourceConnection = dataSourceService?.ResolveCredentials(dataSource, null, dataProvidersResolver) ?? default;
                    }
                    catch (CredentialsHelper.CredentialsResolverException)
                    {
                        dataSourcesWithoutConnectionStrings.Add(dataSource);
                        continue;
                    }

                    DataSchema2? schema = null;
                    try
                    {
                        schema = dataSourcesResolver.GetSchema(dataSources[dataSet.Name], dataSet.Query, dataSourceConnection);
                    }
                    catch (DataSourceException ex)
                    {
                        string.Format(CommonResources.ErrorRetrievingSchemaMessage, ex.Message);

                        // A schema failure skips only this data set and is not remembered, so the
                        // next data set on the same source is still tried.
                        continue;
                    }

                    // A null schema yields a null list, which AddCalculatedFields ignores and the
                    // Add below turns into an empty array.
                    schemaFields = FilterRemovedFields(schema?.Fields.ToList(), dataSet.Fields);
                }

                AddCalculatedFields(schemaFields, dataSet.Fields);
                // Uses the data set's own DataSourceName, not its root's; two data sets with the
                // same name and source make Add throw.
                var descriptor = new DataSetDescriptor(dataSet.Name, dataSet.Query!.DataSourceName);
                result.Add(descriptor, schemaFields?.ToArray() ?? Array.Empty<ISchemaField>());
            }

            return result;
        }

        /// <summary>
        /// Record value equality lets two descriptors built from the same names find the same
        /// dictionary entry.
        /// </summary>
        internal record DataSetDescriptor(string DataSetName, string DataSourceName);

        /// <summary>
        /// Returns a new dictionary holding the entries whose names the cache reports as present;
        /// it is empty when the cache is null or nothing matches.
        /// </summary>
        internal static Dictionary<DataSetDescriptor, ISchemaField[]> GetExistingCacheDataSets(
            Dictionary<DataSetDescriptor, ISchemaField[]> dataSets, AiDataRegionsCache? aiDataRegionsCache)
        {
            if (aiDataRegionsCache == null)
                return new Dictionary<DataSetDescriptor, ISchemaField[]>();

            var existingDataSetCaches =
                dataSets.Where(x => aiDataRegionsCache.Contains(x.Key.DataSetName, x.Key.DataSourceName));
            if (existingDataSetCaches.Count() <= 0)
                return new Dictionary<DataSetDescriptor, ISchemaField[]>();

            return existingDataSetCaches.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Matches schema columns to declared fields by DataField, ignoring case. Unmatched columns
        /// are dropped, and a column whose declared field has a different Name is replaced by that
        /// field converted with the column's data type. For example, column "cust_id" with declared
        /// field Name "CustomerId" and DataField "CUST_ID" is replaced, while a column no field
        /// maps is removed.
        /// </summary>
        private static List<ISchemaField>? FilterRemovedFields(IEnumerable<ISchemaField>? schemaFields, IEnumerable<Field> dataSetFields)
        {
            if (schemaFields == null)
                return null;

            var filteredFields = schemaFields.ToList();

            // Walking backwards keeps RemoveAt from shifting the positions of columns not yet
            // visited.
            for (int i = filteredFields.Count - 1; i >= 0; i--)
            {
                var schemaField = filteredFields[i];
                var dataSetField = dataSetFields.FirstOrDefault(f => schemaField.Name.Equals(f.DataField, StringComparison.InvariantCultureIgnoreCase));
                if (dataSetField == null)
                {
                    filteredFields.RemoveAt(i);
                }
                else if (!dataSetField.Name.Equals(schemaField.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    filteredFields[i] = dataSetField.ConvertToSchemaField(schemaField.DataType);
                }
            }

            return filteredFields;
        }

        /// <summary>
        /// Appends each declared field whose Name is not already present, ignoring case. For
        /// example, with [CustomerId] and declared [CustomerId, Total], only Total is added.
        /// Because the list grows during the loop, a repeated declared name is added only once.
        /// </summary>
        private static void AddCalculatedFields(List<ISchemaField>? fields, IEnumerable<Field> dataSetFields)
        {
            if (fields == null)
                return;

            foreach (var field in dataSetFields)
            {
                if (fields.Any(f => f.Name.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                fields.Add(field.ConvertToSchemaField());
            }

            // Entries typed as IDataReader are removed whether they came from the schema or from
            // declared fields.
            fields.RemoveAll(x => x.DataType == typeof(System.Data.IDataReader));
        }

        private static string? GetDataSourceName(IEnumerable<IDataSet>? dataSets, IDataSet dataSet)
        {
            // A null root means the data set is its own root, so its own query's source name is
            // used.
            var masterDataSet = DataSetUtils.FindRootDataSet(dataSet, dataSets);

            return (masterDataSet ?? dataSet).Query!.DataSourceName;
        }
    }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal
