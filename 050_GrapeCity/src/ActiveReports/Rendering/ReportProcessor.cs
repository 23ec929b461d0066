using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// <para>Represents the report processor. Report processor (or report preprocessor) is a primary entry point in the DataEngine. 
    /// It incapsulates the report preprocessing logic consisting of two input stages (report normaization and datatree building), 
    /// as well as the output stage (which may have specific implementaions for different rendering flows).</para>
    /// <para>Report preprocessing transforms raw report representation, supplied by the user into the format suitable for Rendering.
    /// The output of the preprocessing is a DataTree — a read-only in-memory snapshot of the report fullfilled with runtime data and 
    /// calculated expressions. DataTree contains hierarchical structures representing all report elements such as Data Regions 
    /// (tables, matrices, lists), ReportItems (textboxes, images, etc.), layout structures such as groups nad row/column lists, 
    /// and style properties of any item that may represent the “logical view” of the report as oppsed to low-level run-time data tree — 
    /// RuntimeTree. In contrast to the logical representation RuntimeTree only contains nodes that represent physical report elements 
    /// such as the text to show, image or expression result.</para>
    /// </summary>
    public sealed partial class ReportProcessor
    {
        private LicenseLevel? _licenseLevel;
        private Func<bool, string> _evalMessageGetter;
        private ReportRenderingContext _parentRenderingContext;
        private ReportStore _reportStore;
        private SubreportService _subreportService;
        private GrapeCity.Enterprise.Data.DataEngine.Definitions.Report _dataDef;
        private ResourceLocator _resourceLocator;
        private readonly IServiceProvider _services;
        private readonly DataTreeBuilderConfig _dataTreeBuilderConfig;
        private readonly IReportParametersManager _reportParameters;
        private readonly IReadOnlyDictionary<string, Func<CustomContextArgs, object>> _customContext;
        private readonly IReportInformationService _reportInformationService;
        private InteractiveStateStore _interactiveStateStore;
        private ILocalizedTextService _localizedMsgSvc;
        private readonly Report _report;

        /// <summary>
        /// Factory used to create rendered report items.
        /// </summary>
        public IRenderReportItemFactory ReportItemFactory = RenderReportItemFactory.Instance;

        private EvalPosition _evalPosition = EvalPosition.Bottom;

        /// <summary>
        /// Creates the report processor for the specified report.
        /// </summary>
        /// <param name="report">The report definition.</param>
        /// <param name="resourceLocator">The resource locator. If null, the default resource locator is used.</param>
        /// <param name="config">The data tree builder configuration.</param>
        /// <param name="customContext">The custom context functions.</param>
        /// <param name="snapshot">The report data snapshot.</param>
        /// <param name="services">The service provider.</param>
        public ReportProcessor(
            Report report,
            ResourceLocator resourceLocator = null,
            DataTreeBuilderConfig config = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null,
            ReportSnapshot snapshot = null,
            IServiceProvider services = null)
        {
            // A null report is rejected at once. The rest of construction reads its name and
            // definition.
            _report = report ?? throw new ArgumentNullException(nameof(report));
            _resourceLocator = resourceLocator ?? new DefaultResourceLocator();
            _dataTreeBuilderConfig = config;
            PreValidation = true;
            Data = snapshot;
            _services = services;

            _reportInformationService = null;
            // A report information service from the service provider takes precedence. Otherwise a
            // default one is built from the report name.
            if (services != null)
                _reportInformationService = (IReportInformationService)services.GetService(typeof(IReportInformationService));
            if (_reportInformationService == null)
                _reportInformationService = new ReportInformationService(string.Empty, _report.Name);

            // The flag tells parameter setup whether the processor was created from a snapshot.
            var paramsAndContext = DataTreeBuilder.CreateParamsAndEvalCtx(
                _report,
                _resourceLocator,
                null,
                _dataTreeBuilderConfig,
                _reportInformationService,
                customContext,
                snapshot != null,
                false);
            EvaluationContext = paramsAndContext.Item1;
            _reportParameters = paramsAndContext.Item2;
            _customContext = customContext;

            // The initial slicer state is evaluated once, at construction. Reset on a forced data
            // refresh goes back to the state built here.
            var initialSlicers = SlicersHelper.EvaluateInitialState(report, _resourceLocator, _dataTreeBuilderConfig);
            _interactiveStateStore = new InteractiveStateStore(initialSlicers);
        }

        /// <summary>
        /// Gets or sets the resource locator.
        /// </summary>
        public ResourceLocator ResourceLocator
        {
            get => _resourceLocator;
            set => _resourceLocator = value;
        }

        /// <summary>
        /// Gets the report data snapshot.
        /// </summary>
        public ReportSnapshot Data { get; internal set; }

        /// <summary>
        /// Gets the report parameters.
        /// </summary>
        public ParameterCollection Parameters => _reportParameters.Parameters;

        internal IEvaluationContext EvaluationContext { get; private set; }

        /// <summary>
        /// Gets or sets whether pre-validation is performed.
        /// </summary>
        public bool PreValidation { get; set; }

        /// <summary>
        /// Method evaluates report and returns rendering result.
        /// This method wraps <see cref="Process(ProcessSettings)"/> and is equivalent to the following call:
        /// <code>
        /// processor.Process(new ProcessSettings
        /// {
        ///     ForceParameterDataRefresh = forceParameterDataRefresh,
        ///     SkipValidation = skipValidation
        /// }, CancellationToken.None)
        /// </code>
        /// </summary>
        /// <param name="forceParameterDataRefresh">if true, ForceParameterDataRefresh will be set to does not load a new data to the parameters, 
        /// as well as there will be no error.</param>
        /// <param name="skipValidation">Skip parameter value validation.</param>
        /// <returns>Rendering Result as <see cref="IReport"/></returns>
        /// <exception cref="InvalidOperationException">Thrown in the following cases:
        /// <list type="bullet">
        /// <item>Report does not confirm certain requirements of the requested rendering operation (e.g. report is too big and does not fit Excel requirements).</item>
        /// <item>Environment does not confirm requirements of certain operation (C# dataset or expression may not be executed because the application works in medium trust mode, for exmaple).</item>
        /// </list>
        /// </exception>
        public IReport Process(
            bool forceParameterDataRefresh,
            bool skipValidation = false)
            => Process(new ProcessSettings
            {
                ForceParameterDataRefresh = forceParameterDataRefresh,
                SkipValidation = skipValidation
            }, CancellationToken.None);


        /// <summary>
        /// Method evaluates report and returns rendering result.
        /// This method wraps <see cref="Process(ProcessSettings)"/> and is equivalent to the following call:
        /// <code>
        /// processor.Process(new ProcessSettings
        /// {
        ///     ForceParameterDataRefresh = forceParameterDataRefresh,
        ///     SkipValidation = skipValidation,
        ///     InteractiveActions = interactiveActions
        /// }, token)
        /// </code>
        /// </summary>
        /// <param name="forceParameterDataRefresh">If true, parameter data is refreshed before processing.</param>
        /// <param name="token">A token that can be used to cancel the processing.</param>
        /// <param name="skipValidation">Skip parameter value validation.</param>
        /// <param name="interactiveActions">This collection of actions that applied to RenderingTree</param>
        /// <returns>Rendering Result as <see cref="IReport"/></returns>
        /// <exception cref="InvalidOperationException">Thrown in the following cases:
        /// <list type="bullet">
        /// <item>Report does not confirm certain requirements of the requested rendering operation (e.g. report is too big and does not fit Excel requirements).</item>
        /// <item>Environment does not confirm requirements of certain operation (C# dataset or expression may not be executed because the application works in medium trust mode, for exmaple).</item>
        /// </list>
        /// </exception>
        public IReport Process(
            bool forceParameterDataRefresh,
            CancellationToken token,
            bool skipValidation = false,
            ActionKey[] interactiveActions = null)
            => Process(new ProcessSettings
            {
                ForceParameterDataRefresh = forceParameterDataRefresh,
                SkipValidation = skipValidation,
                InteractiveActions = interactiveActions
            }, token);

        /// <summary>
        /// A new state object is built on every read, with the slicers copied to an array. Callers
        /// get a point-in-time view of the store.
        /// </summary>
        private InteractiveState InteractiveState => new InteractiveState
        {
            Slicers = _interactiveStateStore.SlicersStates.Slicers.ToArray(),
            Sorting = _interactiveStateStore.SortStates
        };

        /// <summary>
        /// Method evaluates report and returns rendering result.
        /// This method wraps <see cref="Process(ProcessSettings)"/> and is equivalent to the following call:
        /// <code>
        /// processor.Process(new ProcessSettings
        /// {
        ///     ForceDataRefresh = forceDataRefresh,
        ///     ForceParameterDataRefresh = forceParameterDataRefresh,
        ///     SkipValidation = skipValidation,
        ///     InteractiveActions = interactiveActions
        /// }, token)
        /// </code>
        /// </summary>        
        /// <param name="forceDataRefresh">If true, the cached data and the interactive state are reset.</param>
        /// <param name="forceParameterDataRefresh">If true, parameter data is refreshed before processing.</param>
        /// <param name="token">A token that can be used to cancel the processing. </param>
        /// <param name="skipValidation">Skip parameter value validation.</param>
        /// <param name="interactiveActions">This collection of actions that applied to RenderingTree</param>
        /// <returns>Rendering Result as <see cref="IReport"/></returns>
        /// <exception cref="InvalidOperationException">Thrown in the following cases:
        /// <list type="bullet">
        /// <item>Report does not confirm certain requirements of the requested rendering operation (e.g. report is too big and does not fit Excel requirements).</item>
        /// <item>Environment does not confirm requirements of certain operation (C# dataset or expression may not be executed because the application works in medium trust mode, for exmaple).</item>
        /// </list>
        /// </exception>
        public IReport Process(
            bool forceDataRefresh,
            bool forceParameterDataRefresh,
            CancellationToken token,
            bool skipValidation = false,
            ActionKey[] interactiveActions = null)
            => Process(new ProcessSettings
            {
                ForceDataRefresh = forceDataRefresh,
                ForceParameterDataRefresh = forceParameterDataRefresh,
                SkipValidation = skipValidation,
                InteractiveActions = interactiveActions
            }, token);

        /// <summary>
        /// Method for process report.
        /// </summary>
        /// <param name="settings">The report processing settings.</param>
        /// <param name="cancellationToken">A token that can be used to cancel the processing. </param>
        /// <returns>IReport</returns>
        public IReport Process(ProcessSettings settings, CancellationToken cancellationToken = default)
        {
            // Parameter data is refreshed before processing so the new available values take part
            // in this run.
            if (settings.ForceParameterDataRefresh)
                _reportParameters.RefreshParameterData();

            // A forced data refresh also drops sorts and slicers. Interactive state that was built
            // against the old data would not match the new data.
            if (settings.ForceDataRefresh)
            {
                _interactiveStateStore.Reset();
                Data = null;
            }

            var report = ProcessReport(settings, cancellationToken);

            // The message provider and position are applied to each result after processing. A
            // later setter call therefore affects the next Process call, not reports already
            // returned.
            if (_evalMessageGetter != null)
                report.SetEvaluationMessageProvider(_evalMessageGetter);

            report.EvaluationPosition = _evalPosition;

            return report;
        }

        /// <summary>
        /// Sets a scope that current report is a sub-report of.
        /// </summary>
        public ScopeKey? ParentScopeKey { get; set; }

        private DataTree<object>.Snapshot TransformData(
            ProcessSettings settings,
            ReportDataSnapshot data,
            ReportRenderingContext renderingContext,
            out DataTree<RecordNode>.Snapshot filteredRecordsTree)
        {
            // When the records or aggregate tree is missing, or no interactive filter, sort or
            // slicer is in play, the snapshot's prebuilt result tree is returned unchanged and
            // filteredRecordsTree stays the snapshot's own records tree.
            filteredRecordsTree = data.RecordsTree;
            var appliedFilters = settings.InteractiveFilters != null && settings.InteractiveFilters.Any();
            if (data.RecordsTree == null || data.AggregateTree == null ||
                !appliedFilters &&
                !renderingContext.Interactivity.SortStates.Any() &&
                !renderingContext.Interactivity.SlicersStates.Slicers.Any())
            {
                return data.ResultTree;
            }

            var reportContextFn = DataTreeBuilder.CreateReportContextFn(data.ReportDataDefinition.Name,
                    renderingContext.ReportStore, EvaluationContext);

            // This is a two-stage transform. The records tree is first reduced by the interactive
            // filters, passed in as slicer states, together with the current sort states. The
            // result tree is then rebuilt from that filtered aggregate tree using the stored
            // slicer state.
            var fAggregateTree = data.RecordsTree != null
                ? DataProcessor.Transform(data.RecordsTree, data.AggregateTree.Definition,
                    new InteractiveState
                    {
                        Slicers = settings.InteractiveFilters?
                                      .Select(f => f.ToSlicerState())
                                      .ToArray()
                                  ?? Array.Empty<SlicerState>(),
                        Sorting = renderingContext.Interactivity.SortStates
                    }, out filteredRecordsTree, reportContextFn)
                : data.AggregateTree;
            // This second pass uses the InteractiveState property, which takes the slicers from
            // the interactive state store rather than from settings. Filters from settings and
            // stored slicers therefore feed different stages.
            return DataProcessor.Transform(fAggregateTree, data.ResultTree.Definition, InteractiveState, reportContextFn);
        }

        private void ValidateParameters()
        {
            // Parameters restored from a snapshot are not revalidated.
            if (_reportParameters is SnapshotParametersManager) return;
            // Only query-bound or hidden parameters are checked here. The first invalid one found
            // is reported, and its prompt is preferred over its name when the prompt is set.
            Parameter p = _reportParameters.Parameters.FirstOrDefault(x => (x.QueryParameter || x.Hidden) && !x.IsValid);

            if (p != null)
            {
                throw ReportParameterException.InvalidParameter(
                    string.IsNullOrEmpty(p.Prompt) ? p.Name : p.Prompt, p.ErrorMessage, p.ValidationState);
            }
        }

        private ReportServiceContainer CreateServiceContainer()
        {
            var serviceContainer = new ReportServiceContainer(_services);
            // The execution time is stamped each time a container is created, so it marks the
            // start of the current run.
            _reportInformationService.ExecutionTime = DateTime.Now;
            serviceContainer.AddService(typeof(IReportInformationService), _reportInformationService);
            serviceContainer.AddService(typeof(ReportSnapshot), Data);
            serviceContainer.AddService(typeof(ReportStore), _reportStore);
            serviceContainer.AddService(typeof(SubreportService), _subreportService);

            // The localization service is registered only when one has been set. Otherwise
            // resolution falls back to the wrapped provider.
            if (_localizedMsgSvc != null)
                serviceContainer.AddService(typeof(ILocalizedTextService), _localizedMsgSvc);

            return serviceContainer;
        }

        private void ApplyInteractivity(ReportRenderingContext renderingContext, ActionKey[] interactiveActions)
        {
            // A null action set leaves the context untouched. After actions are applied, the
            // document map is reset because its entries may no longer match the changed tree.
            if (interactiveActions == null) return;
            renderingContext.ApplyInteractivity(interactiveActions);

            renderingContext.DocumentMapContext.Reset();
        }

        /// <summary>
        /// Returns true when the snapshot's parameter values differ from the current collection in
        /// count, label or value. Each side is compared in order by position, so the same values in
        /// another order also count as a change.
        /// </summary>
        private bool ParametersChanged(Dictionary<string, List<ReportParameterInfo<Variant>>> pars1, ParameterCollection pars2)
        {
            // With no current collection and a non-empty first set, the result is true. If the
            // first set is empty, the loop never runs and the result is false.
            if (pars2 == null)
            {
                if (pars1.Count > 0)
                    return true;
            }

            foreach (var name in pars1.Keys)
            {
                var values1 = pars1[name];
                // Each name from the snapshot must exist in the current collection; the lookup is
                // not guarded.
                var par = pars2[name];

                // Zip stops at the shorter sequence. The count check above is what catches a
                // length mismatch. Values that are not ParameterValue are skipped by OfType and
                // never compared.
                if (values1.Count != par.Values.Count ||
                    values1.Zip(par.Values.OfType<ParameterValue>(),
                            (labelVal1, labelVal2) => labelVal1.Label != labelVal2.Label || labelVal1.Value != Variant.FromObject(labelVal2.Value))
                        .Any(x => x))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the data definition of this report in validation mode and checks that the
        /// snapshot's definition is applicable to it. This keeps stale or foreign data from being
        /// rendered against the report.
        /// </summary>
        private void ValidateSnapshot(ReportRenderingContext renderingContext, ReportDataSnapshot data)
        {
            // The subreport service is built from the snapshot held in Data, not from the data
            // argument.
            var sss = new SubreportService(this._report, renderingContext.ReportStore, Data?.Subreports);
            var s = new StyleSheetService(this._report, renderingContext.ResourceLocator);
            var ds = ReportBuilder.Build(new ReportBuilder.Context(
                    this._report,
                    renderingContext.ResourceLocator,
                    renderingContext.ReportStore,
                    sss,
                    s,
                    renderingContext.ConstEvaluator),
                this._report,
                validationMode: true);

            // A generic Exception is thrown here, not InvalidOperationException, so callers
            // catching the documented type will not catch this one.
            if (!ds.IsApplicable(data.ReportDataDefinition))
                throw new Exception("Snapshot is not suitable for this report");
        }

        /// <summary>
        /// A new store is created from the report when none is given. The rendering context shares
        /// the interactive state store of this processor, so interactive changes persist across
        /// Process calls.
        /// </summary>
        internal ReportRenderingContext CreateRenderingContext(Report report, ReportStore reportStore = null)
            => new ReportRenderingContext(
                    reportStore ?? new ReportStore(report, _resourceLocator),
                    ReportEval.MakeEvaluator(EvaluationContext),
                    ReportItemFactory,
                    CreateSubreport,
                    Data?.Subreports,
                    _interactiveStateStore) { RenderingOptions = this.RenderingOptions };

        #region Options

        /// <summary>
        /// Handling <see cref="ReportProcessor"/> rendering options.
        /// </summary>
        public RenderingOptions RenderingOptions { get; set; } = new RenderingOptions();

        /// <summary>
        /// Enable/Disable localize for message.
        /// </summary>
        /// <param name="evalMessageGetter">Error message generation depending on whether localization is enabled/disabled.</param>
        public void SetEvaluationMessage(Func<bool, string> evalMessageGetter)
        {
            _evalMessageGetter = evalMessageGetter;
        }

        /// <summary>
        /// Set evaluation message position.
        /// </summary>
        /// <param name="pos">The evaluation position.</param>
        public void SetEvaluationMessagePosition(EvalPosition pos)
        {
            _evalPosition = pos;
        }

        /// <summary>
        /// Set error message localization service.
        /// </summary>
        /// <param name="msgSvc">Service to translate message for evaluator exception.</param>
        public void SetErrorMessageLocalizationService(ILocalizedTextService msgSvc)
        {
            _localizedMsgSvc = msgSvc;
        }

        /// <summary>
        /// Set license level for rendering. 
        /// </summary>
        /// <param name="licenseLevel">The license level.</param>
        public void SetLicenseLevel(LicenseLevel? licenseLevel)
        {
            _licenseLevel = licenseLevel;
        }

        /// <summary>
        /// Callback that the rendering context uses to render a nested sub-report. Each sub-report
        /// gets its own processor, which shares the resource locator, builder config, custom
        /// context, services, item factory, validation flag and rendering options of this
        /// processor.
        /// </summary>
        private IReport CreateSubreport(
            ReportRenderingContext parentRenderingContext,
            Report subreportDef,
            IEnumerable<DataParameter> parameters,
            ReportDataSnapshot subreportData,
            ScopeKey? parentScopeKey)
        {
            if (subreportDef == null) throw new ArgumentNullException(nameof(subreportDef));

            // The parameter sequence is materialized once before the new processor is built. A
            // null sequence throws here.
            var pars = parameters.ToArray();

            // The sub-report data is wrapped as a snapshot marked for sub-report use, so the child
            // processor starts with this data.
            var processor = new ReportProcessor(subreportDef,
                    _resourceLocator,
                    _dataTreeBuilderConfig,
                    _customContext,
                    snapshot: new ReportSnapshot(subreportData).ForSubReport(),
                    services: _services)
                { _parentRenderingContext = parentRenderingContext, ReportItemFactory = ReportItemFactory, PreValidation = PreValidation, RenderingOptions = RenderingOptions, ParentScopeKey = parentScopeKey };

            // Parameter values are set after construction, because the constructor creates the
            // parameter collection.
            ParameterValueHelpers.SetParametersValues(processor.Parameters, pars);

            // The child always validates parameters and never forces a refresh. Interactive
            // actions are not passed down.
            return processor.Process(new ProcessSettings
            {
                ForceDataRefresh = false,
                ForceParameterDataRefresh = false,
                SkipValidation = false,
                InteractiveActions = null
            });
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Clears the snapshot so the next run fetches data again.
        /// </summary>
        private void ResetData()
        {
            Data = null;
        }
        #endregion
    }
}
