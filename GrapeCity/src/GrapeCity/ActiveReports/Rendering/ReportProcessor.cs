/*
 * Turns a page report definition into a rendered report object. The constructor resolves the
 * report information service, builds the parameter manager and evaluation context, and seeds the
 * interactive state store with the report's initial slicer states. Each Process call can first
 * refresh parameter data or discard cached data. ProcessReport then takes one of three data paths:
 * a template or subreport snapshot, the cached snapshot when parameters are unchanged, or a fresh
 * data build. It stores the result as a new snapshot in Data and creates the report items under a
 * root scope. The rendering context is created on the first call and forked on later top-level
 * calls. Subreports are rendered by nested processors that share the parent's context.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering
{
    public sealed class ReportProcessor
    {
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.LicenseLevel? _licenseLevel = null;
        /// <summary>
        /// When set, this getter is attached to every RenderedReport that Process returns from then
        /// on.
        /// </summary>
        private System.Func<bool, string> _evalMessageGetter = null;
        /// <summary>
        /// Stays null until the first ProcessReport call creates it. CreateSubreport assigns the
        /// parent's context here, so a nested processor renders into that context instead of
        /// creating its own.
        /// </summary>
        internal GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2 _renderingContext;
        /// <summary>
        /// The data query definition is built lazily on the first fresh data build. It is then
        /// reused for every later fresh build by this processor.
        /// </summary>
        private GrapeCity.Enterprise.Data.DataEngine.Definitions.Report _dataDef = null;
        private GrapeCity.ActiveReports.ResourceLocator _resourceLocator;
        private readonly System.IServiceProvider _services;
        private readonly GrapeCity.ActiveReports.Rendering.DataTreeBuilderConfig _dataTreeBuilderConfig;
        private readonly GrapeCity.ActiveReports.Core.Rendering.ReportParameters.IReportParametersManager _reportParameters;
        private readonly System.Collections.Generic.IReadOnlyDictionary<string, System.Func<GrapeCity.ActiveReports.Rendering.CustomContextArgs, object>> _customContext;
        private readonly GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService _reportInformationService;
        /// <summary>
        /// Seeded with the report's initial slicer states and handed to every rendering context
        /// this processor creates. Process resets it when forceDataRefresh is true.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Rendering.Components.InteractiveStateStore _interactiveStateStore;
        private GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService _localizedMsgSvc = null;
        private readonly GrapeCity.ActiveReports.PageReportModel.Report _report;
        /// <summary>
        /// CreateSubreport copies this factory to nested processors, so a replacement factory also
        /// applies to subreports.
        /// </summary>
        public GrapeCity.ActiveReports.Rendering.Components.IRenderReportItemFactory ReportItemFactory = GrapeCity.ActiveReports.Rendering.Components.RenderReportItemFactory.Instance;
        /// <summary>
        /// Defaults to Bottom and is written onto every rendered report returned by Process.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Layout.EvalPosition _evalPosition = GrapeCity.ActiveReports.Extensibility.Layout.EvalPosition.Bottom;
        /// <summary>
        /// The report argument is required and throws ArgumentNullException when null; the other
        /// arguments have defaults. A non-null snapshot is stored in Data, so the first processing
        /// reuses its data instead of querying.
        /// </summary>
        public ReportProcessor(GrapeCity.ActiveReports.PageReportModel.Report report, GrapeCity.ActiveReports.ResourceLocator resourceLocator = null, GrapeCity.ActiveReports.Rendering.DataTreeBuilderConfig config = null, System.Collections.Generic.IReadOnlyDictionary<string, System.Func<GrapeCity.ActiveReports.Rendering.CustomContextArgs, object>> customContext = null, GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot snapshot = null, System.IServiceProvider services = null)
        {
            _report = report ?? throw new System.ArgumentNullException(nameof(report));
            _resourceLocator = resourceLocator ?? new GrapeCity.ActiveReports.DefaultResourceLocator();
            _dataTreeBuilderConfig = config;
            // Definition validation runs before processing unless the caller turns it off.
            PreValidation = true;
            this.Data = snapshot;
            _services = services;
            _reportInformationService = null;
            // A service registered in the supplied provider takes precedence. Otherwise a default
            // information service is created from the report name.
            if ((services != null))
            {
                _reportInformationService = ((GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService)(services.GetService(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService))));
            }

            if ((_reportInformationService == null))
            {
                _reportInformationService = new GrapeCity.ActiveReports.Core.Rendering.ReportInformationService(string.Empty, _report.Name);
            }

            // Tells the builder whether a snapshot was supplied. Item1 becomes the evaluation
            // context, and Item2 the parameter manager behind Parameters.
            System.Tuple<GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext, GrapeCity.ActiveReports.Core.Rendering.ReportParameters.IReportParametersManager> parametersAndContext = GrapeCity.ActiveReports.Rendering.DataTreeBuilder.CreateParamsAndEvalCtx(_report, _resourceLocator, null, _dataTreeBuilderConfig, _reportInformationService, customContext, (snapshot != null), false);
            this.EvaluationContext = parametersAndContext.Item1;
            _reportParameters = parametersAndContext.Item2;
            _customContext = customContext;
            // Initial slicer states are evaluated once here. They serve as the baseline that the
            // interactive state store returns to after a reset.
            GrapeCity.Enterprise.Data.DataEngine.DataProcessing.SlicerState[] initialContext = GrapeCity.ActiveReports.Rendering.RenderingTree.Tools.SlicersHelper.EvaluateInitialState(report, _resourceLocator, _dataTreeBuilderConfig);
            _interactiveStateStore = new GrapeCity.ActiveReports.Rendering.Components.InteractiveStateStore(initialContext);
        }

        /// <summary>
        /// Changing the locator after construction does not rebuild the parameters or evaluation
        /// context, which used the constructor's locator. It affects rendering contexts, subreport
        /// lookup and nested processors created afterwards.
        /// </summary>
        public GrapeCity.ActiveReports.ResourceLocator ResourceLocator
        {
            get
            {
                return _resourceLocator;
            }

            set
            {
                _resourceLocator = value;
            }
        }

        /// <summary>
        /// A null value makes the next ProcessReport build fresh data. After each processing it
        /// holds the newly produced snapshot, which later calls may reuse.
        /// </summary>
        public GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot Data { get; internal set; }

        public GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection Parameters
        {
            get
            {
                return _reportParameters.Parameters;
            }
        }

        /// <summary>
        /// Replaced with a snapshot evaluation context whenever a snapshot carrying a template is
        /// processed.
        /// </summary>
        internal GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext EvaluationContext { get; private set; }

        /// <summary>
        /// When true, every processing first validates the report definition in BeforeProcessing
        /// mode.
        /// </summary>
        public bool PreValidation { get; set; }

        /// <summary>
        /// Equivalent to the full overload with forceDataRefresh false, no cancellation and no
        /// interactive actions.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport Process(bool forceParameterDataRefresh, bool skipValidation = false)
        {
            return Process(false, forceParameterDataRefresh, System.Threading.CancellationToken.None, skipValidation, null);
        }

        /// <summary>
        /// Same as the full overload with forceDataRefresh false. Cached snapshot data is therefore
        /// kept unless parameters changed.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport Process(bool forceParameterDataRefresh, System.Threading.CancellationToken token, bool skipValidation = false, GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey[] interactiveActions = null)
        {
            return Process(false, forceParameterDataRefresh, token, skipValidation, interactiveActions);
        }

        /// <summary>
        /// Builds a new object from the current rendering context on each read, so it reflects
        /// actions applied just before. It reads _renderingContext and is only used inside
        /// ProcessReport after that context exists.
        /// </summary>
        private GrapeCity.Enterprise.Data.DataEngine.DataProcessing.InteractiveState InteractiveState
        {
            get
            {
                return new GrapeCity.Enterprise.Data.DataEngine.DataProcessing.InteractiveState() { Slicers = _renderingContext.Interactivity.SlicersStates.Slicers.ToArray(), Sorting = _renderingContext.Interactivity.SortStates };
            }
        }

        /// <summary>
        /// The order matters. Parameter data is refreshed before processing, so ParametersChanged
        /// sees current values. Clearing Data forces ProcessReport onto its fresh-build path, and
        /// resetting the store drops slicer and sort states applied earlier.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport Process(bool forceDataRefresh, bool forceParameterDataRefresh, System.Threading.CancellationToken token, bool skipValidation = false, GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey[] interactiveActions = null)
        {
            if (forceParameterDataRefresh)
            {
                _reportParameters.RefreshParameterData();
            }

            if (forceDataRefresh)
            {
                _interactiveStateStore.Reset();
                this.Data = null;
            }

            GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedReport result = ProcessReport(skipValidation, token, interactiveActions);
            // Attaches the message getter only when one was set through SetEvaluationMessage.
            if ((_evalMessageGetter != null))
            {
                result.SetEvaluationMessageProvider(_evalMessageGetter);
            }

            if ((this._evalMessageGetter != null))
            {
                result.SetEvaluationMessageProvider(this._evalMessageGetter);
            }

            // The position is applied whether or not a message getter exists.
            result.EvaluationPosition = this._evalPosition;
            return result;
        }

        /// <summary>
        /// Data comes from a template or subreport snapshot, from the cached snapshot, or from a
        /// fresh build. All three paths then share the same result tree, snapshot and report item
        /// construction.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedReport ProcessReport(bool skipValidation, System.Threading.CancellationToken token, GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey[] interactiveActions)
        {
            GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot snapshot = this.Data;
            // A subreport snapshot is produced by CreateSubreport through ForSubReport. It marks
            // this processor as nested, which changes context handling, validation and subreport
            // collection below.
            bool isSubReport = ((snapshot != null) && snapshot.IsSubReport);
            if (PreValidation)
            {
                GrapeCity.ActiveReports.PageReportModel.Validator.Create(GrapeCity.ActiveReports.PageReportModel.ValidationMode.BeforeProcessing).Validate(_report);
            }

            // Query parameter validation is skipped only when the caller asks for it.
            if ((skipValidation == false))
            {
                _reportParameters.ValidateQueryParameters();
            }

            // The first call creates the context. Later top-level calls fork it, so each rendered
            // report gets its own context. A nested processor keeps the parent's context that
            // CreateSubreport assigned.
            if ((_renderingContext == null))
            {
                _renderingContext = CreateRenderingContext(_report);
            }
            else if ((isSubReport == false))
            {
                _renderingContext = _renderingContext.Fork();
            }

            GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2 schemaContext = _renderingContext;
            // Captures each parameter's labels and values by name. They are stored in the new
            // snapshot so a later call can compare them in ParametersChanged. This stays null when
            // Parameters is null.
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<GrapeCity.ActiveReports.Core.Rendering.Data.ReportParameterInfo<object>>> parameterInfos = Parameters?.ToDictionary(parameter => parameter.Name, parameter => parameter.Values.OfType<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>().Select(value => new GrapeCity.ActiveReports.Core.Rendering.Data.ReportParameterInfo<object>(value.Label, value.Value)).ToList());
            GrapeCity.ActiveReports.Core.Rendering.Data.ReportDataSnapshot dataSnapshot;
            GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot resultTree;
            bool hasTemplate = ((snapshot != null) && (string.IsNullOrEmpty(snapshot.Template) == false));
            // Template or subreport snapshots are used as given, even if parameters have changed
            // since they were produced.
            if ((hasTemplate || isSubReport))
            {
                dataSnapshot = snapshot.Data;
                schemaContext.ReportStore.InitializeSortItemStore();
                if ((isSubReport == false))
                {
                    // Only top-level snapshots are checked against the report. A mismatch throws
                    // before any items are created.
                    ValidateSnapshot(schemaContext, dataSnapshot);
                }

                schemaContext.ReportInternalName = dataSnapshot.ReportDataDefinition.Name;
                ApplyInteractivity(schemaContext, interactiveActions);
                if (hasTemplate)
                {
                    // A template snapshot is evaluated against the root report in the store rather
                    // than against the constructor's context.
                    this.EvaluationContext = GrapeCity.ActiveReports.Rendering.DataTreeBuilder.CreateSnapshotEvaluationContext(schemaContext.ReportStore.RootReport, null, schemaContext.ResourceLocator, null, null);
                }

                // The result tree is rebuilt only when an aggregate tree exists and sort states
                // are present. Slicer states alone do not trigger a rebuild on this path, unlike
                // the cached-snapshot path below.
                resultTree = ((dataSnapshot.AggregateTree != null) && schemaContext.Interactivity.SortStates.Any()) ? GrapeCity.ActiveReports.Rendering.DataTreeBuilder.RebuildResultTree(dataSnapshot, schemaContext.ReportStore, this.EvaluationContext, InteractiveState) : dataSnapshot.ResultTree;
            }
            else if (((snapshot?.Data != null) && (ParametersChanged(snapshot.Parameters, Parameters) == false)))
            {
                dataSnapshot = snapshot.Data;
                ApplyInteractivity(schemaContext, interactiveActions);
                // Here either sort or slicer states trigger a rebuild from the aggregate tree.
                // Otherwise the stored result tree is used unchanged.
                resultTree = ((dataSnapshot.AggregateTree != null) && (schemaContext.Interactivity.SortStates.Any() || schemaContext.Interactivity.SlicersStates.Slicers.Any())) ? GrapeCity.ActiveReports.Rendering.DataTreeBuilder.RebuildResultTree(dataSnapshot, schemaContext.ReportStore, this.EvaluationContext, InteractiveState) : dataSnapshot.ResultTree;
            }
            else
            {
                // A parameter with no values maps to null, and a multi-value parameter passes its
                // whole array. A single-value parameter passes its first value. For example, a
                // multi-value parameter holding "A" and "B" yields an array of both, while a
                // single-value parameter holding 5 yields 5.
                GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter[] dataParameters = Parameters.Select(parameter => new GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter(parameter.Name, ((object)(parameter.ValuesArray.Length == 0 ? null : (parameter.MultiValue ? ((object)(parameter.ValuesArray)) : parameter.ValuesArray[0]))))).ToArray();
                // If the token is cancelled during the build, Data is cleared, so no cached
                // snapshot survives a cancelled run.
                System.Threading.CancellationTokenRegistration cancelRegistration = token.Register(() => this.Data = null);
                if ((_dataDef == null))
                {
                    _dataDef = GrapeCity.ActiveReports.Rendering.DataTreeBuilder.BuildQuery(schemaContext.ReportStore, null);
                }

                // Actions are applied before BuildData, so the InteractiveState passed to it
                // already includes them.
                ApplyInteractivity(schemaContext, interactiveActions);
                dataSnapshot = GrapeCity.ActiveReports.Rendering.DataTreeBuilder.BuildData(schemaContext.ReportStore, token, _dataDef, _dataTreeBuilderConfig, dataParameters, InteractiveState, _reportInformationService, _customContext);
                cancelRegistration.Dispose();
                schemaContext.ReportInternalName = dataSnapshot.ReportDataDefinition.Name;
                resultTree = dataSnapshot.ResultTree;
            }

            // For non-interactive reports, the aggregate tree is reset on the snapshot about to be
            // stored. The rebuilds above only use it when sort or slicer states exist.
            if ((schemaContext.ReportStore.IsInteractive == false))
            {
                dataSnapshot = dataSnapshot.ResetAggregateTree();
            }

            GrapeCity.ActiveReports.Core.Rendering.Data.SubreportsInfo subreportsInfo = null;
            // Subreport information is collected only for top-level reports. Nested processors
            // store null here.
            if ((isSubReport == false))
            {
                GrapeCity.ActiveReports.Rendering.ReportStore.SubreportsStore subreportsStore = schemaContext.ReportStore.GetSubreports(_resourceLocator);
                subreportsInfo = new GrapeCity.ActiveReports.Core.Rendering.Data.SubreportsInfo(subreportsStore.Subreports.ToArray(), subreportsStore.Map.ToArray());
            }

            // The evaluation message and signature carry over from the previous snapshot, if any.
            // The new snapshot then replaces Data and is registered in the service container
            // below.
            this.Data = new GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot(dataSnapshot, null, subreportsInfo, evaluationMessage: this.Data?.EvaluationMessage, signature: this.Data?.Signature, parameters: parameterInfos);
            GrapeCity.Enterprise.Data.DataEngine.Definitions.Report dataDefinition = this.Data.Data.ReportDataDefinition;
            // The root scope binds the report's data definition to the chosen result tree's data
            // and the current evaluation context. Body items are created under this scope.
            GrapeCity.ActiveReports.Core.Rendering.Internal.GroupMemberScope rootScope = new GrapeCity.ActiveReports.Core.Rendering.Internal.GroupMemberScope(dataDefinition.Name, dataDefinition.Content, resultTree.Data, this.EvaluationContext);
            schemaContext.m_fixedPageDataScopeInternal = rootScope;
            schemaContext.CreateReportItems(_report.Body.ReportItems, rootScope);
            GrapeCity.ActiveReports.Core.Rendering.Internal.ReportServiceContainer serviceContainer = CreateServiceContainer();
            GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedReport renderedReport = new GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedReport(schemaContext, _report, serviceContainer, rootScope);
            // The container and the rendered report refer to each other. The report is attached to
            // the container after construction, then recorded on the context.
            serviceContainer.SetReport(renderedReport);
            schemaContext.Report = renderedReport;
            return renderedReport;
        }

        /// <summary>
        /// Called after Data has been replaced, so the registered snapshot is the one just
        /// produced. The execution time is stamped with local time on every processing.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Rendering.Internal.ReportServiceContainer CreateServiceContainer()
        {
            GrapeCity.ActiveReports.Core.Rendering.Internal.ReportServiceContainer ret = new GrapeCity.ActiveReports.Core.Rendering.Internal.ReportServiceContainer(_services);
            _reportInformationService.ExecutionTime = System.DateTime.Now;
            ret.AddService(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService), _reportInformationService);
            ret.AddService(typeof(GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot), this.Data);
            ret.AddService(typeof(GrapeCity.ActiveReports.Rendering.ReportStore), _renderingContext.ReportStore);
            ret.AddService(typeof(GrapeCity.ActiveReports.Rendering.Subreports.SubreportService), _renderingContext.SubreportService);
            // The localized text service is registered only when
            // SetErrorMessageLocalizationService has supplied one.
            if ((_localizedMsgSvc != null))
            {
                ret.AddService(typeof(GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService), _localizedMsgSvc);
            }

            return ret;
        }

        /// <summary>
        /// A null action array is a no-op. When actions are applied, the document map context is
        /// reset afterwards.
        /// </summary>
        private void ApplyInteractivity(GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2 context, GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey[] actions)
        {
            if ((actions == null))
            {
                return;
            }

            context.ApplyInteractivity(actions);
            context.DocumentMapContext.Reset();
        }

        /// <summary>
        /// Returns true when parameters are null but the snapshot stored some. Only names present
        /// in the snapshot are compared: first by value count, then pair by pair on label and on
        /// value converted to Variant. For example, stored A=("One",1) against current A=("One",2)
        /// returns true. Parameters missing from the snapshot are not examined.
        /// </summary>
        private bool ParametersChanged(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<GrapeCity.ActiveReports.Core.Rendering.Data.ReportParameterInfo<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>>> snapshotParameters, GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection parameters)
        {
            if ((parameters == null))
            {
                if ((snapshotParameters.Count > 0))
                {
                    return true;
                }
            }

            foreach (string name in snapshotParameters.Keys)
            {
                System.Collections.Generic.List<GrapeCity.ActiveReports.Core.Rendering.Data.ReportParameterInfo<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>> snapshotValues = snapshotParameters[name];
                GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter parameter = parameters[name];
                if ((snapshotValues.Count != parameter.Values.Count))
                {
                    return true;
                }

                if (snapshotValues.Zip(parameter.Values.OfType<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(), (info, value) => (info.Label != value.Label) || (info.Value != GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(value.Value))).Any(changed => changed))
                {
                    return true;
                }
            }

            return false;
        }

        private void ValidateSnapshot(GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2 context, GrapeCity.ActiveReports.Core.Rendering.Data.ReportDataSnapshot snapshotData)
        {
            // The subreport service uses the subreports recorded in the current snapshot, so the
            // built definition accounts for them.
            GrapeCity.ActiveReports.Rendering.Subreports.SubreportService subreportService = new GrapeCity.ActiveReports.Rendering.Subreports.SubreportService(_report, context.ReportStore, this.Data?.Subreports);
            // The report's data definition is built afresh and must accept the snapshot's
            // definition. Otherwise processing stops with an exception.
            if ((GrapeCity.ActiveReports.ReportsCore.DataBuilder.ReportBuilder.Build(new GrapeCity.ActiveReports.ReportsCore.DataBuilder.ReportBuilder.Context(_report, context.ResourceLocator, context.ReportStore, subreportService), _report, true).IsApplicable(snapshotData.ReportDataDefinition) == false))
            {
                throw new System.Exception("Snapshot is not suitable for this report");
            }
        }

        /// <summary>
        /// The evaluator is made from the current EvaluationContext. CreateSubreport is passed as
        /// the callback for rendering subreports, and the shared interactive state store is handed
        /// over so state persists across forks.
        /// </summary>
        internal GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2 CreateRenderingContext(GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            return new GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2(new GrapeCity.ActiveReports.Rendering.ReportStore(report, _resourceLocator), GrapeCity.ActiveReports.Core.Rendering.ReportEval.MakeEvaluator(this.EvaluationContext), this.ReportItemFactory, CreateSubreport, this.Data?.Subreports, _interactiveStateStore);
        }

        /// <summary>
        /// Takes effect on later Process calls, which attach the getter to the rendered report.
        /// </summary>
        public void SetEvaluationMessage(System.Func<bool, string> evalMessageGetter)
        {
            _evalMessageGetter = evalMessageGetter;
        }

        /// <summary>
        /// Applied to every report returned by later Process calls.
        /// </summary>
        public void SetEvaluationMessagePosition(GrapeCity.ActiveReports.Extensibility.Layout.EvalPosition pos)
        {
            _evalPosition = pos;
        }

        /// <summary>
        /// Registered in the service container of every later processing.
        /// </summary>
        public void SetErrorMessageLocalizationService(GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService msgSvc)
        {
            _localizedMsgSvc = msgSvc;
        }

        public void SetLicenseLevel(GrapeCity.ActiveReports.Extensibility.Rendering.Components.LicenseLevel? licenseLevel)
        {
            _licenseLevel = licenseLevel;
        }

        /// <summary>
        /// Builds a nested processor for a subreport from the supplied data. Because the snapshot
        /// is marked as a subreport, the nested run uses that data directly, skips snapshot
        /// validation and renders into the parent's context without forking. The resource locator,
        /// config, custom context, services, item factory and pre-validation setting are shared
        /// with the parent.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport CreateSubreport(GrapeCity.ActiveReports.Core.Rendering.Internal.RenderingContext2 context, GrapeCity.ActiveReports.PageReportModel.Report report, System.Collections.Generic.IEnumerable<GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter> parameters, GrapeCity.ActiveReports.Core.Rendering.Data.ReportDataSnapshot data)
        {
            if ((report == null))
            {
                throw new System.ArgumentNullException(nameof(report));
            }

            // The parameters are materialized once before being applied to the nested processor.
            GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter[] parameterValues = parameters.ToArray();
            ReportProcessor ret = new ReportProcessor(report, _resourceLocator, _dataTreeBuilderConfig, _customContext, new GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot(data).ForSubReport(), _services)
            {
                _renderingContext = context,
                ReportItemFactory = ReportItemFactory,
                PreValidation = PreValidation
            };
            // The values are set after construction, since the nested constructor builds its own
            // parameter manager from the subreport definition. Processing then runs without
            // refreshing data or parameter data.
            GrapeCity.ActiveReports.Core.Rendering.Internal.ParameterValueHelpers.SetParametersValues(ret.Parameters, parameterValues);
            return ret.Process(false, false);
        }
    }
}
