/*
 * Builds, for each data set in a report, the list of fields the wizard can offer. It resolves a
 * data set's data source, credentials and live schema through designer services. Schema columns
 * are kept only when a data set field maps to them, and the data set's own fields are added when
 * their names are missing. Results are keyed by DataSetDescriptor, and GetExistingCacheDataSets
 * can then narrow them to the data sets already held in an AI data regions cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools
{
    internal static class DataSetFieldsMapProvider
    {
        /// <summary>
        /// Tries the service provider directly first, then falls back to a dependency container it
        /// exposes. Returns null when neither yields T, including when the container throws
        /// InvalidOperationException for an unregistered type.
        /// </summary>
        private static T? LookupService<T>(IServiceProvider serviceProvider)
            where T : class
        {
            if (serviceProvider.GetService(typeof(T)) is T service)
            {
                return service;
            }

            if (serviceProvider.GetService(typeof(IDIContainer)) is IDIContainer container)
            {
                try
                {
                    return container.GetRequiredService<T>();
                }
                catch(InvalidOperationException)
                {
                    return null;
                }
                
            }

            return null;

        }
        /// <summary>
        /// Returns an empty map, not null, when the data source manager, the schema provider or the
        /// data set list is unavailable. Nested data sets, and data sets whose data source cannot
        /// be found, are left out of the result.
        /// </summary>
        internal static Dictionary<DataSetDescriptor, ISchemaField[]> GetDataSetFieldsMap(IEnumerable<IDataSet> dataSets, IServiceProvider serviceProvider, Report report)
        {
            var designerService = serviceProvider.FindService<IARDesignerService>();
            var dataSourceManager = designerService?.DesignerHost?.FindService<IDataSourceManager>();
            var dataSourceSchemaProvider = designerService?.DesignerHost?.FindService<IDataSourceSchemaProvider>();

            var retVal = new Dictionary<DataSetDescriptor, ISchemaField[]>();

            if (dataSourceManager == null || dataSets == null || dataSourceSchemaProvider == null)
            {
                return retVal;
            }

            // Maps every report data set name to its data source. Nested data sets go through
            // their root data set's source. ToDictionary throws if two report data sets share a
            // name.
            var dataSources = report.DataSets.ToDictionary(
                ds => ds.Name,
                ds => report.DataSources.FirstOrDefault(s => s.Name.Equals(GetDataSourceName(report?.DataSets, ds))));
            // Remembers data sources whose credentials failed to resolve, so that later data sets
            // on the same source are skipped without asking again.
            var invalidDataSources = new HashSet<DataSource>();

            foreach (var ds in dataSets)
            {
                if (ds.IsNested() || !dataSources.TryGetValue(ds.Name, out var dataSource) || dataSource == null)
                {
                    continue;
                }

                var fields = new List<ISchemaField>();
                
                // For these two providers the field list starts empty and is filled only from the
                // data set's declared fields.
                if (dataSource.ConnectionProperties?.DataProvider is "OBJECT" or "DATASET")
                {
                    // Object data-source doesn't have physical schema information,
                    // so use just calculated fields.
                    AddCalculatedFields(fields, ds.Fields);
                }
                else
                {
                    if (invalidDataSources.Contains(dataSource)) continue;
                    
                    var credentialsService = LookupService<ICredentialsService>(serviceProvider);
                    Credentials credentials;
                    try
                    {
                        // With no credentials service, default credentials are passed to the
                        // schema query.
                        credentials = credentialsService?.ResolveCredentials(dataSource, null, dataSourceManager) ??
                                      default;
                    }
                    catch (CredentialsResolverException)
                    {
                        invalidDataSources.Add(dataSource);
                        continue;
                    }

                    ISchemaView? schemaView = null;
                    try
                    {
                        // A DataSourceException here drops only this data set. The loop then moves
                        // on to the next one.
                        schemaView = dataSourceSchemaProvider.GetSchema(dataSources[ds.Name], ds.Query, credentials);
                    }
                    catch (DataSourceException exception)
                    {
                        string.Format(
                            CommonResources.ErrorRetrievingSchemaMessage,
                            exception.Message);

                        continue;
                    }

                    // filtering fields and fill out fields
                    fields = FilterRemovedFields(schemaView?.Fields.ToList(), ds.Fields);
                    AddCalculatedFields(fields, ds.Fields);
                }

                // The key uses the data set's own query data source name, not the root data set's
                // name used for the lookup above.
                var dataSetDescriptor = new DataSetDescriptor(ds.Name, ds.Query.DataSourceName);
                retVal.Add(dataSetDescriptor, fields?.ToArray() ?? Array.Empty<ISchemaField>());
            }

            return retVal;
        }

        /// <summary>
        /// Keeps only the entries whose data set and data source names the cache reports as
        /// present. It returns a new empty dictionary when the cache is null or nothing matches.
        /// </summary>
        internal static Dictionary<DataSetDescriptor, ISchemaField[]> GetExistingCacheDataSets(Dictionary<DataSetDescriptor, ISchemaField[]> dataSets, IAIDataRegionsCache? aiDataRegionsCache)
        {
            if (aiDataRegionsCache == null)
            {
                return new Dictionary<DataSetDescriptor, ISchemaField[]>();
            }

            var enumerable = dataSets.Where(x =>
                aiDataRegionsCache.Contains(x.Key.DataSetName, x.Key.DataSourceName));
            return !enumerable.Any() ? 
                new Dictionary<DataSetDescriptor, ISchemaField[]>() : 
                enumerable.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// As a record it compares by value, so two descriptors with the same names find the same
        /// dictionary entry.
        /// </summary>
        internal record DataSetDescriptor(string DataSetName, string DataSourceName);

        /// <summary>
        /// Drops schema columns that no data set field maps to by DataField, matched
        /// case-insensitively. It walks backwards so RemoveAt does not shift unvisited items. When
        /// the mapped field has a different Name, the column is replaced by a field built from the
        /// data set field with the column's data type. Example: a column "cust_id" mapped by field
        /// CustomerId becomes CustomerId.
        /// </summary>
        private static List<ISchemaField>? FilterRemovedFields(IEnumerable<ISchemaField>? schemaFields, IEnumerable<Field> dataSetFields)
        {
            if (schemaFields == null)
                return null;
            var retval = schemaFields.ToList();
            for (var i = retval.Count - 1; i >= 0; i--)
            {
                var field = retval[i];
                var filterField = dataSetFields.FirstOrDefault(f => field.Name.Equals(f.DataField, StringComparison.InvariantCultureIgnoreCase));
                if (filterField == null)
                {
                    retval.RemoveAt(i);
                    continue;
                }
                if(!filterField.Name.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase))
                    retval[i] = DataSourceHelper.ConvertToSchemaField(filterField, field.DataType);
            }
            return retval;
        }

        /// <summary>
        /// Appends each data set field whose Name is not already in the list, ignoring case.
        /// Afterwards it removes every field typed as IDataReader, whether it came from the schema
        /// or was added here.
        /// </summary>
        private static void AddCalculatedFields(List<ISchemaField>? fields, IEnumerable<Field> dataSetFields)
        {
            if (fields == null) return;
            
            foreach (var field in dataSetFields)
            {
                if (!fields.Any(f => f.Name.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    fields.Add(DataSourceHelper.ConvertToSchemaField(field));
                }
            }

            fields.RemoveAll(x=>x.DataType == typeof(System.Data.IDataReader));
        }

        /// <summary>
        /// Falls back to the data set itself when no root data set is found.
        /// </summary>
        private static string GetDataSourceName(IEnumerable<IDataSet> dataSets, IDataSet dataSet)
        {
            return (DataSetUtils.FindRootDataSet(dataSet, dataSets) ?? dataSet).Query.DataSourceName;
        }
    }
}
