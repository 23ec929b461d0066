/*
 * Turns a report store, together with a data snapshot, into a rendered report object. If no
 * snapshot is given, the public BuildReport builds one: it evaluates the root report's initial
 * slicer state, applies the slice actions to it, and then hands off to the private overload. That
 * overload sets up an evaluation context and a rendering context, replays the actions onto the
 * interactivity state, and links a service container, the data result and the RenderedReport to
 * each other. Subreports reenter the private overload through a callback held by the rendering
 * context, which passes the parent's context back in.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2 {
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using DataEngine=GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;

internal sealed class ReportBuilder2 {
  private readonly RenderingTreeBuilderConfig config;
  /// <summary>
  /// Both properties read through config, which the constructor never leaves null because a null
  /// argument falls back to a default configuration.
  /// </summary>
  private IRenderReportItemFactory ReportItemFactory { get { return config.ReportItemFactory; } }
  private IServiceProvider Services { get { return config.Services; } }

  public ReportBuilder2(RenderingTreeBuilderConfig config = null) {
    this.config = config ?? new RenderingTreeBuilderConfig();
  }

  public IReport BuildReport(ReportStore reportStore, ReportDataSnapshot data = null, DataEngine.DataParameter[] parameters = null, SubreportsInfo subreports = null, ActionKey[] actions = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null, bool isSnapshotLimitedInteractivity = false) {
    if(data == null) {
      // Starts from the initial slicer values declared on the root report, evaluated against its
      // data sets and record sets.
      var state = new SlicerStateMap(SlicersHelper.EvaluateInitialState(reportStore.RootReport.ReportSlicers, DataSetFnFactory.CreateGetDataSetFn(reportStore.RootReport, reportStore.ResourceLocator), EngineDataProcessor.CreateGetRecordSetFn(reportStore.RootReport, reportStore.ResourceLocator, null)));
      if (actions != null) {
        // Only slice actions matter for the data query; the private overload replays every action
        // kind onto the interactivity state later.
        foreach(var a in actions.Where(a => a.Kind == ActionKind.Slice)) {
          state.Apply(a);
        }
      }
      // The snapshot is built with no cancellation and with the adjusted slicers as interactive
      // state, so it already reflects the slices.
      data = DataTreeBuilder.BuildData(reportStore, System.Threading.CancellationToken.None, null, null, parameters, new DataEngine.InteractiveState() { Slicers = state.Slicers.ToArray() }, null, customContext);
    }
    // No subreport evaluator is passed, which marks this as the top-level build.
    return BuildReport(reportStore.RootReport, data, parameters ?? new DataEngine.DataParameter[0], reportStore, subreports, null, actions, customContext, isSnapshotLimitedInteractivity);
  }

  private IReport BuildReport(Report report, ReportDataSnapshot snapshot, DataEngine.DataParameter[] dataParameters, ReportStore reportStore, SubreportsInfo subreports, RenderingContext2 subreportEvaluator = null, ActionKey[] actions = null, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null, bool isSnapshotLimitedInteractivity = false) {
    dataParameters = dataParameters ?? new DataEngine.DataParameter[0];
    ReportInformationService reportInfo = new ReportInformationService(Services?.GetService<IReportInformationService>());
    IEvaluationContext evalContext = DataTreeBuilder.CreateSnapshotEvaluationContext(report, dataParameters, reportStore.ResourceLocator, reportInfo, customContext);
    // A supplied evaluator means this is a nested call coming from the subreport callback below.
    bool isSubreport = subreportEvaluator != null;
    // The callback makes subreport building recursive: it hands in the current context as
    // evaluator and passes null subreports and null actions, so nested builds neither replay
    // actions nor collect subreport stores.
    var evaluator = subreportEvaluator ??
                    new RenderingContext2(
                      reportStore,
                      ReportEval.MakeEvaluator(evalContext), 
                      ReportItemFactory,
                      (eval, rpt, p, d) => BuildReport(rpt, d, p?.ToArray(), reportStore, null, eval, null, customContext),
                      subreports,
                      null
                    );

    // The name is taken from the data definition only when the context has none, so a name already
    // set on a reused parent context is kept.
    if (string.IsNullOrEmpty(evaluator.ReportInternalName)) {
      evaluator.ReportInternalName = snapshot.ReportDataDefinition.Name;
    }
    
    // Every action is applied, including slice actions already folded into the data, in the order
    // given.
    if(actions != null) { 
      foreach(var a in actions) {
        evaluator.Interactivity.Apply(evaluator.ReportStore, a);
      }
    }

    SubreportsInfo subreportsSnapshot = null;//last level subreport should have subreport stores empty, as newly created subreport can have a different context 
    // Subreports are resolved through the store's resource locator and copied into arrays.
    if(isSubreport == false ) {
      var subreportsStore = evaluator.ReportStore.GetSubreports(reportStore.ResourceLocator);
      subreportsSnapshot = new SubreportsInfo(
        subreportsStore.Subreports.ToArray(), 
        subreportsStore.Map.ToArray());
    }

    // This local config is unrelated to the field; only the data snapshot and the subreport info
    // are filled.
    var config = new ReportSnapshot(snapshot, null, subreportsSnapshot, null, null, null, null);
    var reportDef = config.Data.ReportDataDefinition;
    var reportSnapshot = new ReportDataResult(reportDef.Name, reportDef.Content, snapshot.ResultTree.Data, evalContext, null, null, null);
    // The evaluator must hold the data result before the RenderedReport is constructed from it.
    evaluator.ReportSnapshot = reportSnapshot;
    // Layers the information service and the report store over the configured Services.
    var sp = new ServiceContainer2(Services);
    sp.AddService(typeof(IReportInformationService), reportInfo);
    sp.AddService(typeof(ReportStore), reportStore);
    var res = new RenderedReport(evaluator, report, sp, reportSnapshot, isSnapshotLimitedInteractivity);
    // The container and the report point at each other, and the evaluator receives the report
    // last.
    sp.SetReport(res);
    evaluator.Report = res;
    return res;
  }
}
}
