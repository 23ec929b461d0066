/*
 * Builds, for each top-level data set of a page report, the list of schema fields the designer
 * should offer, keyed by data set name. GetDataSetFieldsMap finds each data set's data source and
 * gets credentials through a resolver located by LookupService. It then asks the designer's data
 * source service for the schema of the data set's query. The schema fields are reconciled with the
 * fields declared on the data set: FilterRemovedFields drops or renames schema fields, and
 * AddCalculatedFields appends declared fields the schema lacks.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using DesignersDataSet = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DataSetSchemaMapper
    {
        /// <summary>
        /// Asks the service provider first, then falls back to an IDIContainer from the same
        /// provider. Returns null when neither yields a T, including when the container throws
        /// InvalidOperationException for an unregistered service.
        /// </summary>
        private static T LookupService<T>(IServiceProvider serviceProvider) where T : class
        {
            T service = serviceProvider.GetService(typeof(T)) as T;
            if (service != null)
                return service;

            var container = serviceProvider.GetService(typeof(IDIContainer)) as IDIContainer;
            if (container == null)
                return default(T);

            try
            {
                return container.GetRequiredService<T>();
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns an empty map when the designer service, its data source service or the data set
        /// list is missing.
        /// </summary>
        internal static Dictionary<string, ISchemaField[]> GetDataSetFieldsMap(IEnumerable<IDataSet> localDataSets, IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            var ardDesignerService = serviceProvider.GetService<IARDesignerService>();
            var dataSourceService = ardDesignerService?.DesignerHost?.GetService<IDataSourceService>();

            var fieldsMap = new Dictionary<string, ISchemaField[]>();
            if (dataSourceService == null || localDataSets == null)
                return fieldsMap;

            // Maps every report data set name to the data source named by its root data set's
            // query, so nested data sets resolve to their parent's source; a name with no matching
            // data source maps to null.
            var dataSourceMap = report.DataSets.ToDictionary(d => d.Name,
                                                            s =>
                                                            {
                                                                var ds = s;
                                                                return report.DataSources.FirstOrDefault(t => t.Name.Equals(GetDataSourceName(report?.DataSets, ds)));
                                                            });
            // Holds data sources whose credentials could not be resolved, so later data sets on
            // the same source are skipped without calling the resolver again.
            var dataSourceWithErrors = new HashSet<DataSource>();
            foreach (var dataSet in localDataSets)
            {
                // Nested data sets get no entry in the map.
                if (dataSet.IsNested())
                    continue;

                if (!dataSourceMap.TryGetValue(dataSet.Name, out var dataSource) || dataSourceWithErrors.Contains(dataSource))
                    continue;

                var credentialResolver = LookupService<CredentialResolver>(serviceProvider);
                Credentials2? credentials;
                try
                {
                    // With no resolver, credentials stay null and GetValueOrDefault below passes a
                    // default Credentials2.
                    credentials = credentialResolver?.ResolveCredentials(dataSource, null, dataSourceService);
                }
                catch (MissingCredentialsException)
                {
                    dataSourceWithErrors.Add(dataSource);
                    continue;
                }

                var schema = dataSourceService.GetSchema(dataSourceMap[dataSet.Name], dataSet.Query, credentials.GetValueOrDefault());
                var dataFields = schema?.Fields.ToList();
                // if dataSet's query is bad, we won't get fields from GetSchema() - we must add fields manually
                // need to remove fields that are not in ReportDataSet
                var fields = FilterRemovedFields(dataFields, dataSet.Fields);
                AddCalculatedFields(fields, dataSet.Fields);
                // A null schema leaves fields null, so the data set maps to an empty array rather
                // than being left out of the map.
                fieldsMap.Add(dataSet.Name, fields?.ToArray() ?? Array.Empty<ISchemaField>());
            }

            return fieldsMap;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift elements still to be visited. A schema
        /// field is kept only if some declared field's DataField matches its name, ignoring case.
        /// When that declared field's Name differs, the entry is replaced by a field built from the
        /// declared field with the schema's data type. For example, schema field cust_id with a
        /// declared field whose Name is CustomerId and DataField is cust_id becomes CustomerId.
        /// Returns null for a null schema list.
        /// </summary>
        private static List<ISchemaField> FilterRemovedFields(IEnumerable<ISchemaField> dataFields, IEnumerable<Field> fields)
        {
            if (dataFields == null)
                return null;

            var filteredDataFields = dataFields.ToList();
            for (var i = filteredDataFields.Count - 1; i >= 0; --i)
            {
                var field = filteredDataFields[i];
                var findField = fields.FirstOrDefault(f => field.Name.Equals(f.DataField, StringComparison.InvariantCultureIgnoreCase));
                if (findField == null)
                    filteredDataFields.RemoveAt(i);
                else if (!findField.Name.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase))
                    filteredDataFields[i] = DataSourceManager.ConvertToSchemaField(findField, field.DataType);
            }

            return filteredDataFields;
        }

        /// <summary>
        /// Appends each declared field whose Name is not already present, ignoring case. It then
        /// drops every field typed as IDataReader, whether it came from the schema or was appended
        /// here.
        /// </summary>
        private static void AddCalculatedFields(List<ISchemaField> fields, IEnumerable<Field> ardDataItems)
        {
            if (fields == null)
                return;

            // update fields collection and add field data type
            foreach (var field in ardDataItems)
            {
                if (fields.Any(x => x.Name.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    continue;
                }
                fields.Add(DataSourceManager.ConvertToSchemaField(field));
            }

            fields.RemoveAll(f => f.DataType == typeof(System.Data.IDataReader));
        }

        /// <summary>
        /// Falls back to the data set itself when FindRootDataSet returns null, so a top-level data
        /// set names its own source.
        /// </summary>
        private static string GetDataSourceName(IEnumerable<IDataSet> dataSets, IDataSet dataSet)
        {
            var rootDataSet = DesignersDataSet.DataSetUtils.FindRootDataSet(dataSet, dataSets) ?? dataSet;
            return (rootDataSet).Query.DataSourceName;
        }
    }
}
