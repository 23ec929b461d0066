/*
 * Rendering item for an overflow placeholder that only exposes its definition's OverflowName. The
 * base ReportItemDefinition is cast to the model type, so the program passed in must describe an
 * OverflowPlaceHolder element or the cast throws.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  internal sealed class OverflowPlaceHolder : ReportItem, IOverflowPlaceHolder
  {
    public OverflowPlaceHolder(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
      : base(program, dataScope)
    {
    }

    internal PageReportModel.OverflowPlaceHolder Definition
    {
      get { return (PageReportModel.OverflowPlaceHolder)ReportItemDefinition; }
    }

    public string OverflowName
    {
      get { return Definition.OverflowName; }
    }
  }
}
