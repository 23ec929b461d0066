/*
 * Assembles the parameters manager for a report. It builds an expression context, a
 * record-fetching function and a localization lookup, then wraps each report parameter in a
 * Parameter that shares one value-resolving delegate. Once every parameter exists, it wires up
 * their dependencies, marks those used by data set queries and checks for cycles. Only then is the
 * manager created. There is a circular need: the expression context must see the parameters, but
 * the manager holding them is built from that context. It is broken by a one-element holder read
 * through a Lazy, which is filled before values are resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Expressions;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
// ReSharper disable InconsistentNaming

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
    public static class ParametersManagerBuilder
    {
        /// <summary>
        /// Returns a localized string only when the report has a language and that language's
        /// resource set has an entry for the property name; otherwise it reports false with a null
        /// value.
        /// </summary>
        private class ReportLocalizationService : ILocalizationService
        {
            private Report report;

            public ReportLocalizationService(Report report)
            {
                this.report = report;
            }

            public bool TryGetLocalizedValue(string propertyName, out string value)
            {
                if (report == null || report.Language.IsNullOrEmpty())
                {
                    value = null;
                    return false;
                }

                var resx = report.LocalizationResources[(string)report.Language];
                var resValue = resx.GetResourceValue(propertyName);

                if (resValue == null)
                {
                    value = null;
                    return false;
                }

                value = resValue;
                return true;
            }
        }

        public static ReportParametersManager CreateForReport(Report report,
            DataTreeBuilderConfig dataConfig,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
            bool skipValidValuesCheck = false)
        {
            // Takes the resource locator from the report's site when one is available, otherwise
            // passes null, and discards the evaluation context.
            return CreateForReportWithCtx(report,
                    report.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator,
                    dataConfig, customContext, skipValidValuesCheck)
                .Item1;
        }

        internal static (ReportParametersManager, IEvaluationContext) CreateForReportWithCtx(Report report,
            ResourceLocator resourceLocator,
            DataTreeBuilderConfig dataConfig,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
            bool skipValidValuesCheck = false)
        {
            var reportInformationService = report.Site?.GetService(typeof(IReportInformationService)) as IReportInformationService;
            // A one-element array lets the lambda below capture a slot that is filled later.
            // Reading Parameters before the slot is assigned would dereference null, so nothing
            // may evaluate parameter expressions until after the assignment further down.
            ReportParametersManager[] managerKeeper = new ReportParametersManager[1];
            IEvaluationContext evalCtx = ExpressionContextBuilder.Build(report,
                new Lazy<Parameters>(() => new Parameters(managerKeeper[0].Parameters)),
                resourceLocator, reportInformationService ?? new ReportInformationService("", report.Name), customContext);
            var getRecordSetFn = EngineDataProcessor.CreateGetRecordSetFn(report,
                resourceLocator,
                () => evalCtx,
                dataConfig?.DataProviders,
                dataConfig?.LocateDataSource?.Convert<Func<LocateDataSourceArgs, object>, Func<LocateDataSourceArgs, object>>(
                    func => args => func(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name))),
                dataConfig?.ResolveCredentials?.Convert<ResolveCredentials, Func<DataSource, LoginPasswordCredentials>>(
                    func => dataSource => func(dataSource, report.Name)));
            var localizationService = new ReportLocalizationService(report);

            var parameterManager = CreateParametersManager(report.DataSets, report.DataSources, report.ReportParameters,
                localizationService, resourceLocator, evalCtx, getRecordSetFn, skipValidValuesCheck);
            managerKeeper[0] = parameterManager;
            // Runs only after the holder is filled, because resolving values evaluates expressions
            // that may read other parameters.
            parameterManager.ValidateAndResolveValues();
            return (parameterManager, evalCtx);
        }

        internal static ReportParametersManager CreateParametersManager(Report report,
            ResourceLocator resourceLocator,
            IExpressionContext exprCtx,
            Func<PageReportModel.IDataSet, IEnumerable<Record>> getRecordSetFn,
            bool skipValidValuesCheck = false)
        {
            return CreateParametersManager(report.DataSets, report.DataSources, report.ReportParameters,
                new ReportLocalizationService(report),
                resourceLocator, exprCtx, getRecordSetFn, skipValidValuesCheck);
        }

        internal static ReportParametersManager CreateParametersManager(
            ICollection<IDataSet> dataSetCollection,
            ICollection<DataSource> dataSourceCollection,
            ICollection<ReportParameter> reportParameters,
            ILocalizationService localizationService,
            ResourceLocator resourceLocator,
            IExpressionContext exprCtx,
            Func<IDataSet, IEnumerable<Record>> getRecordSetFn,
            bool skipValidValuesCheck = false)
        {
            // ToDictionary throws on duplicate names, so two data sets or two data sources with
            // the same name stop the build here.
            Dictionary<string, IDataSet> dataSets =
                dataSetCollection.ToDictionary(t => ((IBaseDataSet)t).Name, t => t);
            Dictionary<string, DataSource> dataSources = dataSourceCollection.ToDictionary(t => t.Name, t => t);

            // Fails for an empty name, an unknown name or a nested data set. A shared data set is
            // replaced by its resolved definition, looked up through the resource locator.
            IDataSet GetDataSetFn(string dataSetName)
            {
                if (string.IsNullOrEmpty(dataSetName))
                {
                    throw DataBuilderException.DataSetNotSpecified();
                }

                if (!dataSets.TryGetValue(dataSetName, out IDataSet dataSetDef))
                {
                    throw DataBuilderException.DataSetNotFound(dataSetName);
                }

                if (dataSetDef.IsNested())
                {
                    throw new NotSupportedException(Resources.ERR_NestedDataSets_Unsupported);
                }

                if (dataSetDef.SharedDataSet != null)
                {
                    return dataSetDef.ResolveSharedDataSet(resourceLocator);
                }

                return dataSetDef;
            }

            DataSource GetDataSourceFn(string dataSourceName)
            {
                // Unlike data sets, a missing data source name is not an error; callers receive
                // null.
                if (string.IsNullOrEmpty(dataSourceName))
                {
                    return null;
                }

                if (!dataSources.TryGetValue(dataSourceName, out DataSource dataSource))
                {
                    throw DataProcessingException.DataSourceNotFound(dataSourceName);
                }

                return dataSource;
            }

            object Eval(ExpressionInfo x)
            {
                return ReportEval.Evaluate(x, exprCtx);
            }

            // One resolver delegate is created and shared by every parameter, all bound to the
            // same evaluation context and lookups.
            Action<Parameter> resolveParameterValuesFn = ParameterValueResolver.ResolveParameterValuesFn(Eval, getRecordSetFn, GetDataSetFn);

            var paramCollection = new ParameterCollection();
            foreach (ReportParameter rdlParam in reportParameters)
            {
                // A localized prompt expression takes precedence over the one in the definition.
                // The evaluated result is converted and turned into a string, and a null result
                // stays null.
                string promptVal = ValueConverter.ConvertToObject(EvalServiceExtension.Evaluate(
                    localizationService.TryGetParameterPrompt(rdlParam.Name, out var promptExpr)
                        ? promptExpr
                        : rdlParam.Prompt, exprCtx))?.ToString();

                string rdlParamDisplayFormat = ValueConverter.ConvertToObject(EvalServiceExtension.Evaluate(
                    localizationService.TryGetParameterDisplayFormat(rdlParam.Name, out var formatExpr)
                        ? formatExpr
                        : rdlParam.DisplayFormat, exprCtx))?.ToString();

                var param = new Parameter(rdlParam, resolveParameterValuesFn, promptVal, rdlParamDisplayFormat, skipValidValuesCheck);
                paramCollection.Add(param);
            }

            // Dependencies must be known before query parameters are marked and before the cycle
            // check, which walks that dependency graph.
            ParameterGraph.SetParameterDependencies(paramCollection, GetDataSetFn, GetDataSourceFn);
            ParameterGraph.MarkQueryParameters(paramCollection,
                dataSetCollection.SelectMany(ds => ds.Query?.QueryParameters ?? Enumerable.Empty<QueryParameter>()));

            ParameterGraph.CheckOnCyclicParameters(paramCollection);

            return new ReportParametersManager(paramCollection, getRecordSetFn, GetDataSetFn);
        }
    }
}
