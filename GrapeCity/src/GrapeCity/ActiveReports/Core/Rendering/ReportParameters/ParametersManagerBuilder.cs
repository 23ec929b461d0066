/*
 * Builds the object that manages a page report's parameters, wiring an expression context, a
 * function that fetches dataset records, and a per-parameter value resolver. CreateForReport looks
 * up a ResourceLocator and hands off to CreateForReportWithCtx. CreateForReportWithCtx builds an
 * evaluation context whose Parameters global is created lazily from the manager, adapts the
 * optional data settings, and calls CreateParametersManager. CreateParametersManager turns each
 * report parameter into a Parameter and links their dependencies. Once the manager exists it is
 * stored where the lazy Parameters global can reach it, and only then are values validated and
 * resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
    using IDataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory;
    using LocateDataSourceArgs = GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs;
    using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
    /// <summary>
    /// Parameters manager builder.
    /// </summary>
    public static class ParametersManagerBuilder
    {
        /// <summary>
        /// Creates parameters manager for report.
        /// </summary>
        /// <param name="report">The PageReport object.</param>
        /// <param name="skipValidValuesCheck">Skip ValidValues check.</param>
        public static ReportParametersManager CreateForReport(Report report, DataTreeBuilderConfig dataConfig, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext, bool skipValidValuesCheck = false)
        {
            // If the report has no site, or the site offers no ResourceLocator, a null locator is
            // passed on; the evaluation context is discarded and only the manager is returned.
            return CreateForReportWithCtx(report, report.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator, dataConfig, customContext, skipValidValuesCheck).Item1;
        }

        internal static (ReportParametersManager, IEvaluationContext) CreateForReportWithCtx(Report report, ResourceLocator rl, DataTreeBuilderConfig dataConfig, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext, bool skipValidValuesCheck = false)
        {
            // With no information service available, a new ReportInformationService built from an
            // empty string and the report's name is used instead.
            var reportInfo = report.Site?.GetService(typeof(IReportInformationService)) as IReportInformationService;
            // A one-slot array lets the lazy factory below read a manager that does not exist yet;
            // the slot is filled only after CreateParametersManager returns.
            var managerKeeper = new ReportParametersManager[1];
            // PublicationOnly lets concurrent threads each run the factory, with one result kept;
            // the factory wraps the current Parameters collection of the manager held in the slot.
            IEvaluationContext evalCtx = ExpressionContextBuilder.Build(report, new System.Lazy<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters>(() =>
            {
                return new GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters(managerKeeper[0].Parameters);
            }, System.Threading.LazyThreadSafetyMode.PublicationOnly), rl, reportInfo ?? new ReportInformationService("", report.Name), customContext);
            Report report2 = report;
            ResourceLocator resourceLocator = rl;
            IEvaluationContext exprCtx = evalCtx;
            Report report3 = report;
            ResourceLocator rl2 = rl;
            // Each call returns the same evalCtx built above, so record fetching evaluates
            // expressions against the context that holds the lazy Parameters global.
            System.Func<IEvaluationContext> getExprCtx = () => evalCtx;
            IDataProvidersFactory dataProviders;
            // With no dataConfig, the data provider factory, the connection locator and the
            // credential resolver all stay null.
            if (dataConfig == null)
            {
                dataProviders = null;
            }
            else
            {
                dataProviders = dataConfig.DataProviders;
            }
            IDataProvidersFactory dataProvidersFactory = dataProviders;
            System.Func<LocateDataSourceArgs, object> locateConnection;
            if (dataConfig == null)
            {
                locateConnection = null;
            }
            else
            {
                System.Func<LocateDataSourceArgs, object> locateDataSource = dataConfig.LocateDataSource;
                // The caller's locator gets the report as well as the dataset and filters, so it
                // is wrapped: the data processor's arguments are handed on with the report added.
                locateConnection = ((locateDataSource == null) ? null : locateDataSource.Convert(delegate (System.Func<LocateDataSourceArgs, object> locateFn)
                {
                    System.Func<LocateDataSourceArgs, object> locateFn2 = locateFn;
                    return new System.Func<LocateDataSourceArgs, object>(delegate (LocateDataSourceArgs args)
                    {
                        return locateFn2(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name));
                    });
                }));
            }
            System.Func<DataSource, LoginPasswordCredentials> resolveCredentials;
            if (dataConfig == null)
            {
                resolveCredentials = null;
            }
            else
            {
                GrapeCity.ActiveReports.Rendering.ResolveCredentials resolveCredentials2 = dataConfig.ResolveCredentials;
                // The configured resolver takes a data source and a report name, while the
                // record-set function supplies only the data source, so the report's name is bound
                // in here.
                resolveCredentials = ((resolveCredentials2 == null) ? null : resolveCredentials2.Convert(delegate (GrapeCity.ActiveReports.Rendering.ResolveCredentials cred)
                {
                    GrapeCity.ActiveReports.Rendering.ResolveCredentials resolveCredentialsFn = cred;
                    return new System.Func<DataSource, LoginPasswordCredentials>(delegate (DataSource ds)
                    {
                        return resolveCredentialsFn(ds, report.Name);
                    });
                }));
            }
            // skipValidValuesCheck is passed into the parameter named skipOnlyArrayCheck and from
            // there to every Parameter created.
            ReportParametersManager reportParametersManager = CreateParametersManager(report2, resourceLocator, exprCtx, EngineDataProcessor.CreateGetRecordSetFn(report3, rl2, getExprCtx, dataProvidersFactory, locateConnection, resolveCredentials), skipValidValuesCheck);
            // This must come before ValidateAndResolveValues, because resolving values can
            // evaluate expressions that read the lazy Parameters global, which dereferences this
            // slot.
            managerKeeper[0] = reportParametersManager;
            reportParametersManager.ValidateAndResolveValues();
            return (reportParametersManager, evalCtx);
        }

        /// <summary>
        /// Builds name lookups for datasets and data sources, creates one Parameter per report
        /// parameter with its prompt already evaluated, then links dependencies, marks parameters
        /// used by queries, and checks for cycles. ToDictionary throws if two datasets or two data
        /// sources share a name.
        /// </summary>
        internal static ReportParametersManager CreateParametersManager(Report report, ResourceLocator resourceLocator, IExpressionContext exprCtx, System.Func<IDataSet, System.Collections.Generic.IEnumerable<Record>> getRecordSetFn, bool skipOnlyArrayCheck = false)
        {
            var dataSets = report.DataSets.ToDictionary(dataSet => dataSet.Name, dataSet => dataSet);

            // Dataset names must resolve: an empty name, an unknown name or a nested dataset each
            // throws. A shared dataset is resolved through the resource locator rather than
            // returned as declared.
            System.Func<string, IDataSet> resolveDataSet = dataSetName =>
            {
                if (string.IsNullOrEmpty(dataSetName))
                {
                    throw DataBuilderException.DataSetNotSpecified();
                }
                if (!dataSets.TryGetValue(dataSetName, out IDataSet val))
                {
                    throw DataBuilderException.DataSetNotFound(dataSetName);
                }
                if (GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions.IsNested(val))
                {
                    throw new System.NotSupportedException(GrapeCity.ActiveReports.Rendering.Properties.Resources.ParameterValuesCannotUseNestedDataSets);
                }
                if (val.SharedDataSet != null)
                {
                    return SharedDataSetResolver.ResolveSharedDataSet(val, resourceLocator);
                }
                return val;
            };

            var dataSources = report.DataSources.ToDictionary(dataSource => dataSource.Name, dataSource => dataSource);

            // Unlike dataset lookup, an empty data source name yields null instead of an error,
            // while an unknown non-empty name still throws.
            System.Func<string, DataSource> resolveDataSource = ds =>
            {
                if (string.IsNullOrEmpty(ds))
                {
                    return null;
                }
                if (!dataSources.TryGetValue(ds, out DataSource val))
                {
                    throw DataProcessingException.DataSourceNotFound(ds);
                }
                return val;
            };

            System.Func<ExpressionInfo, object> evalFn = expression => ReportEval.Evaluate(expression, exprCtx);

            // The resolver gets expression evaluation, record fetching and dataset lookup; each
            // Parameter keeps this action and uses it to load its default and valid values.
            System.Action<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter> resolveFn = ParameterValueResolver.ResolveParameterValuesFn(evalFn, getRecordSetFn, delegate(string dataSetName)
            {
                return resolveDataSet(dataSetName) as IDataSet;
            });

            var parameters = new ParameterCollection();
            foreach (GrapeCity.ActiveReports.PageReportModel.ReportParameter reportParameter in report.ReportParameters)
            {
                string evaluatedPrompt = EvaluatePrompt(report, reportParameter.Name, reportParameter.Prompt, exprCtx);
                parameters.Add(new Parameter(reportParameter, resolveFn, evaluatedPrompt, skipOnlyArrayCheck));
            }
            // Dependencies are computed only after every parameter is in the collection, so a
            // parameter can depend on one declared after it.
            ParameterDependencies.SetParameterDependencies(parameters, resolveDataSet, resolveDataSource);
            // Every dataset's query parameters are collected into one sequence; a dataset with no
            // query, or with no query parameters, contributes nothing.
            ParameterDependencies.MarkQueryParameters(parameters, report.DataSets.SelectMany(dataSet => dataSet.Query?.QueryParameters ?? Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.QueryParameter>()));
            ParameterDependencies.CheckOnCyclicParameters(parameters);
            return new ReportParametersManager(parameters, getRecordSetFn, resolveDataSet);
        }

        /// <summary>
        /// The localized lookup key is the parameter name plus ".Prompt", for example
        /// "Region.Prompt". A null or empty expression gives an empty string, while an expression
        /// that evaluates to null gives null.
        /// </summary>
        private static string EvaluatePrompt(Report report, string parameterName, ExpressionInfo prompt, IExpressionContext exprCtx)
        {
            ExpressionInfo expressionInfo = RomUtils.GetLocalizedValue(report, parameterName + ".Prompt", prompt, ExpressionInfo.FromString);
            if (!expressionInfo.IsNullOrEmpty())
            {
                return expressionInfo.Evaluate(exprCtx)?.ToString();
            }
            return string.Empty;
        }
    }
}
