using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Design.Advanced
{
  /// <exclude />
  public interface IExportViewerFactory
  {
    IExportViewer CreateExportViewer(Viewer viewer);
  }
}
