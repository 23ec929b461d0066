/*
 * Turns a page report's definition into a report query and runs it through the data engine to get
 * a data snapshot. The public FetchData creates the main evaluation context and a ReportStore,
 * then the private overload builds the subreport service and query. It records the query name on
 * the PageReport and hands the engine callbacks for evaluation contexts, data source location and
 * credentials, each resolved per report name through the store. RebuildResultTree hands an
 * existing snapshot and a sort state to the tree builder.
 */
using System;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class ReportDataFetcher
    {
        /// <summary>
        /// Creates an evaluation context for the named report from its data parameters, so
        /// subreports can be evaluated apart from the main report.
        /// </summary>
        public delegate IEvaluationContext MakeContextFn(PageReport pageReport, DataParameter[] parameters, string reportName);

        public static ReportDataSnapshot FetchData(
            PageReport report,
            bool handleEmptyGroups = true,
            IDataProvidersFactory dpf = null)
            => FetchData(report, MakeContext(report), new ReportStore(report.Report, report.ResourceLocator),
                null, CancellationToken.None, handleEmptyGroups, dpf);

        public static IEvaluationContext MakeContext(PageReport pageReport) => ReportEval.MakeContext(pageReport.Report, pageReport.ThemeService, new ReportInformationService(pageReport.ReportFolder, pageReport.ReportName), pageReport.ResourceLocator);

        private static ReportDataSnapshot FetchData(
            PageReport pageReport,
            IExpressionContext evaluationContext,
            ReportStore reportStore,
            MakeContextFn makeContext,
            CancellationToken token,
            bool handleEmptyGroups = true,
            IDataProvidersFactory dpf = null)
        {
            var resourceLocator = pageReport.ResourceLocator;
            var reportDef = pageReport.Report;

            // Each step is null-conditional, so subreportsInfo is null whenever Document or Data
            // is missing.
            var subreportsInfo = pageReport?.Document?.Data?.Subreports;
            var subreportService = new SubreportService(reportDef, reportStore, subreportsInfo);
            var context = new ReportBuilder.Context(reportDef, resourceLocator, reportStore, subreportService);
            var reportQuery = ReportBuilder.Build(context, reportDef, handleEmptyGroups);

            // The query name stored here is also what the context callback below compares against
            // to tell the main report from subreports.
            pageReport.InternalName = reportQuery.Name;

            return EngineDataProcessor.FetchData(reportQuery, reportName => new EngineDataProcessor.DataExecutionContext()
            {
                DataSets = reportDef.DataSets.OfType<DataSet>().ToArray(),
                DataSources = reportDef.DataSources.OfType<DataSource>().ToArray(),
                ReportParameters = reportDef.ReportParameters.OfType<ReportParameter>().ToArray(),
            }, resourceLocator, (def, dataParams) =>
            {
                // The definition whose name matches the built query gets the context already
                // passed in; every other definition gets a new one from makeContext with its own
                // data parameters.
                if (def.Name == reportQuery.Name)
                {
                    return evaluationContext;
                }

                return makeContext(pageReport, dataParams, def.Name);
            }, token, subreportData: null, locatorFn: reportName => LocatorFn(reportStore.GetReport(reportName), pageReport.Document.LocateDataSourceFn),
            credentialsFn: reportName => CredentialsFn(reportStore.GetReport(reportName), pageReport.Document.ResolveCredentialsFn),
            dpf: dpf);
        }

        /// <summary>
        /// Ties the report's name to the resolver, so each credential lookup knows which report the
        /// data source belongs to.
        /// </summary>
        private static Func<DataSource, LoginPasswordCredentials> CredentialsFn(Report report, ResolveCredentials resolveCredentials)
        {
            return dataSource => resolveCredentials(dataSource, report.Name);
        }

        private static Func<LocateDataSourceArgs, object> LocatorFn(
            Report report,
            Func<LocateDataSourceArgs, object> locateDataSource)
        {
            // Rebuilds the locator arguments with the report taken from the store, keeping the
            // data set, parameters and name of the incoming arguments.
            return args => locateDataSource(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name));
        }

        public static DataTree<object>.Snapshot RebuildResultTree(
            Report report,
            DataParameter[] parameters,
            ReportStore reportStore,
            MakeContextFn makeContext,
            ReportDataSnapshot data,
            InteractiveSortState sortState)
        {
            // Contexts here are made with a null PageReport, so makeContext must cope with that
            // and work from the parameters and definition name alone.
            return DataTreeBuilder.RebuildResultTree(data, parameters, (def, dataParams) => makeContext(null, dataParams, def.Name), sortState);
        }
    }
}
