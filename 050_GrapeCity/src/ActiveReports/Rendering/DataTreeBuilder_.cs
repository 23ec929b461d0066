using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using ReportDef = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder.Interfaces;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Rendering.Caching;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Provides methods to build data tree and query.
    /// </summary>
    public static class DataTreeBuilder
    {
        /// <summary>
        /// Builds expression evaluation scopes.
        /// </summary>
        /// <param name="reportStore">The ReportStore instance.</param>
        /// <returns>Expression evaluation scopes.</returns>
        public static ReportDef BuildQuery(this ReportStore reportStore)
        {
            return BuildQuery(reportStore, null);
        }

        /// <summary>
        /// Builds expression evaluation scopes.
        /// </summary>
        /// <param name="reportStore">The ReportStore instance.</param>
        /// <param name="evaluatorService">The expression evaluation service.</param>
        /// <returns>Expression evaluation scopes.</returns>
        public static ReportDef BuildQuery(this ReportStore reportStore, IExpressionEvaluatorService evaluatorService)
        {
            // Sort items are filled before building so the query includes the sort definitions of
            // interactive sorting.
            reportStore.InitializeSortItemStoreIfEmpty();
            var subreportService = new SubreportService(reportStore, null);
            var styleService = new StyleSheetService(reportStore.RootReport, reportStore.ResourceLocator, null, null);
            var context = new ReportBuilder.Context(
                    reportStore.RootReport,
                    reportStore.ResourceLocator,
                    reportStore,
                    subreportService,
                    styleService,
                    evaluatorService
                    );
            return ReportBuilder.Build(context, reportStore.RootReport, true);
        }

        /// <summary>
        /// Builds the data tree.
        /// </summary>
        /// <param name="reportStore">The ReportStore.</param>
        /// <param name="cancel">The cancellation token.</param>
        /// <param name="reportQuery">The query.</param>
        /// <param name="config">Data tree builder configuration.</param>
        /// <param name="parameters">The parameter for data tree builder.</param>
        /// <param name="sortStates">The sorting setting of the drillthrough data.</param>
        /// <param name="reportInfo">Report Information Service instance.</param>
        /// <param name="customContext">Custom context.</param>
        /// <returns>The data tree.</returns>
        public static ReportDataSnapshot BuildData(this ReportStore reportStore,
            CancellationToken cancel,
            ReportDef reportQuery = null,
            DataTreeBuilderConfig config = null,
            DataParameter[] parameters = null,
            InteractiveSortState sortStates = null,
            IReportInformationService reportInfo = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            return BuildData(reportStore, cancel, reportQuery, config, parameters,
                new InteractiveState() { Sorting = sortStates }, reportInfo, customContext);
        }

        /// <summary>
        /// Builds the data tree.
        /// </summary>
        /// <param name="reportStore">The ReportStore.</param>
        /// <param name="cancel">The cancellation token.</param>
        /// <param name="reportQuery">The query.</param>
        /// <param name="config">Data tree builder configuration.</param>
        /// <param name="parameters">The parameter for data tree builder.</param>
        /// <param name="interactiveState">The sorting and filtering setting of the drillthrough data.</param>
        /// <param name="reportInfo">Report Information Service instance.</param>
        /// <param name="customContext">Custom context.</param>
        /// <returns>The data tree.</returns>
        internal static ReportDataSnapshot BuildData(this ReportStore reportStore,
            CancellationToken cancel,
            ReportDef reportQuery,
            DataTreeBuilderConfig config,
            DataParameter[] parameters,
            InteractiveState interactiveState,
            IReportInformationService reportInfo = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // A null config falls back to defaults: no locator, no credential hook, no prefetch,
            // and the default data providers factory.
            config = config ?? new DataTreeBuilderConfig();

            var resourceLocator = reportStore.ResourceLocator;

            // Measured time is never read; the stopwatch has no effect on the result.
            var watch = new Stopwatch();
            watch.Start();

            var evalCtx = CreateReportEvaluationContext(reportStore.RootReport, resourceLocator, parameters, config,
                new ReportInformationService(reportInfo), customContext);

            // A supplied query is used as is; otherwise it is built with an evaluator over the
            // same context, so query building and data fetching see the same parameters.
            var query = reportQuery ?? BuildQuery(reportStore, ReportEval.MakeEvaluator(evalCtx));
            var getContext = DataExecutionContextFn(reportStore.GetReport);
            var dataConfig = new EngineDataProcessor.FetchDataConfig
            {
                GetContextFn = getContext,
                LocateDataSource = (reportName) => LocatorFn(reportStore.GetReport(reportName), config.LocateDataSource),
                ResolveCredentials = (reportName) => CredentialsFn(reportStore.GetReport(reportName), config.ResolveCredentials),
                DataProvidersFactory = config.DataProviders ?? DataProvidersFactory.Default,
                ResourceLocator = resourceLocator,
                MakeExpressionContextFn = (reportQueryDef, dataParams) =>
                    reportQueryDef.Name == query.Name ? evalCtx :
                    CreateReportEvaluationContext(reportStore.GetReport(reportQueryDef.Name), resourceLocator, dataParams, config,
                        new ReportInformationService(reportInfo?.ReportFolder ?? string.Empty, reportQueryDef.Name),
                        customContext),
                PrefetchData = config.PrefetchData,
                Slicable = reportStore.InteractivityDefinitions.Count > 0
            };

            var data = EngineDataProcessor.FetchData(query, cancel, interactiveState, dataConfig);

            watch.Stop();

            return data;
        }

        /// <summary>
        /// Rebuilds the result tree.
        /// </summary>
        /// <param name="data">The report data snapshot.</param>
        /// <param name="reportStore">The ReportStore to get reports.</param>
        /// <param name="rootExpressionContext">The expression context for the root report.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="sortStates">The sorting settings of the drillthrough data</param>
        /// <param name="customContext">Custom context.</param>
        /// <returns>The resulting snapshot of the tree.</returns>
        /// <exception cref="ArgumentException"/>
        [Obsolete]
        public static DataTree<object>.Snapshot RebuildResultTree(ReportDataSnapshot data,
            ReportStore reportStore,
            IExpressionContext rootExpressionContext,
            DataParameter[] parameters = null,
            InteractiveSortState sortStates = null,
            IReadOnlyDictionary<string, object> customContext = null)
        {
            var getContext = DataExecutionContextFn(reportStore.GetReport);
            // Contexts are chosen by report name: the snapshot's root definition gets the supplied
            // root context, every other report gets a fresh context built from its data execution
            // context and data parameters.
            return RebuildResultTree(data, parameters,
                (reportDef, dataParams) => reportDef.Name == data.ReportDataDefinition.Name
                    ? rootExpressionContext
                    : ExpressionContextBuilder.Build(reportDef.Name, getContext(reportDef.Name), dataParams, customContext), sortStates);
        }

        /// <summary>
        /// Rebuilds the result tree.
        /// </summary>
        /// <param name="data">The report data snapshot.</param>
        /// <param name="reportStore">The ReportStore to get reports.</param>
        /// <param name="rootExpressionContext">The expression context for the root report.</param>
        /// <param name="interactiveState">The sorting and filtering settings of the drillthrough data.</param>
        /// <param name="customContext">Custom context.</param>
        /// <returns>The resulting snapshot of the tree.</returns>
        /// <exception cref="ArgumentException"/>
        internal static DataTree<object>.Snapshot RebuildResultTree(ReportDataSnapshot data,
            ReportStore reportStore,
            IExpressionContext rootExpressionContext,
            InteractiveState interactiveState = null,
            IReadOnlyDictionary<string, object> customContext = null)
        {
            var getContext = DataExecutionContextFn(reportStore.GetReport);

            var output = RebuildResultTree(data,
                (reportDef, dataParams) => reportDef.Name == data.ReportDataDefinition.Name
                        ? rootExpressionContext
                        : ExpressionContextBuilder.Build(reportDef.Name, getContext(reportDef.Name), dataParams, customContext),
                     interactiveState);

            return output;
        }

        internal static ReportContextFn CreateReportContextFn(string rootReportName, ReportStore reportStore, IEvaluationContext evaluationContext)
        {
            var getContext = DataExecutionContextFn(reportStore.GetReport);
            // Same name rule as RebuildResultTree, but subreport contexts are built with no custom
            // context.
            return ReportContextFactory.CreateReportContextFn((reportDef, dataParams) => reportDef.Name == rootReportName
                    ? evaluationContext
                    : ExpressionContextBuilder.Build(reportDef.Name, getContext(reportDef.Name), dataParams, (IReadOnlyDictionary<string, object>)null), null);
        }

        /// <summary>
        /// The returned function asks for the report each time it is called, so a subreport is
        /// looked up only when the engine needs its context. Only DataSet items of the report's
        /// data sets are kept; other kinds are dropped by OfType.
        /// </summary>
        internal static Func<string, EngineDataProcessor.DataExecutionContext> DataExecutionContextFn(Func<string, Report> getReport) =>
            reportName =>
            {
                var report = getReport(reportName);
                return new EngineDataProcessor.DataExecutionContext
                {
                    DataSets = report.DataSets.OfType<DataSet>().ToArray(),
                    DataSources = report.DataSources.ToArray(),
                    ReportParameters = report.ReportParameters.ToArray()
                };
            };

        internal static IEvaluationContext CreateReportEvaluationContext(
            Report report,
            ResourceLocator resourceLocator,
            DataParameter[] parameters,
            DataTreeBuilderConfig dataBuilderCfg = null,
            IReportInformationService reportInfo = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            return CreateParamsAndEvalCtx(report, resourceLocator, parameters, dataBuilderCfg, reportInfo, customContext).Item1;
        }

        public static IEvaluationContext CreateSnapshotEvaluationContext(
            Report report,
            DataParameter[] parameters,
            ResourceLocator resourceLocator,
            IReportInformationService reportInfo,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            // isSnapshot makes the parameters come from the snapshot manager instead of being
            // validated and resolved again.
            return CreateParamsAndEvalCtx(report, resourceLocator, parameters, null, reportInfo, customContext, true).Item1;
        }

        /// <summary>
        /// Create <see cref="IReportParametersManager"/>.
        /// </summary>
        /// <param name="report">Report.</param>
        /// <param name="parameters"><see cref="DataParameter"/> array.</param>
        /// <param name="skipValidValues">Define, skip calculation of valid values or not.</param>
        /// <param name="dataBuilderCfg">Data tree builder configuration.</param>
        /// <param name="reportInfo">Report Information Service instance.</param>
        /// <param name="customContext">Custom context.</param>
        /// <returns>Instance of <see cref="IReportParametersManager"/> for parameter scope.</returns>
        public static IReportParametersManager CreateReportParametersManager(
            Report report,
            DataParameter[] parameters,
            bool skipValidValues,
            DataTreeBuilderConfig dataBuilderCfg = null,
            IReportInformationService reportInfo = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // The resource locator comes from the report's site service, so a report without a
            // site, or whose site lacks a locator, is processed with a null locator.
            return CreateParamsAndEvalCtx(report, report.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator, parameters, dataBuilderCfg, reportInfo, customContext, false, skipValidValues).Item2;
        }

        /// <summary>
        /// Create <see cref="IReportParametersManager"/>.
        /// </summary>
        /// <param name="report">Report.</param>
        /// <param name="parameters"><see cref="DataParameter"/> array.</param>
        /// <param name="dataBuilderCfg">Data tree builder configuration.</param>
        /// <param name="reportInfo">Report Information Service instance.</param>
        /// <param name="customContext">Custom context.</param>
        /// <returns>Instance of <see cref="IReportParametersManager"/> for parameter scope.</returns>
        public static IReportParametersManager CreateReportParametersManager(
            Report report,
            DataParameter[] parameters,
            DataTreeBuilderConfig dataBuilderCfg = null,
            IReportInformationService reportInfo = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            return CreateParamsAndEvalCtx(report, report.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator, parameters, dataBuilderCfg, reportInfo, customContext).Item2;
        }

        internal static Tuple<IEvaluationContext, IReportParametersManager> CreateParamsAndEvalCtx(
            Report report,
            ResourceLocator resourceLocator,
            DataParameter[] parameters,
            DataTreeBuilderConfig dataBuilderCfg = null,
            IReportInformationService reportInfo = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null,
            bool isSnapshot = false,
            bool skipValidValues = false)
        {
            // The one-element array lets the lazy Parameters factory below see the manager that is
            // created only after the evaluation context; until slot 0 is filled the lazy value
            // falls back to an empty ParameterCollection, so forcing it before that point would
            // cache empty parameters for the life of the context.
            var parametersManagerKeeper = new IReportParametersManager[1];
            var evaluationContext = ExpressionContextBuilder.Build(report, new Lazy<Parameters>(() =>
                {
                    if ((parametersManagerKeeper.ElementAtOrDefault(0)?.Parameters) != null)
                        return new Parameters(parametersManagerKeeper.ElementAtOrDefault(0)?.Parameters);
                    return new Parameters(new ParameterCollection());
                }),
                resourceLocator,
                reportInfo ?? new ReportInformationService("", report.Name), customContext);

            // A snapshot context never builds a record-set function, so parameters with data-bound
            // valid values are not queried; the full manager receives a fetch function that uses
            // the same evaluation context, locator and credentials hooks as the report itself.
            var parameterManager = isSnapshot ? new SnapshotParametersManager(report, evaluationContext) : ParametersManagerBuilder.CreateParametersManager(
                report, resourceLocator, evaluationContext,
                EngineDataProcessor.CreateGetRecordSetFn(report,
                    resourceLocator,
                    () => evaluationContext,
                    dataBuilderCfg?.DataProviders,
                    LocatorFn(report, dataBuilderCfg?.LocateDataSource),
                    CredentialsFn(report, dataBuilderCfg?.ResolveCredentials)),
                skipValidValues);
            // Must run before ValidateAndResolveValues and SetParametersValues, because either may
            // evaluate expressions that force the lazy Parameters; filling the slot later would
            // leave those expressions seeing no parameters.
            parametersManagerKeeper[0] = parameterManager;
            var retVal = new Tuple<IEvaluationContext, IReportParametersManager>(evaluationContext, parameterManager);

            (parameterManager as ReportParametersManager)?.ValidateAndResolveValues();
            ParameterValueHelpers.SetParametersValues(parameterManager.Parameters, parameters);

            return retVal;
        }

        /// <summary>
        /// Null means no hook, which the engine treats as no credential resolution; otherwise the
        /// report name is bound so the hook can tell which report a data source belongs to.
        /// </summary>
        private static Func<DataSource, LoginPasswordCredentials> CredentialsFn(Report report, ResolveCredentials resolveCredentials)
        {
            if (resolveCredentials == null)
                return null;
            return (DataSource dataSource) => resolveCredentials(dataSource, report.Name);
        }

        /// <summary>
        /// The incoming args are copied with this function's report replaced in, so the hook always
        /// sees the report that owns the data set, not whichever one the caller passed.
        /// </summary>
        private static Func<LocateDataSourceArgs, object> LocatorFn(Report report, Func<LocateDataSourceArgs, object> locateDataSource)
        {
            if (locateDataSource == null)
                return null;
            return (LocateDataSourceArgs args) => locateDataSource(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name));
        }

        public static DataTree<object>.Snapshot RebuildResultTree(
            ReportDataSnapshot data,
            DataParameter[] parameters,
            Func<ReportDef, DataParameter[], IExpressionContext> makeExpressionContext,
            InteractiveSortState sortState)
        {
            var reportContextFn = ReportContextFactory.CreateReportContextFn(makeExpressionContext, null);
            // Only sorting is carried into the transform; any filtering state is empty in this
            // overload.
            return DataProcessor.Transform(data.AggregateTree, data.ResultTree.Definition, new InteractiveState() { Sorting = sortState }, reportContextFn);
        }

        internal static DataTree<object>.Snapshot RebuildResultTree(
            ReportDataSnapshot data,
            Func<ReportDef, DataParameter[], IExpressionContext> makeExpressionContext,
            InteractiveState interactiveState)
        {
            var reportContextFn = ReportContextFactory.CreateReportContextFn(makeExpressionContext, null);
            // The result is recomputed from the aggregate tree and the stored result tree
            // definition, so data is not fetched again.
            return DataProcessor.Transform(data.AggregateTree, data.ResultTree.Definition, interactiveState, reportContextFn);
        }

        internal static Func<string, ExpressionInfo[], IEnumerable<object[]>> EvalExpressionsInDataSetFn(
            Func<string, IDataSet> getDataSet,
            Func<IDataSet, IEnumerable<Record>> getRecordSet) =>
            (dataSetName, expressions) =>
            {
                var dataSet = getDataSet(dataSetName);
                var recordSet = getRecordSet(dataSet);
                // The data set's own filters are applied before the expressions are evaluated, so
                // each row matches what the report would show.
                return ExpressionEvaluator2.EvalExpressions(recordSet, dataSet.Filters, expressions, null);
            };
    }

    /// <summary>
    /// Configuration for <see cref="DataTreeBuilder"/>.
    /// </summary>
    public class DataTreeBuilderConfig
    {
        /// <summary>
        /// Gets or sets a factory to create query objects for data providers.
        /// </summary>
        public IDataProvidersFactory DataProviders { get; set; }
        /// <summary>
        /// Gets or sets a function to locate external datasource based on the report name and the datasource.
        /// </summary>
        public Func<LocateDataSourceArgs, object> LocateDataSource { get; set; }
        /// <summary>
        /// Gets or sets a function to resolve credentials based on the report name and the datasource.
        /// </summary>
        public ResolveCredentials ResolveCredentials { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether data should be prefetched.
        /// </summary>
        public bool PrefetchData { get; set; }
    }

    /// <summary>
    /// Custom context arguments.
    /// </summary>
    public class CustomContextArgs
    {
        private readonly Lazy<Parameters> _parameters;
        /// <summary>
        /// Constructor of <see cref="CustomContextArgs"/>.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="parameters">The report parameter context.</param>
        public CustomContextArgs(Report report, Lazy<Parameters> parameters)
        {
            // Parameters are resolved only when first read, which lets custom context values be
            // created before the parameter manager exists.
            _parameters = parameters;
            Report = report;
        }
        /// <summary>
        /// Gets the report.
        /// </summary>
        public Report Report { get; }
        /// <summary>
        /// Gets the report parameter context.
        /// </summary>
        public Parameters Parameters { get => _parameters.Value; }
    }

    /// <summary>
    /// Parameters to locate datasource.
    /// </summary>
    public sealed class LocateDataSourceArgs
    {
        /// <summary>
        /// Name of the report.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// DataSet.
        /// </summary>
        public IDataSet DataSet { get; }
        /// <summary>
        /// Report.
        /// </summary>
        public Report Report { get; }
        /// <summary>
        /// Parameters.
        /// </summary>
        public IReadOnlyList<DataParameter> Parameters { get; }
        /// <summary>
        /// Constructor.
        /// </summary>
        public LocateDataSourceArgs(Report report, IDataSet dataSet, IReadOnlyList<DataParameter> parameters, string name = "")
        {
            DataSet = dataSet;
            Report = report;
            Parameters = parameters;
            // Name defaults to an empty string when the caller gives none.
            Name = name;
        }
    }
}
