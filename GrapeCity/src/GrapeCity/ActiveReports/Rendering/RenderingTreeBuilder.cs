/*
 * Turns a report store into a rendered report tree. The public BuildReport builds a data snapshot
 * only when the caller passes none. It first works out the starting slicer state, applies any
 * Slice actions to it, then builds the data with those slicers. It then hands off to the private
 * overload. That overload sets up the evaluation and rendering contexts, applies every action, and
 * creates the root data scope. It links the report and its service container to each other.
 * Subreports come back into the private overload through a callback held by the rendering context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering
{
    public sealed class RenderingTreeBuilder
    {
        private readonly RenderingTreeBuilderConfig _config;
        private IRenderReportItemFactory ReportItemFactory => _config.ReportItemFactory;
        private IServiceProvider Services => _config.Services;

        public RenderingTreeBuilder(
            RenderingTreeBuilderConfig config = default)
        {
            // A null config falls back to a default one, with the shared item factory and no
            // services.
            _config = config ?? new RenderingTreeBuilderConfig();
        }
        
        public IReport BuildReport(
            ReportStore reportStore,
            ReportDataSnapshot data = default,
            DataParameter[] parameters = default,
            SubreportsInfo subreports = default,
            ActionKey[] actions = default,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = default)
        {
            // A supplied snapshot is used as it is; only a missing one is built here from the
            // store.
            if (data == default)
            {
                // The starting slicer values are evaluated against the root report's data sets and
                // record sets.
                var state = new SlicerStateSet(SlicersHelper.EvaluateInitialState(
                        reportStore.RootReport.ReportSlicers,
                        DataSetProvider.CreateGetDataSetFn(reportStore.RootReport, reportStore.ResourceLocator),
                        EngineDataProcessor.CreateGetRecordSetFn(reportStore.RootReport, reportStore.ResourceLocator, (DataTreeBuilderConfig)null)
                    ));
                
                if (actions != null)
                {
                    // Only Slice actions change the slicer state used for the data. The private
                    // overload still applies the full action list to interactivity.
                    foreach (var slicer in actions.Where(a => a.Kind == ActionKind.Slice))
                    {
                        state.Apply(slicer);
                    }
                }

                // The data build runs with no cancellation token, so it cannot be stopped once
                // started.
                data = DataTreeBuilder.BuildData(
                    reportStore: reportStore,
                    cancel: System.Threading.CancellationToken.None,
                    reportQuery: null,
                    config: null,
                    parameters: parameters,
                    interactiveState: new InteractiveState { Slicers = state.Slicers.ToArray() },
                    customContext: customContext
                );
            }
            // Passing a null context marks this as a root build, not a subreport build.
            return BuildReport(
                reportStore.RootReport,
                data,
                parameters ?? new DataParameter[0],
                reportStore,
                subreports,
                null,
                actions,
                customContext
            );
        }

        private IReport BuildReport(
            PageReportModel.Report report,
            ReportDataSnapshot data = null,
            DataParameter[] parameters = null,
            ReportStore reportStore = null,
            SubreportsInfo subreports = null,
            RenderingContext2 context = null,
            ActionKey[] actions = null,
            IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null)
        {
            // Subreport calls may pass null parameters, so this keeps the evaluation context from
            // receiving null.
            parameters = parameters ?? new DataParameter[] { };

            // Services may be null, and then the wrapper is given null in place of a configured
            // information service.
            var reportInformationService = new ReportInformationService(Services?.GetService<IReportInformationService>());
            var eval = DataTreeBuilder.CreateSnapshotEvaluationContext(report, parameters, reportStore.ResourceLocator, reportInformationService, customContext);

            // Only the subreport callback below passes a context in, so a non-null context means a
            // subreport build.
            var isSubreport = context != null;
            
            // For a root build, a new context is created whose callback re-enters this method once
            // per subreport.
            context = context ?? new RenderingContext2(
                reportStore,
                ReportEval.MakeEvaluator(eval),
                ReportItemFactory,
                ( RenderingContext2 subreportContext, PageReportModel.Report r, IEnumerable<DataParameter> para, ReportDataSnapshot snapshotData ) =>
                    {
                        // Subreport builds share the root's store and custom context, but get no
                        // actions and no subreports info.
                        return BuildReport(r, snapshotData, para?.ToArray(), reportStore, null, subreportContext, null, customContext);
                    },
                subreports,
                null
            );
            context.ReportInternalName = data.ReportDataDefinition.Name;

            if (actions != null)
            {
                // Actions are applied in array order, so a later action acts on the state left by
                // earlier ones.
                foreach(var action in actions)
                {
                    context.Interactivity.Apply(context.ReportStore, action);
                }
            }

            
            SubreportsInfo subreportInfo = null;
            // Only the root build collects subreports from the store; subreport snapshots carry
            // null subreports info.
            if (!isSubreport)
            {
                var subreportsStore = context
                    .ReportStore
                    .GetSubreports(reportStore.ResourceLocator);
                subreportInfo = new SubreportsInfo(
                    subreportsStore.Subreports.ToArray(), 
                    subreportsStore.Map.ToArray()
                );
            }

            var snapshot = new ReportSnapshot(data, null, subreportInfo, null, null, null, null);

            var snapshotReportDataDefinition = snapshot.Data.ReportDataDefinition;
            // The root data scope covers the whole result tree's data and uses the snapshot
            // evaluation context.
            var component = new GroupMemberScope(
                snapshotReportDataDefinition.Name,
                snapshotReportDataDefinition.Content,
                data.ResultTree.Data,
                eval,
                null,
                null,
                null
            );
            context.m_fixedPageDataScopeInternal = component;
            // The container adds the information service and the store on top of any configured
            // services.
            var complexReportServices = new ReportServiceContainer(Services);
            complexReportServices.AddService(typeof(IReportInformationService), reportInformationService);
            complexReportServices.AddService(typeof(ReportStore), reportStore);
            
            var rep = new RenderedReport(context, report, complexReportServices, component);

            // The report and its container point at each other, so the link is set after the
            // report is built.
            complexReportServices.SetReport(rep);
            context.Report = rep;
            
            return rep;
        }
    }
}
