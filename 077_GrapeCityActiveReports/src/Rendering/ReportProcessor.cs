using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using DataEngine = GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>
	/// Processes a report to produce its result.
	/// </summary>
	/// <example>
	/// <code source="..\..\..\Documentation\DataSources\ReportProcessor.cs" region="Process" lang="C#" />
	/// </example>
	public sealed class ReportProcessor
	{
		/// <summary>
		/// Default constructor for the <see cref="ReportProcessor"/> class.
		/// </summary>
		/// <param name="report">The Report object that defines the report.</param>
		/// <param name="resourceLocator">Provides access to the the resources required to process the report.</param>
		/// <param name="config">Report configuration parameter.</param>
		/// <param name="snapshot">The data snapshot to be used to generate the report. If not specified, interactive data
		/// will be used to generate the report.</param>
		/// <param name="services">The service container.</param>
		/// <param name="customContext">Custom variables that are available in the report expressions as CustomContext.</param>
		public ReportProcessor(PageReportModel.Report report,
			ResourceLocator resourceLocator = null,
			DataTreeBuilderConfig config = null,
			IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null,
			ReportSnapshot snapshot = null,
			IServiceProvider services = null)
		{
			_report = report ?? throw new ArgumentNullException(nameof(report));
			_resourceLocator = resourceLocator ?? new DefaultResourceLocator();
			_dataTreeBuilderConfig = config;
			PreValidation = true;
			Data = snapshot;
			_services = services;
			_reportInformationService = null;
			if (services != null)
				_reportInformationService = (IReportInformationService)services
					.GetService(typeof(IReportInformationService));
			// Without a service supplied by the caller, a default one is created from the report
			// name so that execution time can always be recorded.
			if (_reportInformationService == null)
				_reportInformationService = new ReportInformationService(string.Empty, _report.Name);

			var evaluationSetup = DataTreeBuilder.CreateParamsAndEvalCtx(_report,
				_resourceLocator,
				null,
				_dataTreeBuilderConfig,
				_reportInformationService,
				customContext,
				snapshot != null);
			EvaluationContext = evaluationSetup.Item1;
			_reportParameters = evaluationSetup.Item2;
			_customContext = customContext;
			// Prepare initial slicer state
			var slicerState = RenderingTree.Tools.SlicersHelper.EvaluateInitialState(report, resourceLocator, _dataTreeBuilderConfig);
			_interactiveStateStore = new Components.InteractiveStateStore(slicerState);
		}
		/// <summary>
		/// Get or set the ResourceLocator.
		/// </summary>
		public ResourceLocator ResourceLocator
		{
			get => _resourceLocator;
			set => _resourceLocator = value;
		}
		/// <summary>
		/// Holds the Report Data.
		/// </summary>
		public ReportSnapshot Data { get; internal set; }
		/// <summary>
		/// List of report parameters. Allows to change parameters values. Changing parameter values will trigger data refresh. Report layout will be refreshed on next Process method call. 
		/// </summary>
		public Core.Rendering.ReportParameters.ParameterCollection Parameters => _reportParameters.Parameters;

		internal Core.Rendering.IEvaluationContext EvaluationContext { get; private set; }

		public bool PreValidation { get; set; }
		/// <summary>
		/// Processes a report definition and produces an in-memory rendering of the report using the interactive data.
		/// The interactive data is bound to the report and ready to be rendered for an initial display.
		/// </summary>
		/// <param name="forceParameterDataRefresh">if set to <c>true</c> [force parameter data refresh].</param>
		public Extensibility.Rendering.Components.IReport Process(bool forceParameterDataRefresh, bool skipValidation = false) =>
			Process(false, forceParameterDataRefresh, CancellationToken.None, skipValidation);

		/// <summary>
		/// Processes a report definition and produces an in-memory rendering of the report using the interactive data.
		/// The interactive data is bound to the report and ready to be rendered for an initial display.
		/// </summary>
		/// <param name="token">Cancellation token.</param>
		/// <param name="forceParameterDataRefresh">if set to <c>true</c> [force parameter data refresh].</param>
		/// <param name="skipValidation">if set to <c>true</c> [skip validation].</param>
		/// <param name="interactiveActions">Interactive actions for toggleable containers</param>
		public Extensibility.Rendering.Components.IReport Process(bool forceParameterDataRefresh, CancellationToken token, bool skipValidation = false, Core.Rendering.Interactivity.ActionKey[] interactiveActions = null) =>
			Process(false, forceParameterDataRefresh, token, skipValidation, interactiveActions);

		private DataEngine.InteractiveState InteractiveState => new DataEngine.InteractiveState()
		{
			Slicers = _interactiveStateStore.SlicersStates.Slicers.ToArray(),
			Sorting = _interactiveStateStore.SortStates
		};

		/// <summary>
		/// Processes the report.
		/// </summary>
		/// <param name="forceDataRefresh">Forces the data rebuild.</param>
		/// <param name="forceParameterDataRefresh">if set to <c>true</c> [force parameter data refresh].</param>
		/// <param name="token">Cancellation token.</param>
		/// <param name="skipValidation">Skip parameter validation</param>
		/// <param name="interactiveActions">Interactive actions for toggleable containers.</param>
		public Extensibility.Rendering.Components.IReport Process(
				bool forceDataRefresh,
				bool forceParameterDataRefresh,
				CancellationToken token,
				bool skipValidation = false,
				Core.Rendering.Interactivity.ActionKey[] interactiveActions = null)
		{
			if (forceParameterDataRefresh)
				_reportParameters.RefreshParameterData();

			// A forced refresh also resets sort and slicer state, so the rebuilt data starts from
			// its initial interactive state.
			if (forceDataRefresh)
			{
				_interactiveStateStore.Reset();
				Data = null;
			}

			var report = ProcessReport(skipValidation, token, interactiveActions);
			if (_evalMessageGetter != null)
			{
				report.SetEvaluationMessage(_evalMessageGetter);
			}
			report.EvaluationPosition = _evalPosition;
			return report;
		}

		private Core.Rendering.Tablix2.RenderedReport ProcessReport(bool skipValidation, CancellationToken cancel, Core.Rendering.Interactivity.ActionKey[] interactiveActions)
		{
			var subReport = Data?.IsSubReport == true;

			if (PreValidation)
			{
				// Validating the report elements to throw appropriate exception during processing itself
				var pageReportModelValidator = PageReportModel.Validator.Create(PageReportModel.ValidationMode.BeforeProcessing);
				try
				{
					pageReportModelValidator.Validate(_report);
				}
				catch (Rdl.Validation.ValidationReportException ex)
				{
					// Invalid field elements are rethrown unchanged; other validation errors that
					// name a data set are reported as a failed connection for that data set, and
					// everything else is rethrown.
					if (ex.ErrorCode == Rdl.Validation.ValidationReportException.ErrorCodes.InvalidFieldElement) {
						throw;
					}
					else if (ex.Data.Contains("DataSet"))
					{
						string? dataSetName = ex.Data["DataSet"]?.ToString();

						if (!string.IsNullOrEmpty(dataSetName))
						{
							// If the data source connection is not opened, reported throw the open connection failed exception for user to take proper action.
							throw DataProcessing.DataBindingException.OpenConnectionFailed(dataSetName, ex);
						}
					}

					throw;
				}
			}

			if (!skipValidation)
				ValidateParameters();

			Core.Rendering.Tablix2.RenderingContext2 renderingContext;

			// A sub-report shares the parent's store, interactive state and sub-report service, so
			// sorting, slicers and toggles stay consistent across the parent and its nested
			// reports.
			if (subReport)
			{
				renderingContext = _parentRenderingContext;
				_reportStore = renderingContext.ReportStore;
				_interactiveStateStore = renderingContext.Interactivity;
				_subreportService = renderingContext.SubreportService;
			}
			else
			{
				// Groupings that depend on runtime state make the cached store, query definition
				// and data stale, so all three are dropped and rebuilt on every non-sub-report
				// call.
				switch (_reportStore?.HasDynamicGroupings)
				{
					case true:
						_reportStore = null;
						_dataDef = null;
						Data = null;
						break;
				}
				if (_reportStore == null)
				{
					_reportStore = new ReportStore(_report, _resourceLocator);
				}

				renderingContext = CreateRenderingContext(_report, _reportStore);

				if (Data != null)
				{
					renderingContext.ReportInternalName = Data.Data.ReportDataDefinition.Name;
				}
				_subreportService = renderingContext.SubreportService;
			}
			Dictionary<string, List<Core.Rendering.Data.ReportParameterInfo<object>>> dataParameters = Parameters?
				.ToDictionary(x => x.Name, x => x.Values.OfType<Core.Rendering.ReportParameters.ParameterValue>().Select(y => new Core.Rendering.Data.ReportParameterInfo<object>(y.Label, y.Value)).ToList());
			var snapshot = Data;
			var fromTemplate = snapshot != null && !string.IsNullOrEmpty(snapshot.Template);
			ReportDataSnapshot reportData;
			DataEngine.DataTree<object>.Snapshot dataTree;
			// A snapshot with a template, or one handed down for a sub-report, already holds a
			// result tree, so no query runs here; the parameter comparison below applies only to
			// plain snapshots.
			if (fromTemplate || subReport)
			{
				//snapshot contains result data tree
				reportData = snapshot.Data;

				renderingContext.ReportStore.InitializeSortItemStoreIfEmpty();

				// Sub-report data comes from the parent and has already been checked, so only
				// top-level snapshots are matched against the definition.
				if (!subReport)
				{
					ValidateSnapshot(renderingContext, reportData);
				}

				if (string.IsNullOrEmpty(renderingContext.ReportInternalName))
					renderingContext.ReportInternalName = reportData.ReportDataDefinition.Name;

				ApplyInteractivity(renderingContext, interactiveActions);

				if (fromTemplate)
				{
					// A template snapshot is evaluated against the report rebuilt from the
					// snapshot rather than the live definition, so the evaluation context is
					// replaced.
					EvaluationContext = DataTreeBuilder.CreateSnapshotEvaluationContext(renderingContext.ReportStore.RootReport, null, renderingContext.ResourceLocator, null, null);
				}

				// The stored result tree reflects no sort or slicer state, so it is rebuilt from
				// the aggregate tree only when sorting or slicers are active and an aggregate tree
				// was kept; otherwise the stored tree is used as is.
				dataTree = (reportData.AggregateTree != null &&
				(renderingContext.Interactivity.SortStates.Any() ||
				renderingContext.Interactivity.SlicersStates.Slicers.Any()))
				? DataTreeBuilder.RebuildResultTree(
					reportData,
					renderingContext.ReportStore,
					EvaluationContext,
					InteractiveState,
					null)
				: reportData.ResultTree;
			}
			else if (Data?.Data is not null && !ParametersChanged(Data.Parameters, Parameters))
			{
				//snapshot contains aggregation intermediate tree
				reportData = Data.Data;

				ApplyInteractivity(renderingContext, interactiveActions);

				dataTree = (reportData.AggregateTree != null &&
				(renderingContext.Interactivity.SortStates.Any() ||
				renderingContext.Interactivity.SlicersStates.Slicers.Any()))
				? DataTreeBuilder.RebuildResultTree(
					reportData,
					renderingContext.ReportStore,
					EvaluationContext,
					InteractiveState,
					null)
				: reportData.ResultTree;
			}
			else
			{
				// Build data from interactive connection
				var reportParameterValues = Parameters.Select(x =>
				{
					// An empty value list becomes a null parameter; a multi-value parameter passes
					// the whole array, otherwise only the first value is passed. For example,
					// values {5} give 5, and {5, 7} give {5, 7} only when multi-value.
					object? objVal = null;
					if (x.ValuesArray.Length != 0)
					{
						objVal = x.MultiValue ? x.ValuesArray : x.ValuesArray[0];
					}
					return new DataEngine.DataParameter(x.Name, objVal);
				}).ToArray();

				// Register cancellations
				cancel.Register(() =>
				{
					// Clear snapshot data – next rendering will rebuild data
					Data = null;
				});

				// The query definition is built once and cached; it is cleared only when dynamic
				// groupings force a rebuild.
				var def = _dataDef ?? (_dataDef = DataTreeBuilder.BuildQuery(renderingContext.ReportStore, renderingContext.ConstEvaluator));

				// Interactive actions are applied before data is built so that the sort and slicer
				// state passed to the build includes them.
				ApplyInteractivity(renderingContext, interactiveActions);
				reportData = DataTreeBuilder.BuildData(renderingContext.ReportStore, cancel,
					def,
					_dataTreeBuilderConfig,
					reportParameterValues,
					InteractiveState,
					_reportInformationService, _customContext);
				if (string.IsNullOrEmpty(renderingContext.ReportInternalName))
				{
					renderingContext.ReportInternalName = reportData.ReportDataDefinition.Name;
				}
				dataTree = reportData.ResultTree;
			}

			// A non-interactive report never re-sorts or re-slices, so the aggregate tree is
			// dropped to keep the stored snapshot smaller.
			if (!renderingContext.ReportStore.IsInteractive)
			{
				//remove aggregate tree because it isn't used in rendering
				reportData = reportData.ResetAggregateTree();
			}

			// Sub-report information is gathered only at the top level; nested processors inherit
			// it through the shared rendering context.
			SubreportsInfo? subreportsInfo = null;
			if (!subReport)
			{
				var subreports = renderingContext.ReportStore.GetSubreports(_resourceLocator);
				subreportsInfo = new SubreportsInfo(subreports.Subreports.ToArray(), subreports.Map.ToArray());
			}
			// The snapshot is replaced after every run so that later calls can reuse this data;
			// the evaluation message and signature carry over from the previous snapshot.
			Data = new ReportSnapshot(
				reportData,
				null,
				subreportsInfo,
				Data?.EvaluationMessage,
				Data?.Signature,
				dataParameters);

			var def2 = Data.Data.ReportDataDefinition;
			var rc0 = new Core.Rendering.Tablix2.ReportDataResult(def2.Name, def2.Content, dataTree.Data, EvaluationContext, null, null);
			renderingContext.DataResult = rc0;
			renderingContext.CreateReportItems(_report.Body.ReportItems, rc0);

			var container = CreateServiceContainer();
			var result = new Core.Rendering.Tablix2.RenderedReport(renderingContext, _report, container, rc0, fromTemplate);
			container.SetReport(result);
			renderingContext.Report = result;
			return result;
		}

		private void ValidateParameters()
		{
			// Sub-reports get their parameter values from the parent, so they are not validated
			// here.
			if (_reportParameters is Core.Rendering.Tablix2.FixedParametersManager)
				return; // ignoring validation for a subreport
			// Only query-bound or hidden parameters are checked; the first invalid one is reported
			// by its prompt, or by its name when the prompt is empty.
			var invalidParameter = _reportParameters.Parameters.FirstOrDefault(x => (x.QueryParameter || x.Hidden) && !x.IsValid);
			if (invalidParameter != null)
				throw Core.Rendering.ReportParameters.ReportParameterException.InvalidParameter(string.IsNullOrEmpty(invalidParameter.Prompt) ? invalidParameter.Name : invalidParameter.Prompt,
					invalidParameter.ErrorMessage, invalidParameter.ValidationState);
		}
		private Core.Rendering.Tablix2.ServiceContainer2 CreateServiceContainer()
		{
			var container = new Core.Rendering.Tablix2.ServiceContainer2(_services);
			// Execution time is stamped each time a result is built, so repeated processing
			// updates it.
			_reportInformationService.ExecutionTime = DateTime.Now;
			container.AddService(typeof(IReportInformationService), _reportInformationService);
			container.AddService(typeof(ReportSnapshot), Data);
			container.AddService(typeof(ReportStore), _reportStore);
			container.AddService(typeof(Subreports.SubreportService), _subreportService);
			if (_localizedMsgSvc != null)
			{
				container.AddService(typeof(ILocalizedTextService), _localizedMsgSvc);
			}
			return container;
		}

		private void ApplyInteractivity(Core.Rendering.Tablix2.RenderingContext2 renderingContext, Core.Rendering.Interactivity.ActionKey[] interactiveActions)
		{
			// Without actions, the document map state is left untouched.
			if (interactiveActions == null)
				return;

			renderingContext.ApplyInteractivity(interactiveActions);
			renderingContext.DocumentMapContext.Reset();
		}


		/// <summary>
		/// A null current collection counts as a change only when the snapshot recorded parameters;
		/// values are compared pairwise by both label and value.
		/// </summary>
		private bool ParametersChanged(Dictionary<string, List<Core.Rendering.Data.ReportParameterInfo<Variant>>> pars1, Core.Rendering.ReportParameters.ParameterCollection pars2) {
			if (pars2 == null) {
				if (pars1.Count > 0)
					return true;
			}
			foreach (var parameterName in pars1.Keys)
			{
				var parValues = pars1[parameterName];
				var parameter2 = pars2[parameterName];
				// Differing value counts mean a change, and this check also keeps the pairwise Zip
				// below from silently ignoring extra values.
				if (parValues.Count != parameter2.Values.Count)
				{
					return true;
				}
				if (parValues.Zip(parameter2.Values.OfType<Core.Rendering.ReportParameters.ParameterValue>(), (labelVal1, labelVal2) => (labelVal1.Label != labelVal2.Label || labelVal1.Value != Variant.FromObject(labelVal2.Value))).Any(x => x))
				{
					return true;
				}
			}
			return false;
		}

		private void ValidateSnapshot(Core.Rendering.Tablix2.RenderingContext2 renderingContext, ReportDataSnapshot data)
		{
			var subreportService = new Subreports.SubreportService(_report, renderingContext.ReportStore, Data?.Subreports);
			var styleSheetService = new StyleSheetService(_report, renderingContext.ResourceLocator, null, null);
			var descr2 = ReportsCore.DataBuilder.ReportBuilder.Build(
				new ReportsCore.DataBuilder.ReportBuilder.Context(_report, renderingContext.ResourceLocator, renderingContext.ReportStore, subreportService, styleSheetService, renderingContext.ConstEvaluator),
				_report, true);
			// A snapshot whose data definition does not fit the report as rebuilt now is rejected
			// rather than rendered with mismatched fields.
			if (!descr2.IsApplicable(data.ReportDataDefinition))
			{
				throw new Exception("Snapshot is not suitable for this report");
			}
		}

		/// <summary>
		/// Creates rendering context.
		/// </summary>
		internal Core.Rendering.Tablix2.RenderingContext2 CreateRenderingContext(PageReportModel.Report report, ReportStore reportStore = null)
		{
			var settings = new Core.Rendering.Tablix2.RenderingContext2(
				reportStore ?? new ReportStore(report, _resourceLocator),
				Core.Rendering.ReportEval.MakeEvaluator(EvaluationContext),
				ReportItemFactory,
				CreateSubreport,
				Data?.Subreports,
				_interactiveStateStore);
			return settings;
		}

		private Func<bool, string> _evalMessageGetter;

		private Core.Rendering.Tablix2.RenderingContext2 _parentRenderingContext;
		public Components.IRenderReportItemFactory ReportItemFactory = Components.RenderReportItemFactory.Instance;
		private ReportStore? _reportStore;
		private DataEngine.Def.Report _dataDef;
		private Subreports.SubreportService? _subreportService;
		private ResourceLocator _resourceLocator;
		private readonly IServiceProvider? _services;
		private readonly DataTreeBuilderConfig _dataTreeBuilderConfig;
		private readonly Core.Rendering.ReportParameters.IReportParametersManager _reportParameters;
		private readonly IReadOnlyDictionary<string, Func<CustomContextArgs, object>>? _customContext;
		private readonly IReportInformationService _reportInformationService;
		private Components.InteractiveStateStore _interactiveStateStore;
		private Extensibility.Layout.EvalPosition _evalPosition = Extensibility.Layout.EvalPosition.Bottom;

		public void SetEvaluationMessage(Func<bool, string> evalMessageGetter)
		{
			_evalMessageGetter = evalMessageGetter;
		}

		public void SetEvaluationMessagePosition(Extensibility.Layout.EvalPosition pos)
		{
			_evalPosition = pos;
		}

		private ILocalizedTextService? _localizedMsgSvc;

		public void SetErrorMessageLocalizationService(ILocalizedTextService msgSvc)
		{
			_localizedMsgSvc = msgSvc;
		}

		/// <summary>
		/// Sets the license level.
		/// </summary>
		/// <param name="licenseLevel">The license level.</param>
		public void SetLicenseLevel(LicenseLevel? licenseLevel) {
			_licenseLevel = licenseLevel;
		}

		private LicenseLevel? _licenseLevel;

		private Extensibility.Rendering.Components.IReport CreateSubreport(
			Core.Rendering.Tablix2.RenderingContext2 parentRenderingContext,
			PageReportModel.Report subreportDef,
			IEnumerable<DataEngine.DataParameter> parameters,
			Core.Rendering.Data.ReportDataSnapshot subreportData)
		{
			if (subreportDef == null)
				throw new ArgumentNullException(nameof(subreportDef));
			var pars1 = parameters.ToArray();
			// The sub-report processor receives its data as a snapshot marked as a sub-report,
			// which makes it take the sub-report path and use the parent context set here.
			var processor = new ReportProcessor(subreportDef, _resourceLocator, _dataTreeBuilderConfig, _customContext, new ReportSnapshot(subreportData, null).ForSubReport(), _services)
			{
				_parentRenderingContext = parentRenderingContext,
				ReportItemFactory = ReportItemFactory,
				PreValidation = this.PreValidation
			};

			// Parameter values from the parent are bound before processing so the sub-report
			// evaluates with them.
			Core.Rendering.Tablix2.ParameterValueBinder.SetParametersValues(processor.Parameters, pars1);
			return processor.Process(false, false, CancellationToken.None);
		}

		private readonly PageReportModel.Report _report;
	}
}
