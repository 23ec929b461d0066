/*
 * Compiles a container's page-name expression once, on top of the shared report-item compilation
 * done by the base program, so renderers such as Rectangle can evaluate it per data scope.
 */
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rendering.Components;
  using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

  internal class ContainerProgram : ReportItemProgram<Container>
  {
    public EvalFunc<string> PageName { get; private set; }

    public ContainerProgram(IProgramServices services, Container item, Content dataContent)
      : base(services, item, dataContent)
    {
      // The empty string is the fallback value passed to the compiler for this expression.
      this.PageName = this.CompileExpression(item.PageName, string.Empty);
    }
  }
}
