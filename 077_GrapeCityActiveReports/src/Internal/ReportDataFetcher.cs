/*
 * Loads the data for a page report by building a query from its definition and running it through
 * the data engine, and can later rebuild the result tree from the returned snapshot. The public
 * FetchData creates a report store and the main evaluation context, then calls the private
 * overload, which builds the subreport service and the query and records the query name on the
 * report. Callbacks then hand the engine one context per report: the prebuilt one for the main
 * report and a fresh one from makeContext for each subreport. The document's data source and
 * credential handlers are wrapped so each call carries its own report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;

namespace GrapeCity.ActiveReports.Internal
{
	using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
	using LocateDataSourceArgs = GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs;
    internal static class ReportDataFetcher
	{
		public static ReportDataSnapshot FetchData(PageReport pageReport, bool ignoreUnusedParamsAndFilters = true, IDataProvidersFactory pr = null)
		{
			// Subreports get a context built from their own definition in the report store, with
			// the parameter values the parent passes them.
			var reportStore = new ReportStore(pageReport.Report, pageReport.ResourceLocator);
			return FetchData(pageReport, MakeContext(pageReport), reportStore,
				(p, userParameters, reportName) => MakeSubreportContext(reportStore.GetReport(reportName), p, userParameters),
				CancellationToken.None, ignoreUnusedParamsAndFilters, pr);
		}

		/// <summary>
		/// Parameter values are built lazily from the subreport's own declared parameters combined
		/// with the values its caller supplied.
		/// </summary>
		private static IEvaluationContext MakeSubreportContext(PageReportModel.Report report, PageReport pageReport, DataParameter[] userParameters)
		{
			return Rendering.RenderingTree.ExpressionContextBuilder.Build(report,
				new Lazy<Expressions.Remote.GlobalDataTypes.Parameters>(() => Rendering.RenderingTree.ExpressionContextBuilder.CreateParameters(report.ReportParameters.OfType<PageReportModel.ReportParameter>(), userParameters)),
				pageReport.ResourceLocator, new ReportInformationService(pageReport.ReportFolder, report.Name));
		}

		/// <summary>
		/// The main report's context gets no parameter values here, unlike subreport contexts.
		/// </summary>
		public static IEvaluationContext MakeContext(PageReport pageReport)
		{
			return ReportEval.MakeContext(
				pageReport.Report,
				pageReport.ThemeService,
				new ReportInformationService(pageReport.ReportFolder, pageReport.ReportName),
				pageReport.ResourceLocator,
				(Lazy<Expressions.Remote.GlobalDataTypes.Parameters>)null,
				0,
				(IReadOnlyDictionary<string, object>)null);
		}

		/// <summary>
		/// RebuildResultTree passes null for pageReport, so an implementation used there must not
		/// rely on it.
		/// </summary>
		public delegate IEvaluationContext MakeContextFn(PageReport pageReport, DataParameter[] userParameters, string reportName);

		private static ReportDataSnapshot
			FetchData(PageReport pageReport, IExpressionContext evaluationContext, ReportStore reportStore, MakeContextFn makeContext,
				CancellationToken cancellationToken, bool ignoreUnusedParamsAndFilters = true, IDataProvidersFactory pr = null)
		{
			var resourceLocator = pageReport.ResourceLocator;
			var reportDef = pageReport.Report;
			// A document with no data, or no document, yields null subreport info rather than an
			// exception here.
			var subreportsInfo = pageReport?.Document?.Data?.Subreports;
			var subReportService = new Rendering.Subreports.SubreportService(reportDef, reportStore, subreportsInfo);
			var context = new ReportBuilder.Context(reportDef, resourceLocator, reportStore, subReportService, null);
			var reportQuery = ReportBuilder.Build(context, reportDef, ignoreUnusedParamsAndFilters);
			// The name stored here is the same one the context callback below compares against to
			// recognise the main report.
			pageReport.InternalName = reportQuery.Name;
			return EngineDataProcessor.FetchData(
				reportQuery,
				reportName => new EngineDataProcessor.DataExecutionContext { DataSets = reportDef.DataSets.OfType<PageReportModel.DataSet>().ToArray(), DataSources = reportDef.DataSources.OfType<PageReportModel.DataSource>().ToArray(), ReportParameters = reportDef.ReportParameters.OfType<PageReportModel.ReportParameter>().ToArray() },
				resourceLocator,
				(rep, userParameters) =>
				{
					// Reports are matched by name only, so a subreport with the query's name would
					// get the main context.
					var isMain = rep.Name == reportQuery.Name;
					if (!isMain)
						return makeContext(pageReport, userParameters, rep.Name);
					return evaluationContext;
				}, cancellationToken, null,
				name => LocatorFn(reportStore.GetReport(name), pageReport.Document.LocateDataSourceFn),
				name => CredentialsFn(reportStore.GetReport(name), pageReport.Document.ResolveCredentialsFn),
				interactiveSort: null, pr);
		}

		/// <summary>
		/// Binds the report name so the resolver knows which report a data source belongs to.
		/// </summary>
		private static Func<PageReportModel.DataSource, Rendering.DataProcessing.LoginPasswordCredentials> CredentialsFn(PageReportModel.Report report, ResolveCredentials resolveCredentials)
		{
			return parameters => resolveCredentials(parameters, report.Name);
		}

		/// <summary>
		/// Rebuilds the arguments with this report's definition while keeping the engine's data
		/// set, parameters and name.
		/// </summary>
		private static Func<LocateDataSourceArgs, object> LocatorFn(PageReportModel.Report report, Func<LocateDataSourceArgs, object> locateDataSource)
		{
			return args => locateDataSource(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name));
		}

		/// <summary>
		/// Recomputes the tree from an existing snapshot, so no queries are run here, only
		/// regrouping with the given parameters and sort state.
		/// </summary>
		public static DataTree<object>.Snapshot RebuildResultTree(
			PageReportModel.Report report, DataParameter[] parameters,
			ReportStore reportStore,
			MakeContextFn makeContext,
			ReportDataSnapshot reportDataSnapshot,
			InteractiveSortState interactiveSortState)
		{
			return DataTreeBuilder.RebuildResultTree(reportDataSnapshot, parameters,
				(rep, userParameters) =>
				{
					// Every report, the main one included, gets a context from makeContext here,
					// with no PageReport.
					var contextRep = makeContext(null, userParameters, rep.Name);
					return contextRep;
				}, interactiveSortState);
		}
	}
}
