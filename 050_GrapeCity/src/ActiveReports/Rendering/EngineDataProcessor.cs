using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using Report = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using Action = System.Action;
using DataParameter = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter;

namespace GrapeCity.ActiveReports.Rendering
{
	using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	/// <summary>
	/// Provides functionality for fetching report data.
	/// </summary>
	public static class EngineDataProcessor
	{
		/// <summary>
		/// Fetches the data.
		/// </summary>
		/// <param name="query">The query.</param>
		/// <param name="getContext">A function that returns report execution context for the specified report name.</param>
		/// <param name="makeExpressionContext">A function that creates an expression context.</param>
		/// <param name="token">Cancellation token.</param>
		/// <param name="parameters">Report parameters.</param>
		/// <param name="locateDataSource">A function that returns a function for a specified report name.
		/// The function returned creates ADO.NET IDbConnection for an argument of type <see cref="DataSource">DataSource</see>
		/// and optionally updates a <see cref="IDataSet">IDataSet</see>, <see cref="DataSource">DataSource</see> and/or QueryParameters.
		/// If this parameter is null, the DataSource and IDataSet objects are passed directly to a corresponding ADO.NET data driver.</param>
		/// <param name="resolveCredentials">A function that returns a function for a specified report name.
		/// The function returned acquires user credentials for the specified data source.</param>
		/// <param name="sortState">Optional interactive sort state.</param>
		/// <param name="dpf">Optional IDataProvidersFactory instance. If specified, allows to obtain IDbCommand instance directly from a DataSource.</param>
		/// <returns>Report data snapshot.</returns>
		public static ReportDataSnapshot FetchData(Report query, Func<string, DataExecutionContext> getContext,
				ResourceLocator resourceLocator,
				Func<Report, DataParameter[], IExpressionContext> makeExpressionContext,
				CancellationToken token,
				DataParameter[] parameters,
				Func<string, Func<LocateDataSourceArgs, object>> locateDataSource,
				Func<string, Func<DataSource, LoginPasswordCredentials>> resolveCredentials,
				InteractiveSortState sortState = null,
				IDataProvidersFactory dpf = null
			)
		{
			var config = new FetchDataConfig
			{
				GetContextFn = getContext,
				ResolveCredentials = resolveCredentials,
				LocateDataSource = locateDataSource,
				ResourceLocator = resourceLocator,
				DataProvidersFactory = dpf ?? DataProvidersFactory.Default,
				MakeExpressionContextFn = makeExpressionContext,
			};
			return FetchData(query, token, new InteractiveState { Sorting = sortState }, config);
		}

		internal class FetchDataConfig
		{
			public Func<string, DataExecutionContext> GetContextFn;
			public ResourceLocator ResourceLocator;
			public Func<Report, DataParameter[], IExpressionContext> MakeExpressionContextFn;

			public Func<string, Func<LocateDataSourceArgs, object>> LocateDataSource;
			public Func<string, Func<DataSource, LoginPasswordCredentials>> ResolveCredentials;
			public bool PrefetchData;
			public bool Slicable;
			public IDataProvidersFactory DataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.DataProvidersFactory.Default;
		}
		internal static ReportDataSnapshot FetchData(Report query, CancellationToken token, InteractiveState state,
			FetchDataConfig config)
		{
			// Finalizers are collected while record sets are created and handed to the snapshot,
			// which then owns the cleanup of the opened resources.
			var finalizers = new List<Action>();

			var reportContextFn = MakeReportContextFn(token, finalizers, config);

			// This engine's DataProcessor has one run, which gives the aggregate and data trees (no
			// sliceable run, no records tree).
			var result = DataProcessor.Run(query, reportContextFn, state);

			return new ReportDataSnapshot(query, result.AggregateTree, result.DataTree, finalizers);
		}

		private static ReportContextFn MakeReportContextFn(CancellationToken token, List<Action> finalizers,
			FetchDataConfig config)
		{
			// Data sets and data sources are looked up through GetContextFn by report name, so
			// subreports use their own context.
			var getRecordSetFn = RecordSetFactory.CreateRecordSetProvider(def => config.GetContextFn(def.Name).DataSets,
				finalizers, (reportName, exprContext) =>
				{
					var dataSources = config.GetContextFn(reportName).DataSources;
					var evalFn = MakeEvalFunc(exprContext);
					var dpf = config.DataProvidersFactory;
					var resourceLocator = config.ResourceLocator;
					var locateDataSource = config.LocateDataSource?.Invoke(reportName);
					// Credentials are resolved once per data source for each command builder, so
					// the user is not asked again for each data set.
					var resolveCredentials = config.ResolveCredentials?.Invoke(reportName).Memoize();

					return RecordSetFactory.CreateCommandBuilder(dataSources, evalFn, dpf, resourceLocator, locateDataSource,
						resolveCredentials);
				}, token, config.PrefetchData);

			return ReportContextFactory.CreateReportContextFn(config.MakeExpressionContextFn, getRecordSetFn);
		}

		internal static Func<IDataSet, IEnumerable<Record>> CreateGetRecordSetFn(this GrapeCity.ActiveReports.PageReportModel.Report report, ResourceLocator resourceLocator,
			DataTreeBuilderConfig config)
		{
			return report.CreateGetRecordSetFn(resourceLocator, () => null, config?.DataProviders, config?.LocateDataSource?.Convert<Func<LocateDataSourceArgs, object>, Func<LocateDataSourceArgs, object>>(func => (args => func(new LocateDataSourceArgs(report, args.DataSet, args.Parameters, args.Name)))), config?.ResolveCredentials?.Convert<ResolveCredentials, Func<DataSource, LoginPasswordCredentials>>(func => dataSource => func(dataSource, report.Name)));
		}

		internal static Func<IDataSet, IEnumerable<Record>> CreateGetRecordSetFn(
            this GrapeCity.ActiveReports.PageReportModel.Report report, 
            ResourceLocator resourceLocator, 
            Func<IEvaluationContext> getExprCtx,
			IDataProvidersFactory dataProviders,
			Func<LocateDataSourceArgs, object> locateDataSource,
			Func<DataSource, LoginPasswordCredentials> resolveCredentials)
		{
			// The cache lives for as long as the returned function does and is shared by every
			// call to it; Dictionary is not thread-safe, so concurrent calls to one returned
			// function are not supported.
			var recordSetsCache = new Dictionary<RecordSetKey, RecordSet>();

			return dataSet =>
			{
				// A null data set is rejected with ArgumentOutOfRangeException instead of
				// ArgumentNullException.
				if (dataSet == null) throw new ArgumentOutOfRangeException(nameof(dataSet));
				if (dataSet.IsNested()) throw new NotSupportedException(Resources.ParameterValuesCannotUseNestedDataSets);

				// A new context is built on every call from the report's current data sets, data
				// sources and parameters, so changes to the report model show up in later calls.
				var dataExecutionContext = new DataExecutionContext
				{
					DataSets = report.DataSets.OfType<DataSet>().ToArray(),
					DataSources = report.DataSources.ToArray(),
					ReportParameters = report.ReportParameters.ToArray(),

				};
				var cmd = CreateCommand(dataSet, null, dataExecutionContext, getExprCtx(), 
                    resourceLocator, locateDataSource, resolveCredentials, dataProviders ?? DataProvidersFactory.Default);

				// The command runs and its records are read before the cache is checked, so a
				// cache hit still executes the query; the cache only decides which RecordSet
				// instance is returned.
				var records = GetRecordSet(dataSet,
							cmd, getExprCtx(), new CancellationToken());
				// The key evaluates the query parameters against a fresh getExprCtx() result,
				// separate from the ones used to build and run the command, so it reflects the
				// context at this moment.
				RecordSetKey commandKey = new RecordSetKey(cmd, dataSet, getExprCtx());
                if (recordSetsCache.TryGetValue(commandKey, out var res))
                {
                    return res;
                }
                // Always true after the failed TryGetValue above, since the cache is only touched
                // from this closure.
                if (!recordSetsCache.ContainsKey(commandKey))
                {
                    recordSetsCache.Add(commandKey, records);
				}
				return records;
				
			};
		}

		private static IDbCommand CreateCommand(IDataSet dataSet, DataParameter[] dataParameters, DataExecutionContext context,
			IExpressionContext evaluationContext,
			ResourceLocator resourceLocator,
			Func<LocateDataSourceArgs, object> locateDataSource,
			Func<DataSource, LoginPasswordCredentials> resolveCredentials,
			IDataProvidersFactory dataProviders)
		{
			var cmdFn = RecordSetFactory.CreateCommandBuilder(context.DataSources, MakeEvalFunc(evaluationContext), dataProviders, resourceLocator, locateDataSource, resolveCredentials);

			return cmdFn(dataSet, null, dataParameters);
		}

		private static RecordSet GetRecordSet(IDataSet dataSet, IDbCommand cmd,
			IExpressionContext evaluationContext, CancellationToken token)
		{
			var records = RecordsAdapter.GetRecords(cmd, dataSet, evaluationContext, token);

			return new RecordSet(records);
		}

		/// <summary>
		/// Creates a expression value evaluation function.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>A function that evaluates expressions using the context provided.</returns>
		public static Func<ExpressionInfo, object> MakeEvalFunc(IExpressionContext context)
		{
			return expr => Evaluate(expr, context);
		}

		/// <summary>
		/// Evaluates expressions.
		/// </summary>
		/// <param name="expr">An expression to be evaluated.</param>
		/// <param name="context">The context.</param>
		/// <returns>A result of evaluation.</returns>
		public static object Evaluate(ExpressionInfo expr, IExpressionContext context)
		{
			// A missing expression evaluates to null instead of failing.
			if (expr == null)
				return null;

			// The expression is compiled on every call; the result is converted to a plain CLR
			// object.
			return Eval.Compile(expr).Invoke(Eval.CreateContext(context)).ToObject();
		}
		/// <summary>
		/// Report execution context.
		/// </summary>
		public class DataExecutionContext
		{
			/// <summary>
			/// Data sources.
			/// </summary>
			public DataSource[] DataSources { get; set; }
			/// <summary>
			/// Data sets.
			/// </summary>
			public DataSet[] DataSets { get; set; }
			/// <summary>
			/// Report parameters for this context.
			/// </summary>
			public ReportParameter[] ReportParameters { get; set; }
		}
	}
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal class RecordSetKey
	{
		private readonly string _keyValue;

		private string KeyValue => _keyValue;

		public RecordSetKey(IDbCommand recordSetCmd, IDataSet dataSet, IEvaluationContext context)
		{
			// The key starts with the data set name. Without parameter references in the command
			// text and without query parameters, the name alone is the key, so every call for that
			// data set maps to one entry.
			_keyValue = dataSet.Name;
			if (!dataSet.Query.CommandText.HasParamsRefs() &&
			    (dataSet.Query.QueryParameters == null || dataSet.Query.QueryParameters.Count <= 0)) return;
			try
			{
				// The command text is included because after evaluation it can differ between
				// calls for the same data set.
				_keyValue = KeyValue + recordSetCmd.CommandText;
				foreach (var queryParameter in dataSet.Query.QueryParameters)
				{
					// A null value becomes the text "null", so a null value and the literal string
					// "null" give the same key.
					var parameterValue = GrapeCity.ActiveReports.Rendering.EngineDataProcessor.Evaluate(queryParameter.Value, context) ?? "null";
					var pv = parameterValue.ToString();
					// For an array, ToString() on the array yields only its type name, so each
					// element is appended to tell multi-value parameters apart; for example,
					// values 1 and 2 give the type name followed by "12".
					if (parameterValue is object[] objectValueArray)
					{
						foreach (object value in objectValueArray)
						{
							pv += value?.ToString() ?? "null";
						}
					}

					// Name=value pairs are appended with no separator, in declaration order, so
					// different parameter splits can produce equal keys.
					_keyValue = KeyValue + $"{queryParameter.Name}={pv}";
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Equality and hashing use only the built string, so two keys match exactly when their
		/// strings are equal.
		/// </summary>
		public override int GetHashCode()
		{
			return KeyValue.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is RecordSetKey k && KeyValue == k.KeyValue;
		}
	}
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ReportContextFactory
	{
		internal static ReportContextFn CreateReportContextFn(Func<Report, DataParameter[], IExpressionContext> makeExprContext, Func<Report, IExpressionContext, RecordSetProvider> recordSetProviderFn)
		{
			return (r, d) =>
			{
				var ctx = makeExprContext(r, d);

				// With no record set provider the context has no data access and can only evaluate
				// expressions.
				return recordSetProviderFn == null 
					? new ReportContext(null, ctx) 
					: new ReportContext(recordSetProviderFn(r, ctx), ctx);
			};
		}
	}
}
