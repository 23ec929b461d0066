/*
 * Loads a page report's data by building a query from its definition and passing it to the data
 * engine, along with callbacks the engine uses to look up each report's data sets, build
 * expression contexts, locate data sources and resolve credentials. The main FetchData builds a
 * subreport service and report query, stores the query name on the page report, then runs
 * EngineDataProcessor.FetchData. Nested reports are looked up by name in the shared report store,
 * while the top-level report reuses the caller's context. RebuildResultTree reshapes an already
 * fetched snapshot without querying again.
 */
namespace GrapeCity.ActiveReports.Internal {
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Rendering;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.Core.Rendering;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
    using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
    using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
    using GrapeCity.ActiveReports.Rendering.Subreports;
    using GrapeCity.BI.Data.DataProviders;
    using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
    using GrapeCity.ActiveReports.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using LocateDataSourceArgs = GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs;
    using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    internal static class ReportDataLoader {
        public static ReportDataSnapshot FetchData(PageReport pageReport, bool mergeSingleDataSetColumns = true) {
            // Single-report convenience overload: a fresh context and report store and no
            // cancellation; a nested report gets a context built from its own definition in the
            // store, with the parameter values the parent passes it.
            var reportStore = new ReportStore(pageReport.Report, pageReport.ResourceLocator);
            return FetchData(pageReport, MakeContext(pageReport), reportStore, (p, paramValues, reportName) => MakeSubreportContext(reportStore.GetReport(reportName), p, paramValues), CancellationToken.None, null, mergeSingleDataSetColumns);
        }
        /// <summary>
        /// Builds a nested report's context from its own definition. Its parameters are created
        /// lazily, on first use, from the report's declared parameters and the passed values.
        /// Report information pairs the parent's folder with the nested report's name.
        /// </summary>
        static IEvaluationContext MakeSubreportContext(GrapeCity.ActiveReports.PageReportModel.Report report, PageReport pageReport, DataParameter[] paramValues) {
            return GrapeCity.ActiveReports.Rendering.RenderingTree.ExpressionContextBuilder.Build(report,
                new Lazy<Parameters>(() => GrapeCity.ActiveReports.Rendering.RenderingTree.ExpressionContextBuilder.CreateParameters(report.ReportParameters.OfType<GrapeCity.ActiveReports.PageReportModel.ReportParameter>(), paramValues)),
                pageReport.ResourceLocator, new ReportInformationService(pageReport.ReportFolder, report.Name));
        }
        /// <summary>
        /// Creates the top-level report's context from its definition, theme service, folder, name
        /// and resource locator.
        /// </summary>
        public static IEvaluationContext MakeContext(PageReport pageReport) {
            return ReportEval.MakeContext(pageReport.Report, pageReport.ThemeService, new ReportInformationService(pageReport.ReportFolder, pageReport.ReportName), pageReport.ResourceLocator, null, 0, null);
        }
        public static ReportDataSnapshot FetchData(PageReport pageReport, IExpressionContext evaluationContext, ReportStore reportStore, EvaluationContextFactory makeContext, CancellationToken cancellationToken, InteractiveSortState interactive = null, bool mergeSingleDataSetColumns = true) {
            var resolver = pageReport.ResourceLocator;
            var reportDef = pageReport.Report;
            // Because of the null-conditional chain, this is null when Document or its Data is
            // missing, and it is passed on unchanged.
            var subreportsInfo = pageReport?.Document?.Data?.Subreports;
            var subreportService = new SubreportService(reportDef, reportStore, subreportsInfo);
            var buildContext = new GrapeCity.ActiveReports.ReportsCore.DataBuilder.ReportBuilder.Context(reportDef, resolver, reportStore, subreportService);
            var reportQuery = GrapeCity.ActiveReports.ReportsCore.DataBuilder.ReportBuilder.Build(buildContext, reportDef, mergeSingleDataSetColumns);
            // The context callback below compares each requested report's name with
            // reportQuery.Name, so this assignment identifies which request is the top-level
            // report.
            pageReport.InternalName = reportQuery.Name;
            // The data-set lookup resolves reportName through the report store and returns that
            // report's own data sets, sources and parameters, including for nested reports.
            return EngineDataProcessor.FetchData(reportQuery, reportName => {
                var parent = reportStore.GetReport(reportName);
                return new EngineDataProcessor.DataExecutionContext {
                    DataSets = parent.DataSets.OfType<GrapeCity.ActiveReports.PageReportModel.DataSet>().ToArray(),
                    DataSources = parent.DataSources.OfType<GrapeCity.ActiveReports.PageReportModel.DataSource>().ToArray(),
                    ReportParameters = parent.ReportParameters.OfType<GrapeCity.ActiveReports.PageReportModel.ReportParameter>().ToArray(),
                };
            }, resolver, (p, paramValues) => {
                // The top-level report always gets the supplied evaluationContext, and the
                // paramValues sent with it are ignored. Any other name goes to makeContext. For
                // example, a nested report named "Detail" yields makeContext(pageReport, values,
                // "Detail").
                if (p.Name == reportQuery.Name) return evaluationContext;
                return makeContext(pageReport, paramValues, p.Name);
            }, cancellationToken, null, reportName => LocatorFn(reportStore.GetReport(reportName), pageReport.Document.LocateDataSourceFn), reportName => CredentialsFn(reportStore.GetReport(reportName), pageReport.Document.ResolveCredentialsFn),
            null);
        }
        /// <summary>
        /// Captures the report name so the document's resolver is told which report each data
        /// source belongs to.
        /// </summary>
        static Func<DataSource, LoginPasswordCredentials> CredentialsFn(GrapeCity.ActiveReports.PageReportModel.Report report, ResolveCredentials resolveCredentials)
        {
            return ds => resolveCredentials(ds, report.Name);
        }
        static Func<LocateDataSourceArgs, object> LocatorFn(GrapeCity.ActiveReports.PageReportModel.Report report, Func<LocateDataSourceArgs, object> locateDataSource)
        {
            // The engine's request carries the report, data set and parameter values itself.
            return locateDataSource;
        }
        /// <summary>
        /// Both call sites pass the requested report's name, p.Name, as the third argument.
        /// </summary>
        public delegate IEvaluationContext EvaluationContextFactory(PageReport pageReport, DataParameter[] paramValues, string scriptNamespace);
        public static GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot RebuildResultTree(GrapeCity.ActiveReports.PageReportModel.Report reportDef, DataParameter[] reportParamValues, ReportStore reportStore, EvaluationContextFactory makeContext, ReportDataSnapshot dataSnapshot, InteractiveSortState interactiveSortState)
        {
            // Re-evaluates an existing snapshot with new parameter values and sort state. Each
            // report's context comes from makeContext with a null page report and that report's
            // name.
            return DataTreeBuilder.RebuildResultTree(dataSnapshot, reportParamValues, (p, paramValues) => makeContext(null, paramValues, p.Name), interactiveSortState);
        }
    }
}
