/*
 * Adds nothing to the base report-item program and only fixes PartItem as the definition type, so
 * all expression, style, action and size work happens in ReportItemProgram.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class PartItemProgram : ReportItemProgram<PartItem>
  {
    public PartItemProgram(IProgramServices services, PartItem item, Content dataContent)
      : base(services, item, dataContent)
    {
    }
  }
}
