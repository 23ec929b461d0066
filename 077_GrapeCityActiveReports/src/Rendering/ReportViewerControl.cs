/*
 * Exposes report building as extension methods on ReportStore and defines the configuration they
 * accept. Both overloads create a ReportBuilder2 from the optional config and forward to it,
 * replacing null parameters with an empty array. They differ only in whether the
 * limited-interactivity flag is passed on.
 */
namespace GrapeCity.ActiveReports.Rendering {
  using System;
  using System.Collections.Generic;
  using GrapeCity.ActiveReports.Core.Rendering.Data;
  using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
  using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
  using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
  using GrapeCity.ActiveReports.Rendering.Components;
  using DataEngine=GrapeCity.Enterprise.Data.DataEngine;
  ///<summary>Report builder</summary>
  public static class ReportExtensions {
    ///<summary>Builder of report renderer</summary>
    public static IReport BuildReport(
        this ReportStore reportStore, 
        ReportDataSnapshot data = null, 
        DataEngine.DataParameter[] parameters = null,
        RenderingTreeBuilderConfig config = null,
        SubreportsInfo subreports = null,
        ActionKey[] actions = null,
        IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext = null) {
      // A null config gives the builder the default item factory and no services.
      var rt = new ReportBuilder2(config);
      // The interactivity flag is not passed, so the builder's default of false applies; with null
      // data, the builder computes the snapshot itself.
      return rt.BuildReport(reportStore, data, parameters ?? new DataEngine.DataParameter[0], subreports, actions, customContext);
    }
    /// <summary>
    /// Every argument is required here, which lets callers set isSnapshotLimitedInteractivity;
    /// apart from that flag it behaves like the overload above.
    /// </summary>
    public static IReport BuildReport(
        this ReportStore reportStore,
        ReportDataSnapshot data,
        bool isSnapshotLimitedInteractivity,
        DataEngine.DataParameter[] parameters,
        RenderingTreeBuilderConfig config,
        SubreportsInfo subreports,
        ActionKey[] actions,
        IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext) {
      var rt = new ReportBuilder2(config);
      // The flag is forwarded last, matching the builder's parameter order.
      return rt.BuildReport(reportStore, data, parameters ?? new DataEngine.DataParameter[0], subreports, actions, customContext, isSnapshotLimitedInteractivity);
    }
  }

  ///<summary>Report tree configuration</summary>
  public class RenderingTreeBuilderConfig {
    ///<summary>Renderer of report item, use <see cref="RenderReportItemFactory.Instance"/> if nothing specified</summary>
    public IRenderReportItemFactory ReportItemFactory = RenderReportItemFactory.Instance;
    ///<summary>Service provider</summary>
    public IServiceProvider Services;
  }
}
