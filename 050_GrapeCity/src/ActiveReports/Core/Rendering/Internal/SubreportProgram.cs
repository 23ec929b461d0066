/*
 * Compiles a subreport's no-rows message and page name once, alongside the base report-item
 * expressions, and exposes them as readonly evaluators.
 */
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rendering.Components;
  using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

  internal sealed class SubreportProgram : ReportItemProgram<Subreport>
  {
    public readonly EvalFunc<string> NoRowsMessage;
    public readonly EvalFunc<string> PageName;

    public SubreportProgram(IProgramServices services, Subreport item, Content dataContent)
      : base(services, item, dataContent)
    {
      // Both expressions use the empty string as their fallback value.
      this.NoRowsMessage = this.CompileExpression(item.NoRows, string.Empty);
      this.PageName = this.CompileExpression(item.PageName, string.Empty);
    }
  }
}
