/*
 * Generic program for data regions that, on top of the base report-item compilation, compiles the
 * NoRows message and PageName expressions with the empty string as fallback.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  public class DataRegionProgram<T> : ReportItemProgram<T>, IEvalProgram<T> where T : PageReportModel.DataRegion
  {
    public EvalFunc<string> NoRows { get; private set; }
    public EvalFunc<string> PageName { get; private set; }

    public DataRegionProgram(IProgramServices services, T item, Content dataContent)
      : base(services, item, dataContent)
    {
      this.NoRows = this.CompileExpression(item.NoRows, string.Empty);
      this.PageName = this.CompileExpression(item.PageName, string.Empty);
    }
  }
}
