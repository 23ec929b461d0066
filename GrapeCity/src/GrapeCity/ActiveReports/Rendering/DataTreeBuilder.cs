/*
 * Builds report data for a report store. A query definition is produced from the root report and
 * handed to the data engine, together with callbacks that look up each report by name to supply
 * its datasets, data sources, parameters, credentials and expression contexts. Evaluation contexts
 * and parameter managers are created as a pair, each reaching the other through a lazily filled
 * slot. Result trees can be recomputed from an existing snapshot's aggregate tree under new
 * interactive state, without fetching data again. A caller's data-source locator is rewrapped so
 * that it receives the report being processed, and it can be memoized by report, dataset and
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using DefinitionReport = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>
    /// Sets up Data Tree Builder
	/// </summary>
    public static class DataTreeBuilder
    {        
        /// <summary>
        /// Runs DataBuilder functions, returns Report specific Query 
        /// </summary>
        public static DefinitionReport BuildQuery(this ReportStore reportStore, SubreportsInfo templates= null)
        {
            // Runs before the builder is given the store in its context, so sort-item setup always
            // comes before query construction, including when BuildData builds the query itself.
            reportStore.InitializeSortItemStore();
            // Templates may be null; the service then works from the store alone.
            SubreportService subreportService = new SubreportService(reportStore, templates);
            return GrapeCity.ActiveReports.ReportsCore.DataBuilder.ReportBuilder.Build(
                new ReportBuilder.Context(reportStore.RootReport, reportStore.ResourceLocator, reportStore, subreportService), 
                reportStore.RootReport, 
                true);
        }

        /// <summary>
        /// This function is used in CachedLocateDataSource fn.
        /// Returns a string of Report name, Dataset name and hashed parameter names of a LocateDataSourceArgs object
        /// </summary>
        static string BuildLocateDataSourceKey(LocateDataSourceArgs args)
        {
            // The key has the form report/dataset/hash, with a missing name leaving its segment
            // empty. For example, report "Sales" with dataset "Orders" gives "Sales/Orders/" when
            // Parameters is null, but "Sales/Orders/0" when it is an empty list, so those two
            // cases get distinct keys.
            var builder = new System.Text.StringBuilder();
            if (args.Report != null && args.Report.Name != null)
            {
                builder.Append(args.Report.Name);
            }
            // Without the divider, report "A" with dataset "BC" and report "AB" with dataset "C"
            // would both give "ABC". With it they give "A/BC/" and "AB/C/".
            builder.Append("/");//divider
            if (args.DataSet != null && args.DataSet.Name != null)
            {
                builder.Append(args.DataSet.Name);
            }
            builder.Append("/");
            if (args.Parameters != null)
            {
                // Both parameter names and values feed the hash, so calls that differ in parameter
                // values get separate cache entries.
                int hash = 0;
                foreach (var param in args.Parameters)
                {
                    // A parameter with a null name is skipped entirely, so its value has no effect
                    // on the key either.
                    if (param.Name != null)
                    {
                        // XOR makes the hash independent of parameter order, and a duplicated
                        // name with the same value cancels itself out, the same as no parameters
                        // at all.
                        hash ^= (param.Name.GetHashCode() * 31) ^ (param.Value?.GetHashCode() ?? 0);
                    }
                }
                builder.Append(hash);
            }
            return builder.ToString();
        }
        /// <summary>
        /// Caches the LocateDataSource function. Stores retrieved DataSources in dict. 
        /// Returns null when no function is given.
        /// </summary>
        static Func<LocateDataSourceArgs, object> CachedLocateDataSource(Func<LocateDataSourceArgs, object> locateDataSource)
        {
            // A null locator stays null, so LocatorFn also yields null and the engine gets no
            // custom locator.
            if (locateDataSource == null)
            {
                return null;
            }
            // The dictionary is captured only by the returned delegate, so each call to
            // CachedLocateDataSource starts with its own empty cache.
            var cache = new Dictionary<string, object>();
            return (args) =>
            {
                object result;
                var key = BuildLocateDataSourceKey(args);
                // The lock makes the lookup and the insert one step. Because the wrapped locator
                // runs inside the lock, concurrent calls are serialized and each key is located at
                // most once per cache.
                lock (cache)
                {
                    if (cache.TryGetValue(key, out result))
                    {
                        return result;
                    }
                    // A null result is stored as well. TryGetValue then reports it as found, so a
                    // key whose locator returned null is not asked again.
                    result = locateDataSource(args);
                    cache[key] = result;
                }
                return result;
            };
        }

        /// <summary>
        /// Builds report data snapshot for given report store
        /// </summary>
        /// <param name="reportStore">ReportStore</param>
        /// <param name="reportQuery">Query to build. Null value means creating query manually by DataTreeBuilder.BuildQuery</param>
        /// <param name="config">Configuration for building</param>
        public static ReportDataSnapshot BuildData(this ReportStore reportStore, CancellationToken cancel, DefinitionReport reportQuery = null, DataTreeBuilderConfig config = null,
            DataParameter[] parameters = null, InteractiveSortState sortStates = null, IReportInformationService reportInfo = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext= null)
        {
            // Only Sorting is set on the new InteractiveState; a null sortStates is passed through
            // unchanged.
            return BuildData(reportStore, cancel, reportQuery, config, parameters, new InteractiveState() { Sorting = sortStates }, reportInfo, customContext);
        }

        /// <summary>
        /// Builds report data snapshot for given report store
        /// </summary>
        /// <param name="reportStore">ReportStore</param>
        /// <param name="reportQuery">Query to build. Null value means creating query manually by DataTreeBuilder.BuildQuery</param>
        /// <param name="config">Configuration for building</param>
        internal static ReportDataSnapshot BuildData(this ReportStore reportStore, CancellationToken cancel, DefinitionReport reportQuery, DataTreeBuilderConfig config,
            DataParameter[] parameters, InteractiveState interactiveState, IReportInformationService reportInfo = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // A default config has no providers, locator or credential resolver, and PrefetchData
            // is false.
            if (config == null)
            {
                config = new DataTreeBuilderConfig();
            }

            var resourceLocator = reportStore.ResourceLocator;

            // When no query is supplied it is built here, which also reinitializes the store's
            // sort items.
            reportQuery = reportQuery ?? reportStore.BuildQuery();
            var timingTimer = new Stopwatch();
            timingTimer.Start();
            // The root context is built once, with the caller's parameter values, and is reused
            // whenever the engine asks for the root report's context.
            var rootEvalCtx = CreateReportEvaluationContext(reportStore.RootReport, resourceLocator, parameters, config,
                new ReportInformationService(reportInfo), customContext);
            // Resolves a report name to the datasets, data sources and parameters of that report
            // in the store.
            var getContext = DataExecutionContextFn(reportStore.GetReport);
            // Every callback receives a report name and looks the report up in the store. As a
            // result, locators and credential resolvers see the report that actually owns the
            // dataset, whether that is the root report or a subreport.
            var cfg = new EngineDataProcessor.FetchDataConfig
            {
                GetContextFn = getContext,
                LocateDataSource = v => LocatorFn(reportStore.GetReport(v), CachedLocateDataSource(config.LocateDataSource)),
                ResolveCredentials = v => CredentialsFn(reportStore.GetReport(v), config.ResolveCredentials),
                DataProvidersFactory = config.DataProviders ?? GrapeCity.ActiveReports.Core.Rendering.Data.DataProvidersFactory.Default,
                ResourceLocator = resourceLocator,
                MakeExpressionContextFn = (dataSourceReport, dataSourceParams) =>
                {
                    // The query's name identifies the root report. Any other name is a subreport,
                    // which gets a fresh context built from the parameters the engine passes for
                    // it.
                    if (dataSourceReport.Name == reportQuery.Name)
                    {
                        return rootEvalCtx;
                    }
                    var report = reportStore.GetReport(dataSourceReport.Name);
                    // A subreport keeps the caller's report folder, or an empty folder when
                    // reportInfo is null, but takes its own name.
                    var reportInformation = new ReportInformationService($"{reportInfo?.ReportFolder ?? ""}", dataSourceReport.Name);
                    return CreateReportEvaluationContext(report, resourceLocator, dataSourceParams, config, reportInformation, customContext);
                },
                PrefetchData = config.PrefetchData
            };
            
            // The cancellation token and interactive state go straight to the engine, which does
            // the fetching and builds the snapshot.
            var result = EngineDataProcessor.FetchData(reportQuery, cancel, interactiveState, cfg);
            timingTimer.Stop();
            return result;

        }

        /// <summary>
        /// Rebuilds result tree for given report snapshot
        /// </summary>
        /// <param name="data">Report snapshot</param>
        /// <param name="reportStore">Report store</param>
        /// <param name="rootExpressionContext">Root expression context</param>
        /// <param name="parameters">Report parameters</param>
        /// <param name="sortStates">Sort state</param>
        /// <param name="customContext">Data processing custom context</param>
        [Obsolete]
        public static DataTree<object>.Snapshot RebuildResultTree(
            ReportDataSnapshot data, ReportStore reportStore, IExpressionContext rootExpressionContext,
            DataParameter[] parameters = null,
            InteractiveSortState sortStates = null, 
            IReadOnlyDictionary<string, object> customContext = null)
        {

            // Forwards to the public overload. The root report, matched by the snapshot
            // definition's name, gets the given context. Other reports get a context built from
            // their datasets, sources and parameters, using customContext values given directly as
            // objects rather than as factories.
            var getContext = DataExecutionContextFn(reportStore.GetReport);
            return RebuildResultTree(data, parameters, (report, reportParams) =>  report.Name == data.ReportDataDefinition.Name? rootExpressionContext: 
                ExpressionContextBuilder.Build(report.Name, getContext(report.Name), reportParams, customContext), sortStates);
        }

        /// <summary>
        /// Rebuilds result tree for given report snapshot
        /// </summary>
        internal static DataTree<object>.Snapshot RebuildResultTree(
            ReportDataSnapshot data, ReportStore reportStore, IExpressionContext rootExpressionContext, 
            InteractiveState interactiveState = null,
            IReadOnlyDictionary<string, object> customContext = null)
        {

            // Same lookup as the obsolete overload, but the full InteractiveState is passed on
            // instead of only sorting.
            var getContext = DataExecutionContextFn(reportStore.GetReport);
            ReportContextFn reportContextFn = ReportContextFactory.CreateReportContextFn(
                (report, reportParams) => report.Name == data.ReportDataDefinition.Name ? rootExpressionContext :
                ExpressionContextBuilder.Build(report.Name, getContext(report.Name), reportParams, customContext), null);
            // Reuses the snapshot's aggregate tree and result-tree definition, so only the
            // transform is redone and no data source is queried.
            var processor = DataProcessor.Transform(data.AggregateTree, data.ResultTree.Definition, interactiveState, reportContextFn);
            return processor;
        }

        /// <summary>
        /// The returned function looks up the report on every call and copies its collections into
        /// arrays. From DataSets it keeps only PageReportModel.DataSet instances and drops any
        /// other kind.
        /// </summary>
        internal static Func<string, EngineDataProcessor.DataExecutionContext> DataExecutionContextFn(Func<string, Report> getReport)
        {
            return (reportName) =>
            {
                var report = getReport(reportName);
                return new EngineDataProcessor.DataExecutionContext
                {
                    DataSets = report.DataSets.OfType<PageReportModel.DataSet>().ToArray(),
                    DataSources = report.DataSources.ToArray(),
                    ReportParameters = report.ReportParameters.ToArray()
                };
            };
        }

        /// <summary>
        /// The parameter manager is still created, and may run parameter queries, even though only
        /// the context is returned.
        /// </summary>
        internal static IEvaluationContext CreateReportEvaluationContext(Report report, ResourceLocator resourceLocator,
            DataParameter[] parameters, DataTreeBuilderConfig dataBuilderCfg = null, IReportInformationService reportInfo = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            return CreateParamsAndEvalCtx(report, resourceLocator, parameters, dataBuilderCfg, reportInfo, customContext).Item1;
        }

        /// <summary>
        /// This function should be used when snapshot is created
        /// </summary>
        public static IEvaluationContext CreateSnapshotEvaluationContext(Report report, DataParameter[] parameters,
            ResourceLocator resourceLocator, IReportInformationService reportInfo, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            // skipQueries makes the manager a plain ReportParameterManager, so no record-set
            // function is created and no data source is queried for parameter values.
            return CreateParamsAndEvalCtx(report, resourceLocator, parameters, null, reportInfo, customContext, skipQueries: true).Item1;
        }

        public static IReportParametersManager CreateReportParametersManager(Report report, DataParameter[] parameters, bool skipValidValues,
            DataTreeBuilderConfig dataBuilderCfg = null, IReportInformationService reportInfo = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // The resource locator comes from the report's site. It is null when the report has no
            // site or the service is not a ResourceLocator.
            return CreateParamsAndEvalCtx(report, report.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator, parameters, dataBuilderCfg, reportInfo, customContext, skipValidValues: skipValidValues).Item2;
        }

        public static IReportParametersManager CreateReportParametersManager(Report report, DataParameter[] parameters, DataTreeBuilderConfig dataBuilderCfg = null,
            IReportInformationService reportInfo = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // Same as the overload above, but skipValidValues is left at false.
            return CreateParamsAndEvalCtx(report, report.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator, parameters, dataBuilderCfg, reportInfo, customContext).Item2;
        }

        internal static Tuple<IEvaluationContext, IReportParametersManager> CreateParamsAndEvalCtx(Report report, ResourceLocator resourceLocator,
            DataParameter[] parameters, DataTreeBuilderConfig dataBuilderCfg = null, IReportInformationService reportInfo = null, 
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null, bool skipQueries = false, bool skipValidValues = false)
        {
	        // The context needs the parameters and the manager needs the context. The one-element
	        // array breaks this cycle: the Lazy reads slot 0 only on first use, which must come
	        // after the slot is assigned below, or it would find null.
	        IReportParametersManager[] parametersManagerKeeper = new IReportParametersManager[1];
			var evalCtx = ExpressionContextBuilder.Build(
		        report,
		        new Lazy<Parameters>(() => new Parameters(parametersManagerKeeper[0].Parameters)),
		        resourceLocator, 
		        reportInfo ?? new ReportInformationService("", report.Name),
		        customContext);
	        // Stores the manager in the local variable and in the slot the Lazy reads, in one
	        // step.
	        IReportParametersManager parametersManager = parametersManagerKeeper[0] = skipQueries
				? new ReportParameterManager(report, evalCtx) //if snapshot is created, we don't need to evaluate queries
				: ParametersManagerBuilder.CreateParametersManager(
					report,
					resourceLocator,
					evalCtx,
					EngineDataProcessor.CreateGetRecordSetFn(report, resourceLocator, () => evalCtx, dataBuilderCfg?.DataProviders, LocatorFn(report, dataBuilderCfg?.LocateDataSource), CredentialsFn(report, dataBuilderCfg?.ResolveCredentials)),
					skipValidValues);
            ((parametersManager as ReportParametersManager))?.ValidateAndResolveValues();
            // Caller-supplied values are applied after the manager's own validation and
            // resolution, so they are set last.
            ParameterValueHelpers.SetParametersValues(parametersManager.Parameters, parameters);
            return new Tuple<IEvaluationContext, IReportParametersManager>(evalCtx, parametersManager);
        }

        static Func<PageReportModel.DataSource, DataProcessing.LoginPasswordCredentials> CredentialsFn(Report report, ResolveCredentials resolveCredentials)
        {
            // Adds this report's name to each credential request; without a resolver the engine
            // gets null.
            return resolveCredentials == null ? null : ds => resolveCredentials(ds, report.Name);
        }

        static Func<LocateDataSourceArgs, object> LocatorFn(Report report, Func<LocateDataSourceArgs, object> locateDataSource)
        {
            // Copies the dataset, parameters and name into new args whose Report is the given
            // report. Any key built from these args therefore names the report that owns the
            // dataset.
            return locateDataSource == null ? null : args
                => locateDataSource(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name));
        }

        /// <summary>
        /// Rebuilds result tree for given report snapshot
        /// </summary>
        /// <param name="data">Report snapshot</param>
        public static DataTree<object>.Snapshot RebuildResultTree(
                ReportDataSnapshot data, DataParameter[] parameters, Func<DefinitionReport, DataParameter[], IExpressionContext> makeExpressionContext,
                InteractiveSortState sortState)
        {

            // The interactive state carries only the given sort state.
            ReportContextFn reportContextFn = ReportContextFactory.CreateReportContextFn(makeExpressionContext, null);
            var processor = DataProcessor.Transform(data.AggregateTree, data.ResultTree.Definition,
                new InteractiveState { Sorting = sortState }, reportContextFn);
            return processor;
        }

        /// <summary>
        /// Transforms data snapshot to result tree with given expression context factory
        /// </summary>
        /// <param name="makeExpressionContext">Expression context factory</param>
        internal static DataTree<object>.Snapshot RebuildResultTree(
                ReportDataSnapshot dataSnapshot,
                Func<DefinitionReport, DataParameter[], IExpressionContext> makeExpressionContext,
                InteractiveState interactiveState)
        {
            // Same as the public overload, but the caller supplies the whole interactive state.
            ReportContextFn reportContextFn = ReportContextFactory.CreateReportContextFn(makeExpressionContext, null);
            var processor = DataProcessor.Transform(dataSnapshot.AggregateTree, dataSnapshot.ResultTree.Definition, interactiveState, reportContextFn);
            return processor;
        }

        /// <summary>
        /// Creates a function that evaluates expressions against each record of a dataset
        /// </summary>
        internal static Func<string, ExpressionInfo[], IEnumerable<object[]>> EvalExpressionsInDataSetFn(
            Func<string, IDataSet> getDataSet, Func<IDataSet, IEnumerable<Record>> getRecordSet)
        {
            // Evaluates expressions against each item in recordset.
            // dataSetName is used to get dataset, recordset, filters;
            // the result is a sequence of arrays, each the same length as the given expressions array.
            return (dataSetName, expressions) =>
            {
                // The dataset is resolved by name once, and both its record set and its filter
                // list come from that one object.
                var ds = getDataSet(dataSetName);
                var recordset = getRecordSet(ds);
                return ExpressionEvaluator2.EvalExpressions(recordset, ds.Filters, expressions, null);
            };
        }
    }
}
