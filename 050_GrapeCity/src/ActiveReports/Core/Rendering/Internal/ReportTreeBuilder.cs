/*
 * Builds a rendered report tree from a report store, computing the data first when none is passed
 * in. The public BuildReport evaluates the initial slicer state, applies any slice actions to it
 * and runs the data tree builder. The private overload then creates an evaluation context and a
 * rendering context, applies the actions to that context's interactivity, and wraps the data in a
 * snapshot with a root group scope. It then registers services and creates the RenderedReport.
 * Nested reports come back through a callback held by the rendering context, which reenters the
 * private overload with the owner context.
 */
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using System.Linq;
using System.Collections.Generic;
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using DataParameter = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ReportTreeBuilder
    {
        /// <summary>
        /// Never null after construction, because the constructor substitutes defaults; the
        /// Services member it exposes can still be null.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Rendering.RenderingTreeBuilderConfig config;
private readonly GrapeCity.ActiveReports.Rendering.RenderingOptions options;

        private IRenderReportItemFactory ReportItemFactory => this.config.ReportItemFactory;

        private IServiceProvider Services => this.config.Services;

        /// <summary>
        /// Null arguments become default instances, so ReportItemFactory and Services can always be
        /// read without a null check on the config.
        /// </summary>
        public ReportTreeBuilder(GrapeCity.ActiveReports.Rendering.RenderingTreeBuilderConfig config = null, GrapeCity.ActiveReports.Rendering.RenderingOptions options = null)
        {
            this.config = config ?? new GrapeCity.ActiveReports.Rendering.RenderingTreeBuilderConfig();
            this.options = options ?? new GrapeCity.ActiveReports.Rendering.RenderingOptions();
        }

        /// <summary>
        /// When data is null it is built here. Only Slice actions influence that data, while every
        /// action is applied again to interactivity in the private overload.
        /// </summary>
        public IReport BuildReport(ReportStore reportStore, ReportDataSnapshot data = null, DataParameter[] parameters = null, SubreportsInfo subreports = null, ActionKey[] actions = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null, bool isSnapshotLimitedInteractivity = false)
        {
            if (data == null)
            {
                // The initial slicer state comes from the root report's slicers, using dataset and
                // record set resolvers built from the root report and the store's resource
                // locator.
                SlicerStateStore slicerStore = new SlicerStateStore(SlicersHelper.EvaluateInitialState(reportStore.RootReport.ReportSlicers, DataSetResolverExtensions.CreateGetDataSetFn(reportStore.RootReport, reportStore.ResourceLocator), EngineDataProcessor.CreateGetRecordSetFn(reportStore.RootReport, reportStore.ResourceLocator, (GrapeCity.ActiveReports.Rendering.DataTreeBuilderConfig)null)));
                if (actions != null)
                {
                    // Slice actions are the only ones that change slicer state before data is
                    // built. Other kinds take effect only after the data exists.
                    foreach (ActionKey item in actions.Where<ActionKey>((ActionKey a) => a.Kind == ActionKind.Slice))
                    {
                        slicerStore.Apply(item);
                    }
                }

                // Runs without cancellation and captures the slicer state as an array in the
                // InteractiveState passed to the data build.
                data = DataTreeBuilder.BuildData(reportStore, CancellationToken.None, (GrapeCity.Enterprise.Data.DataEngine.Definitions.Report)null, (GrapeCity.ActiveReports.Rendering.DataTreeBuilderConfig)null, parameters, new InteractiveState() { Slicers = slicerStore.Slicers.ToArray() }, (GrapeCity.ActiveReports.Extensibility.Rendering.IReportInformationService)null, customContext);
            }
            // A null owner context marks this as the root report, and a null root scope leaves the
            // report scope key unset.
            return BuildReport(reportStore.RootReport, data, parameters ?? new DataParameter[0], reportStore, subreports, null, actions, customContext, isSnapshotLimitedInteractivity, null);
        }

        /// <summary>
        /// Shared by the root report and nested reports. A null ownerInfo means root, and a
        /// non-null one means the call came through the subreport callback.
        /// </summary>
        private IReport BuildReport(GrapeCity.ActiveReports.PageReportModel.Report report, ReportDataSnapshot reportData, DataParameter[] reportParameters,
            ReportStore reportStore, SubreportsInfo subreports, ReportRenderingContext ownerInfo,
            ActionKey[] actions,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext,
            bool isSnapshotLimitedInteractivity,
            ScopeKey? rootScope = null)
        {
            // The subreport callback passes null parameters, so these default to an empty array
            // here.
            reportParameters = reportParameters ?? new DataParameter[] { };
            
            // Wraps the IReportInformationService from Services when one is registered. Services
            // itself may be null, hence the conditional access.
            var reportInfo = new ReportInformationService(Services?.GetService<IReportInformationService>());
            IEvaluationContext evaluationContext =
                 DataTreeBuilder.CreateSnapshotEvaluationContext(
                    report,
                    reportParameters,
                    reportStore.ResourceLocator,
                    reportInfo, customContext
                    );

            // Root status is captured before ownerInfo is replaced by a new context below.
            var isSubReport = ownerInfo != null;
            // The callback passes its second argument as the report, its fourth as the data, its
            // first as the owner context and its fifth as the root scope. Parameters, subreports
            // and actions are dropped, and limited interactivity is false.
            ownerInfo = ownerInfo
                        ?? new ReportRenderingContext(
                            reportStore,
                            ReportEval.MakeEvaluator(evaluationContext),
                            this.ReportItemFactory,
                            (rpt, rpt2, p, d, s) => this.BuildReport(rpt2, d, null, reportStore, null, rpt, null, customContext, false, s), subreports, null);
            // Runs on every call, so nested reports carry this builder's options.
            ownerInfo.RenderingOptions = this.options;

            // An existing name on the owner context is kept. A fresh root context takes the name
            // of the data definition.
            if (string.IsNullOrEmpty(ownerInfo.ReportInternalName))
            {
                ownerInfo.ReportInternalName = reportData.ReportDataDefinition.Name;
            }

            // Every action is applied, including Slice actions already used to build the data.
            if (actions != null)
            {
                foreach (var action in actions)
                {
                    ownerInfo.Interactivity.Apply(ownerInfo.ReportStore, action);
                }
            }
            SubreportsInfo sustoreResult = null;
            // The subreport list is collected only for the root report; nested reports leave it
            // null in their snapshot.
            if (!isSubReport)
            {
                var sustore = ownerInfo.ReportStore.GetSubreports(reportStore.ResourceLocator);
                sustoreResult = new SubreportsInfo(sustore.Subreports.ToArray(), sustore.Map.ToArray());
            }
            var reportData2 = new ReportSnapshot(reportData, null, sustoreResult, null, null, null, null);
            var reportDataDefinition = reportData2.Data.ReportDataDefinition;
            
            // Nested reports get a key made of the formatted root scope, a comma and the result
            // data id. For example, "s1" and id 7 give "s1,7"; the root gets no key.
            var reportScope = rootScope == null ? (ScopeKey?)null : new ScopeKey($@"{rootScope},{reportData.ResultTree.Data.Id}");
            var region = new GroupDataScope(
                reportDataDefinition.Name,
                reportDataDefinition.Content,
                reportData.ResultTree.Data,
                evaluationContext,
                null,
                null,
                null,
                reportScope
                );
            // Stores the root group scope on the context for use during rendering.
            ownerInfo.dataScope2 = region;

            // The registry also exposes the information service and the store to renderers.
            var renderers = new RendererRegistry(Services);
            renderers.AddService(typeof(IReportInformationService), reportInfo);
            renderers.AddService(typeof(ReportStore), reportStore);
            var reportInstance = new RenderedReport(ownerInfo, report, renderers, region, isSnapshotLimitedInteractivity, reportData.RecordsTree);

            // The registry and the context receive the report only after it is constructed,
            // because the constructor itself needs both. The context reference lets later
            // subreport callbacks reach it.
            renderers.SetReport(reportInstance);
            ownerInfo.Report = reportInstance;

            return reportInstance;
        }
    }
}
