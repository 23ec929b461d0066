/*
 * Fetches report data by handing a query to the data engine's DataProcessor, together with a
 * per-report context function that builds expression contexts and record set providers from
 * caller-supplied callbacks. Those callbacks are collected in FetchDataConfig, and each is looked
 * up by report name when it is needed. Queries run during processing are collected in a list that
 * ends up in the returned ReportDataSnapshot. A separate path builds cached record set fetchers
 * for a single data set of a page report, which are used to get parameter values, and Evaluate
 * compiles and runs one expression against an expression context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using Report = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;
using IEvaluationContext = GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext;


namespace GrapeCity.ActiveReports.Rendering
{
	public static class EngineDataProcessor
	{
		/// <summary>
		/// Public entry point that packs the loose callbacks into a FetchDataConfig, with
		/// PrefetchData left at false. It also wraps sortState into an InteractiveState, so a null
		/// sortState gives an interactive state with no sorting.
		/// </summary>
		public static ReportDataSnapshot FetchData(
			Report query,
			Func<string, DataExecutionContext> getContext,
			ResourceLocator resourceLocator,
			Func<Report, DataParameter[], IExpressionContext> makeExpressionContext,
			CancellationToken token,
			DataParameter[] parameters,
			Func<string, Func<IDataSet, IReadOnlyList<DataParameter>, object>> locateDataSource,
			Func<string, Func<DataSource, LoginPasswordCredentials>> resolveCredentials,
			InteractiveSortState sortState = null,
			IDataProvidersFactory dpf = null)
		{
			// A null dpf falls back to the shared DataProvidersFactory.Instance, the same value as
			// the field's own default.
			var configParams = new FetchDataConfig
			{
				GetContextFn = getContext,
				ResolveCredentials = resolveCredentials,
				LocateDataSource = locateDataSource,
				ResourceLocator = resourceLocator,
				DataProvidersFactory = dpf ?? DataProvidersFactory.Instance,
				MakeExpressionContextFn = makeExpressionContext
			};
			return FetchData(query, token, new InteractiveState() { Sorting = sortState }, configParams);
		}

		internal static ReportDataSnapshot FetchData(
			Report query,
			CancellationToken token,
			InteractiveState interactiveState,
			FetchDataConfig configParams)
		{
			// The record set provider fills this list while DataProcessor.Run executes, so it must
			// be the same instance that is passed to the snapshot below.
			var executedQueries = new List<Action>();

			var contextFn = MakeReportContextFn(token, executedQueries, configParams);


			var result = DataProcessor.Run(query, contextFn, interactiveState);

			return new ReportDataSnapshot(query, result.AggregateTree, result.DataTree, executedQueries, 1);
		}

		/// <summary>
		/// Builds the delegate DataProcessor calls for each report. The record set provider
		/// resolves data sets and command builders lazily, through GetContextFn keyed by the
		/// report's name, so nothing is fetched until the engine asks for it.
		/// </summary>
		private static ReportContextFn MakeReportContextFn(
			CancellationToken token,
			List<Action> executedQueries,
			FetchDataConfig config)
		{
			var recordSetProvider = RecordSetFactory.CreateRecordSetProvider(_ =>
			{
				var ctx = config.GetContextFn(_.Name);
				return ctx.DataSets;
			}, executedQueries, (reportName, exprCtx) =>
			{
				var ctx = config.GetContextFn(reportName);
				var dataSources = ctx.DataSources;

				// Expressions in data source and query definitions are evaluated against the
				// expression context the engine hands in for this report.
				Func<ExpressionInfo, object> evalFunc = MakeEvalFunc(exprCtx);
				IDataProvidersFactory dpf = config!.DataProvidersFactory;

				ResourceLocator resourceLocator = config!.ResourceLocator;
				var locateDataSource = config!.LocateDataSource?.Invoke(reportName);
				// The credentials resolver for this report is wrapped by FuncExtensions.Memoize,
				// and is left null when no resolver was configured.
				var resolveCredentials = config!.ResolveCredentials == null ? null : FuncExtensions.Memoize(config!.ResolveCredentials(reportName), true, null, null);

				return RecordSetFactory.CreateCommandBuilder(dataSources, evalFunc, dpf, resourceLocator, locateDataSource, resolveCredentials);
			}, token, config!.PrefetchData
			);

			return ReportContextFactory.CreateReportContextFn(config!.MakeExpressionContextFn, recordSetProvider);
		}

		/// <summary>
		/// Adapts a DataTreeBuilderConfig to the general overload by binding the report into its
		/// locate and credentials callbacks. The expression context is always null here, so
		/// parameter values are evaluated without one. A null config gives null callbacks and the
		/// default provider factory.
		/// </summary>
		internal static Func<IDataSet, IEnumerable<Record>> CreateGetRecordSetFn(
			this GrapeCity.ActiveReports.PageReportModel.Report report, 
			ResourceLocator resourceLocator, 
			DataTreeBuilderConfig config)
		{
			return report.CreateGetRecordSetFn(
				resourceLocator: resourceLocator,
				getExprCtx: () => null,
				dataProviders: config?.DataProviders,
				locateDataSource: config?.LocateDataSource == null ? null : new Func<IDataSet, IReadOnlyList<DataParameter>, object>((dataSet, dataParameters) => config.LocateDataSource(new LocateDataSourceArgs(report, dataSet, dataParameters))),
				resolveCredentials: config?.ResolveCredentials == null ? null : new Func<DataSource, LoginPasswordCredentials>(_ => config.ResolveCredentials(_, report.Name))
			);
		}

		internal static Func<IDataSet, IEnumerable<Record>> CreateGetRecordSetFn(
			this GrapeCity.ActiveReports.PageReportModel.Report report, 
			ResourceLocator resourceLocator,  
			Func<IEvaluationContext> getExprCtx,
			IDataProvidersFactory dataProviders,
			Func<IDataSet, IReadOnlyList<DataParameter>, object> locateDataSource,
			Func<DataSource, LoginPasswordCredentials> resolveCredentials
			)
		{
			// The cache belongs to this returned delegate, so each call to CreateGetRecordSetFn
			// starts with an empty cache that lasts as long as the delegate does.
			var cache = new Dictionary<RecordSetCacheKey, RecordSet>();
			return dataSet =>
			{
				if (dataSet == null)
				{
					throw new ArgumentOutOfRangeException(nameof(dataSet));
				}

				// Nested data sets are rejected because the data execution context built below
				// holds only the report's top-level collections.
				if (dataSet.IsNested())
				{
					throw new NotSupportedException(Resources.ParameterValuesCannotUseNestedDataSets);
				}

				// The execution context is rebuilt from the report's data sets, sources and
				// parameters on every call, so changes to the report between calls are picked up.
				var command = CreateCommand(dataSet, null,
					new DataExecutionContext()
					{
						DataSets = report.DataSets.OfType<DataSet>().ToArray(),
						DataSources = report.DataSources.ToArray(),
						ReportParameters = report.ReportParameters.ToArray()
					},
					getExprCtx(),
					resourceLocator, 
					locateDataSource,
					resolveCredentials,
					dataProviders ?? DataProvidersFactory.Instance
				);
			
				var recordSet = GetRecordSet(dataSet, command, getExprCtx(), CancellationToken.None);
				
				// The key is built from the command and the evaluated query parameters. On a hit,
				// the RecordSet cached earlier is returned in place of the one just built, so
				// equal keys always give the same instance.
				var key = new RecordSetCacheKey(command, dataSet, getExprCtx());
				if (cache.TryGetValue(key, out var result))
				{
					return result;
				}

				if (!cache.ContainsKey(key))
				{
					cache.Add(key, recordSet);
				}

				return recordSet;
			};
		}

		/// <summary>
		/// Builds a command for one data set by creating a command builder over the context's data
		/// sources and invoking it at once. The parameters array is passed straight through, and
		/// the only caller shown passes null.
		/// </summary>
		private static IDbCommand CreateCommand(
			IDataSet dataSet, 
			DataParameter[] parameters,
			DataExecutionContext context, 
			IExpressionContext exprCtx, 
			ResourceLocator resourceLocator,
			Func<IDataSet, IReadOnlyList<DataParameter>, object> locateDataSource,
			Func<DataSource, LoginPasswordCredentials> resolveCredentials,
			IDataProvidersFactory dataProviders)
		{
			var commandFn = RecordSetFactory.CreateCommandBuilder(context.DataSources, 
				MakeEvalFunc(exprCtx),
				dataProviders, 
				resourceLocator, 
				locateDataSource,
				resolveCredentials);

			return commandFn(dataSet, null, parameters);
		}

		private static RecordSet GetRecordSet(IDataSet dataSet, IDbCommand command, IExpressionContext exprCtx, CancellationToken cancellationToken )
		{
			return new RecordSet(
				RecordsAdapter.GetRecords(command, dataSet, exprCtx, cancellationToken, null),
				null
				);
		}

		/// <summary>
		/// The returned delegate captures context, so every expression it evaluates uses that same
		/// context.
		/// </summary>
		public static Func<ExpressionInfo, object> MakeEvalFunc(IExpressionContext context)
		{
			return _ => Evaluate(_, context);
		}

		/// <summary>
		/// A null expression evaluates to null without compiling anything. Otherwise the expression
		/// is compiled with no compile context on every call, then run in an evaluation context
		/// made from the given expression context, and its result is converted to a plain object.
		/// </summary>
		public static object Evaluate(ExpressionInfo expr, IExpressionContext context)
		{
			object result;
			if (expr == null)
			{
				result = null;
			}
			else
			{
				var compileContext = (Eval.CompileContext) null;
				result = Eval.Compile(expr, compileContext).Invoke(Eval.CreateContext(context)).ToObject();
			}
			return result;
		}

		/// <summary>
		/// Necessary parameters to perform preprocessing with data fetching.
		/// </summary>
		internal class FetchDataConfig
		{
			/// <summary>
			/// Function that gets essential context data for preprocessing
			/// </summary>
			public Func<string, DataExecutionContext> GetContextFn;

			/// <summary>
			/// ResourceLocator for reading report's files references, which are present in expressions of the report.
			/// </summary>
			public ResourceLocator ResourceLocator;

			/// <summary>
			/// Function that creates an expression context object that is suitable for the report and given report parameters.
			/// </summary>
			public Func<Report, DataParameter[], IExpressionContext> MakeExpressionContextFn;

			/// <summary>
			/// Given a report name, returns that report's data source locator, or null when none is
			/// configured. MakeReportContextFn skips the call entirely when this field is null.
			/// </summary>
			public Func<string, Func<IDataSet, IReadOnlyList<DataParameter>, object>> LocateDataSource;

			/// <summary>
			/// Evaluates credetials for DataProvider.
			/// </summary>
			public Func<string, Func<DataSource, LoginPasswordCredentials>> ResolveCredentials;

			/// <summary>
			/// Prefetch data source data
			/// </summary>
			public bool PrefetchData = false;

			/// <summary>
			/// FetchData overwrites this field, using the shared instance only when no factory is
			/// supplied.
			/// </summary>
			public IDataProvidersFactory DataProvidersFactory = Data.DataProvidersFactory.Instance;
		}

		

		/// <summary>
		/// Report data pieces returned by FetchDataConfig.GetContextFn for a report name.
		/// CreateGetRecordSetFn also builds one directly from a page report.
		/// </summary>
		public class DataExecutionContext
		{
			/// <summary>
			/// Data sources of the report.
			/// </summary>
			public DataSource[] DataSources { get; set; }

			/// <summary>
			/// Data sets of the report.
			/// </summary>
			public DataSet[] DataSets { get; set; }

			/// <summary>
			/// Parameters of the report.
			/// </summary>
			public ReportParameter[] ReportParameters { get; set; }
		}
	}

}
