/*
 * Fetches data for a page report. The report definition is compiled into a query with
 * ReportBuilder, and the query goes to EngineDataProcessor along with callbacks that supply data
 * sets, data sources, parameters, evaluation contexts, data source location and credentials. The
 * public FetchData builds the root evaluation context with MakeContext and uses the report's own
 * store. RebuildResultTree reshapes an already fetched snapshot through DataTreeBuilder, given
 * parameters and an interactive sort state.
 */
using System;
using System.Threading;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports
{
	static class ReportDataProcessor
	{
		public delegate IEvaluationContext MakeContextFn(PageReport pageReport, DataParameter[] parameters, string reportName);

		public static ReportDataSnapshot FetchData(PageReport report, bool handleEmptyGroups = true, IDataProvidersFactory dpf = null)
		{
			// Uses CancellationToken.None, so a fetch started here cannot be cancelled.
			return FetchData(report, MakeContext(report), report.GetStore(), null, CancellationToken.None, handleEmptyGroups, dpf);
		}

		public static IEvaluationContext MakeContext(PageReport pageReport)
		{
			return ReportEval.MakeContext(pageReport.Report, pageReport.ThemeService, new ReportInformationService(pageReport.ReportFolder, pageReport.ReportName), pageReport.ResourceLocator, null);
		}

		private static ReportDataSnapshot FetchData(PageReport pageReport, IExpressionContext evaluationContext, ReportStore reportStore, MakeContextFn makeContext, CancellationToken token, bool handleEmptyGroups = true, IDataProvidersFactory dpf = null)
		{
			var resourceLocator = pageReport.ResourceLocator;
			var reportDef = pageReport.Report;
			// When Document or its Data is null, the subreport info is null and is passed on as
			// such.
			var subreportsInfo	= pageReport?.Document?.Data?.Subreports;

			var subreportService = new SubreportService(reportDef, reportStore, subreportsInfo);

			var builderContext = new ReportBuilder.Context(reportDef, resourceLocator, reportStore, subreportService, null);
			var reportQuery = ReportBuilder.Build(builderContext, reportDef, handleEmptyGroups);

			// The query's name is stored on the report, and the context callback below compares
			// against that same name to recognize the root report.
			pageReport.InternalName = reportQuery.Name;

			// The data execution callback ignores its argument and always describes the top-level
			// report's data sets, sources and parameters, filtered by OfType to the expected
			// element types.
			return EngineDataProcessor.FetchData(reportQuery, _ => new EngineDataProcessor.DataExecutionContext
			{
				DataSets = reportDef.DataSets.OfType<DataSet>().ToArray(),
				DataSources = reportDef.DataSources.OfType<DataSource>().ToArray(),
				ReportParameters = reportDef.ReportParameters.OfType<ReportParameter>().ToArray()
			}, resourceLocator, ((def, dataParams) =>
			{
				// The root report, matched by name, reuses the prepared evaluation context; any
				// other definition, such as a subreport, gets a fresh context from makeContext
				// with its own data parameters.
				return def.Name == reportQuery.Name ? evaluationContext : makeContext(pageReport, dataParams, def.Name);
			}), token, null, ((reportName) =>
			{
				// The locator and credentials callbacks look up the named report in the store on
				// each call and bind it into the document's handlers.
				return LocatorFn(reportStore.GetReport(reportName), pageReport.Document.LocateDataSourceFn);
			}), (reportName) =>
			{
				return CredentialsFn(reportStore.GetReport(reportName), pageReport.Document.ResolveCredentialsFn);
			}, null, dpf);
		}
		/// <summary>
		/// Wraps the resolver so each data source is resolved together with the bound report's
		/// name.
		/// </summary>
		private static Func<DataSource, LoginPasswordCredentials> CredentialsFn(Report report, ResolveCredentials resolveCredentials)
		{
			return (dataSource) =>
			{
				return resolveCredentials(dataSource, report.Name);
			};
		}

		/// <summary>
		/// Rebuilds the locate arguments with the bound report in place of the incoming one,
		/// keeping the data set, parameters and name.
		/// </summary>
		private static Func<LocateDataSourceArgs, object> LocatorFn(Report report, Func<LocateDataSourceArgs, object> locateDataSource)
		{
			return (args =>
			{
				return locateDataSource(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name));
			});
		}

		public static DataTree<object>.Snapshot RebuildResultTree(GrapeCity.ActiveReports.PageReportModel.Report report, DataParameter[] parameters, ReportStore reportStore, MakeContextFn makeContext, ReportDataSnapshot data, InteractiveSortState sortState)
		{
			return DataTreeBuilder.RebuildResultTree(data, parameters, ((def, dataParams) =>
			{
				// makeContext receives a null PageReport here, so the supplied function must not
				// rely on it during a rebuild.
				return makeContext(null, dataParams, def.Name);
			}), sortState);
		}
	}
}
