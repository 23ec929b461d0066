/*
 * Writes a DataSourceDefinition into a Report by adding report parameters, one data source and one
 * dataset per definition, then filling each dataset's fields from its schema. ApplyToReport can
 * run this inside ComponentUpdate watchers on the report and its data source, parameter and
 * dataset collections. Nested datasets take their data source as an expression pointing at a
 * parent dataset field and get unique names. If a query or connect string is a non-constant
 * expression, it is evaluated against the definition's parameters for schema detection and then
 * put back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetUtils;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ReportBinder
    {
        /// <summary>
        /// A definition with no provider changes nothing. With transaction true (the default) the
        /// work goes through TransactionBind; with false, Bind runs with no watchers.
        /// </summary>
        public static void ApplyToReport(this DataSourceDefinition settings, Report report, bool transaction = true)
        {
            if (settings.DataSource == null)
            {
                return;
            }

            if (transaction)
            {
                TransactionBind(report, settings, Bind);
            }
            else
            {
                Bind(report, settings);
            }
        }

        /// <summary>
        /// All watchers are created before bind runs, and the finally block disposes them even if
        /// binding throws: parameters first, the report-wide watcher last.
        /// </summary>
        private static void TransactionBind(Report report, DataSourceDefinition settings, System.Action<Report, DataSourceDefinition> bind)
        {
            var reportAndReportItemsWatcher = new ComponentUpdate(report);
            var datasourcesWatcher = new ComponentUpdate(report, ReportExplorer2.DataSourcesDescriptor);
            var parametersWatcher = new ComponentUpdate(report, ReportExplorer2.ReportParametersDescriptor);
            var datasetsWatcher = new ComponentUpdate(report, ReportExplorer2.DataSetsDescriptor);
            try
            {
                // This extra data sources watcher covers only the bind call; the using declaration
                // disposes it before the finally block runs.
                using var allChangesWatcher = new ComponentUpdate(report, ReportExplorer2.DataSourcesDescriptor);
                bind(report, settings);
            }
            finally
            {
                parametersWatcher.Dispose();
                datasourcesWatcher.Dispose();
                datasetsWatcher.Dispose();
                reportAndReportItemsWatcher.Dispose();
            }
        }

        private static void Bind(Report report, DataSourceDefinition settings)
        {
            // CreateReportParameters is an iterator, so its ReportParameter objects are built only
            // when AddRange enumerates it here.
            var parameters = CreateReportParameters(settings);
            report.ReportParameters.AddRange(parameters);

            // Turns parameter references in each command text into expression values, using quote
            // encoding.
            IExpressionBuilder exp = new ParameterExpressionBuilder(settings.Parameters);
            var dataSource = CreateDataSource(report, settings);
            report.DataSources.Add(dataSource);

            var isNestedView = false;

            if (settings.DataSets != null)
            {
                // Existing dataset names are collected so nested names avoid them; each new name
                // is appended at the end of the loop.
                var dataSetNames = report.DataSets.Select(cp => cp.Name).ToList();

                foreach (var dataSet in settings.DataSets)
                {
                    // A dataset definition with a Parent is nested; this flag is set again for
                    // each definition.
                    isNestedView = dataSet.Parent != null;

                    // Nested datasets get a unique name, while top-level ones keep the name from
                    // their definition.
                    var ds = new DataSet
                    {
                        Query = new Query
                        {
                            DataSourceName = GetDataSource(dataSet, dataSource.Name),
                            CommandText = exp.BuildExpressionValue(dataSet.CommandText, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common.EncodingParameters.Quotes),
                            CommandType = dataSet.CommandType,
                            Timeout = 0
                        },
                        Name = isNestedView ? GetValidNestedDataSetName(dataSetNames, dataSet.DataSetName) : dataSet.DataSetName
                    };

                    // The final name is written back because later child definitions read
                    // Parent.DataSetName in GetDataSource, so a parent must come before its
                    // children in DataSets.
                    dataSet.DataSetName = ds.Name;
                    // Null QueryParameters are skipped; otherwise each one is copied into the new
                    // query.
                    dataSet.QueryParameters?.ForEach(para => ds.Query.QueryParameters.Add(para));

                    // Fields is enumerated without a null check, so each definition must supply a
                    // collection, even an empty one.
                    foreach (var field in dataSet.Fields)
                    {
                        ds.Fields.Add(new Field()
                        {
                            Name = field.Name,
                            DataField = field.DataField
                        });
                    }

                    // The dataset is added to the report and its name recorded before schema
                    // detection, which may add more fields to it.
                    report.DataSets.Add(ds);
                    dataSetNames.Add(ds.Name);
                    AddFieldsToDataSet(ds, dataSource, settings, report);
                }
            }
        }

        /// <summary>
        /// Generate a valid nested dataset name.
        /// </summary>
        /// <param name="dataSetNames">All names.</param>
        /// <param name="name">Old name.</param>
        /// <returns>The valid nested dataset name.</returns>
        private static string GetValidNestedDataSetName(List<string> dataSetNames, string name)
        {
            // Delegates to GetUniqueValidName with "DataSet" as the base name and the flag set to
            // true.
            return GetUniqueValidName(dataSetNames, name, "DataSet", true);
        }

        /// <summary>
        /// Creates a DataSource property expression value.
        /// </summary>
        /// <param name="dataSet">A dataset.</param>
        /// <param name="dataSourceName">A datasource name.</param>
        /// <returns>DataSource value.</returns>
        private static string GetDataSource(DataSetDefinition dataSet, string dataSourceName)
        {
            // A top-level dataset uses the report's data source directly.
            if (dataSet.Parent == null)
            {
                return dataSourceName;
            }

            // For example, parent "Orders" and ParentFieldName "Items" give
            // "$dataset:Orders/Items".
            return $"$dataset:{dataSet.Parent.DataSetName}/{dataSet.ParentFieldName}";
        }

        private static void AddFieldsToDataSet(IDataSet dataSet, DataSource dataSource, DataSourceDefinition settings, Report report)
        {
            // Because && binds tighter than ||, this branch runs when either the query or the
            // connect string is a non-constant, non-empty expression.
            if (dataSet.Query.CommandText.IsExpression && !dataSet.Query.CommandText.IsConstant &&
                !dataSet.Query.CommandText.IsEmptyString ||
                dataSource.ConnectionProperties.ConnectString.IsExpression &&
                !dataSource.ConnectionProperties.ConnectString.IsConstant &&
                !dataSource.ConnectionProperties.ConnectString.IsEmptyString)
            {
                // The original expressions are saved so they can be put back after detection.
                var connectionStringExpressionInfo = dataSource.ConnectionProperties.ConnectString;
                var queryExpressionInfo = dataSet.Query.CommandText;

                // 1) Evaluate external variables in connection string and query
                dataSource.ConnectionProperties.ConnectString =
                    ExpressionParameterBinder.EvaluateExpression(dataSource.ConnectionProperties.ConnectString, settings.Parameters);
                // Both values are replaced with their evaluation against settings.Parameters, so
                // schema detection sees concrete text.
                dataSet.Query.CommandText = ExpressionParameterBinder.EvaluateExpression(dataSet.Query.CommandText, settings.Parameters);

                // 2) Detect fields using calculated query expression
                AddFieldsInDataSetFromSchema(report.Site, dataSet, dataSource);

                // 3) Return back properties settings
                dataSource.ConnectionProperties.ConnectString = connectionStringExpressionInfo;
                // Putting the originals back keeps the expressions, not the evaluated values, in
                // the saved report.
                dataSet.Query.CommandText = queryExpressionInfo;
            }
            else
            {
                // Constant or empty values are used as they are for schema detection.
                AddFieldsInDataSetFromSchema(report.Site, dataSet, dataSource);
            }
        }

        private static DataSource CreateDataSource(Report report, DataSourceDefinition settings)
        {
            var dataSource = new DataSource { Name = ReportExplorer2.GetDefaultDataSourceName(report) };
            // A non-empty ConnectionName wins over ConnectionString and makes the type Shared. For
            // example, ConnectionName "Sales" stores "Sales" with type Shared, while an empty name
            // stores ConnectionString with type Normal.
            dataSource.ConnectionProperties.ConnectString = (ExpressionInfo)(!string.IsNullOrEmpty(settings.ConnectionName) ? settings.ConnectionName : settings.ConnectionString);
            dataSource.ConnectionProperties.ConnectStringType = string.IsNullOrEmpty(settings.ConnectionName) ? ConnectStringType.Normal : ConnectStringType.Shared;
            dataSource.ConnectionProperties.DataProvider = settings.DataSource.Provider;
            dataSource.ConnectionProperties.IntegratedSecurity = settings.IsIntegratedSecurity;

            return dataSource;
        }

        private static IEnumerable<ReportParameter> CreateReportParameters(DataSourceDefinition settings)
        {
            // Null Parameters produce an empty sequence.
            if (settings.Parameters != null)
            {
                foreach (var qrp in settings.Parameters)
                {
                    // Parameters with no name are skipped and never become report parameters.
                    if (string.IsNullOrEmpty(qrp.Name))
                    {
                        continue;
                    }

                    // Each parameter is nullable and prompts with its own name. It is hidden when
                    // its input source is Programmatic.
                    var rp = new ReportParameter
                    {
                        Name = qrp.Name,
                        Nullable = true,
                        DataType = qrp.DataType,
                        Hidden = qrp.InputSource == InputSource.Programmatic,
                        DefaultValue = new DefaultValue(),
                        Prompt = (ExpressionInfo)qrp.Name,
                        DateOnly = false
                    };
                    // Only string parameters also accept blank values.
                    if (rp.DataType == ReportParameterDataType.String)
                    {
                        rp.AllowBlank = true;
                    }
                    // TestingValue becomes the parameter's single default value.
                    rp.DefaultValue.Values.Add((ExpressionInfo)qrp.TestingValue);
                    yield return rp;
                }
            }
        }
    }
}
