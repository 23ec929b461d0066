/*
 * Converts a section-report data source object into a page-report DataSource plus one DataSet, and
 * collects dataset fields from the data bindings of report controls. ImportDataSource creates an
 * ImportContext that holds the target names and an ImportResult. It then picks a handler by the
 * runtime type of the source. Each handler first calls set_data_source and then set_data_set. The
 * SQL-style handlers then run the query through QueryParameterBuilder, which reads the provider
 * just written and adds query parameters to the new dataset. A null source can instead produce a
 * stub JSON data source.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Field = GrapeCity.ActiveReports.PageReportModel.Field;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
    internal static class DataSourceConverter
    {
        /// <summary>
        /// These provider codes are written to ConnectionProperties.DataProvider, and
        /// QueryParameterBuilder compares that value with the literals "OLEDB", "ODBC" and "SQL",
        /// so the spellings have to stay the same.
        /// </summary>
        private const string JSON  = "JSON";
        private const string OLEDB = "OLEDB";
        private const string ODBC  = "ODBC";
        private const string SQL   = "SQL";
        private const string XML   = "XML";
        private const string CSV   = "CSV";

        /// <summary>
        /// Returns a result whose Source is named dataSourceName and whose DataSetModel is named
        /// dataSetName and points at that source. With a null source and createFallback false it
        /// returns null. For a source type it does not recognise, it logs a warning and returns a
        /// result with an unnamed Source and a null DataSetModel.
        /// </summary>
        internal static ImportResult ImportDataSource(object source, string dataSourceName, string dataSetName, bool createFallback = true)
        {
            if(source == null && !createFallback)
            {
                return null;
            }
            ImportContext context = new ImportContext(dataSourceName, dataSetName);
            // With createFallback true, a missing source still yields a usable stub data source
            // and dataset rather than null.
            if(source == null)
            {
                check_native(context);
                return context.Result;
            }
            // The type tests run in this fixed order and the first match wins; DbDataSource is the
            // general case and is tried last.
            OleDBDataSource oleDbSource = source as OleDBDataSource;
            if(oleDbSource != null)
            {
                check_ole(context, oleDbSource);
            }
            else
            {
                OdbcDataSource odbcSource = source as OdbcDataSource;
                if(odbcSource != null)
                {
                    check_odbc(context, odbcSource);
                }
                else
                {
                    SqlDBDataSource sqlSource = source as SqlDBDataSource;
                    if(sqlSource != null)
                    {
                        check_sql(context, sqlSource);
                    }
                    else
                    {
                        XMLDataSource xmlSource = source as XMLDataSource;
                        if(xmlSource != null)
                        {
                            check_xml(context, xmlSource);
                        }
                        else
                        {
                            CsvDataSource csvSource = source as CsvDataSource;
                            if(csvSource != null)
                            {
                                check_csv(context, csvSource);
                            }
                            else
                            {
                                JsonDataSource jsonSource = source as JsonDataSource;
                                if(jsonSource != null)
                                {
                                    check_json(context, jsonSource);
                                }
                                else
                                {
                                    DbDataSource dbSource = source as DbDataSource;
                                    if(dbSource != null)
                                    {
                                        check_db(context, dbSource);
                                    }
                                    else
                                    {
                                        Trace.TraceWarning(Strings.DataSourceNotSupported, source.GetType().ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return context.Result;
        }

        private static void check_native(ImportContext context)
        {
            // The stub is a JSON provider with inline data and schema, so the imported report has
            // a dataset that opens without any external connection.
            Trace.TraceWarning(Strings.FallbackToStubDataSet);
            //--using sample "json"        
            set_data_source(context, JSON, "jsondata={\"Test\":1};schemadata={\"$schema\":\"http://json-schema.org/draft-03/schema\",\"id\":\"TestJSON\",\"required\":false,\"type\":\"object\",\"properties\":{\"Test\":{\"id\":\"TestJSON/Test\",\"required\":false,\"type\":\"number\"}}}");
            set_data_set(context);
            // "$" selects the root of the inline JSON document.
            context.Result.DataSetModel.Query.CommandText = "$";
        }

        private static void check_ole(ImportContext context, OleDBDataSource dataSource)
        {
            // set_data_source must run before set_data_set, which copies Source.Name into the
            // dataset query, and both must run before placeholder replacement, which reads the
            // provider and adds parameters to DataSetModel.
            set_data_source(context, OLEDB, dataSource.ConnectionString);
            set_data_set(context);

            string s = dataSource.SQL;
            // Replaces the placeholders in s with "?" markers for OLE DB, then uses the rewritten
            // string as the command text.
            QueryParameterBuilder.ReplaceParameterPlaceholders(ref s, context.Result.Source, context.Result.DataSetModel);
            context.Result.DataSetModel.Query.CommandText = s;
        }

        private static void check_odbc(ImportContext context, OdbcDataSource dataSource)
        {
            set_data_source(context, ODBC, dataSource.ConnectionString);
            set_data_set(context);

            string s = dataSource.SQL;
            QueryParameterBuilder.ReplaceParameterPlaceholders(ref s, context.Result.Source, context.Result.DataSetModel);
            context.Result.DataSetModel.Query.CommandText = s;
        }

        private static void check_sql(ImportContext context, SqlDBDataSource dataSource)
        {
            set_data_source(context, SQL, dataSource.ConnectionString);
            set_data_set(context);

            string s = dataSource.SQL;
            QueryParameterBuilder.ReplaceParameterPlaceholders(ref s, context.Result.Source, context.Result.DataSetModel);
            context.Result.DataSetModel.Query.CommandText = s;
        }

        private static void check_xml(ImportContext context, XMLDataSource dataSource)
        {
            // The file location is wrapped in an "xmldoc=" connection string, and the recordset
            // pattern becomes the dataset query.
            set_data_source(context, XML, "xmldoc=" + dataSource.FileURL);
            set_data_set(context);
            context.Result.DataSetModel.Query.CommandText = dataSource.RecordsetPattern;
        }

        private static void check_csv(ImportContext context, CsvDataSource dataSource)
        {
            set_data_source(context, CSV, dataSource.ConnectionString);
            // No command text is set for CSV, so the dataset query text stays at its DataSet
            // default.
            set_data_set(context);
        }

        private static void check_json(ImportContext context, JsonDataSource dataSource)
        {
            set_data_source(context, JSON, dataSource.ConnectionString);
            set_data_set(context);
            context.Result.DataSetModel.Query.CommandText = dataSource.JsonPath;
        }

        private static void check_db(ImportContext context, DbDataSource dataSource)
        {
            // The provider name is used unchanged; QueryParameterBuilder rewrites placeholders
            // only for OLEDB, ODBC, SQL and SQLITE and only logs a warning for any other provider.
            set_data_source(context, dataSource.ProviderName, dataSource.ConnectionString);
            set_data_set(context);

            string s = dataSource.SQL;
            // Placeholder replacement adds query parameters to the dataset, and the command text
            // below is taken from the rewritten string.
            QueryParameterBuilder.ReplaceParameterPlaceholders(ref s, context.Result.Source, context.Result.DataSetModel);
            context.Result.DataSetModel.Query.CommandText = s;
        }

        private static void set_data_source(ImportContext context, string provider, string connectionString)
        {
            context.Result.Source.Name = context.DataSourceName;
            context.Result.Source.ConnectionProperties.DataProvider = provider;
            // A null connection string leaves ConnectString at the value a new DataSource has,
            // while an empty string is still converted.
            if(!ReferenceEquals(connectionString, null))
            {
                context.Result.Source.ConnectionProperties.ConnectString = ExpressionInfo.FromString(connectionString);
            }
        }

        /// <summary>
        /// Replaces any existing DataSetModel with a new dataset that refers to the source by name,
        /// so Source.Name has to be set first.
        /// </summary>
        private static void set_data_set(ImportContext context)
        {
            DataSet ds = new DataSet();
            ds.Name = context.DataSetName;
            ds.Query.DataSourceName = context.Result.Source.Name;
            context.Result.DataSetModel = ds;
        }

        /// <summary>
        /// Adds a dataset field for each field reference found in the controls' DataField
        /// expressions. Parameter references are skipped, and a name that is already in
        /// dataSet.Fields is not added twice. Each new field uses the reference as both its name
        /// and its data field, with an empty-string value expression.
        /// </summary>
        internal static void AddFieldsFromControls(DataSet dataSet, IEnumerable<GrapeCity.ActiveReports.SectionReportModel.ARControl> controls, bool lastFieldOnly)
        {
            foreach(var meta in controls)
            {
                if(string.IsNullOrEmpty(meta.DataField))
                {
                    continue;
                }
                string[] fs = StyleExpressionHelper.ExtractFieldReferences(meta.DataField);
                // When an expression yields several references, for example A and then B, only B
                // is kept if lastFieldOnly is set.
                if(lastFieldOnly && fs.Length > 0)
                {
                    // An empty array from ExtractFieldReferences is left as is.
                    fs = new string[] { fs.Last() };
                }
                foreach(string f in fs)
                {
                    if(!StyleExpressionHelper.IsParameterReference(f))
                    {
                        // The check runs over all current fields for each reference, which
                        // includes fields added earlier in this same loop, so a name used by two
                        // controls appears only once.
                        bool flag = dataSet.Fields.Any(t => t.Name == f);
                        if(!flag)
                        {
                            dataSet.Fields.Add(new Field(f, f, ExpressionInfo.EmptyString));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carries the requested names and the result being built from ImportDataSource through
        /// each handler; the names are fixed at construction.
        /// </summary>
        private sealed class ImportContext
        {
            internal string DataSourceName
            {
                get;
                private set;
            }
            internal string DataSetName
            {
                get;
                private set;
            }
            internal ImportResult Result
            {
                get;
                private set;
            }

            internal ImportContext(string dataSourceName, string dataSetName)
            {
                DataSetName = dataSetName;
                DataSourceName = dataSourceName;
                Result = new ImportResult();
            }
        }

        /// <summary>
        /// Source is created once in the constructor and keeps that instance; DataSetModel stays
        /// null until set_data_set assigns it.
        /// </summary>
        internal class ImportResult
        {
            internal DataSource Source
            {
                get;
                private set;
            }
            internal DataSet DataSetModel { get; set; }

            internal ImportResult()
            {
                Source = new DataSource();
            }
        }
    }
}
