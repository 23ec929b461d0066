/*
 * Factory contract that takes a Win Viewer and returns an IExportViewer for it; the alias below
 * fixes Viewer to the Win viewer class.
 */
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Design.Advanced
{
    using Viewer = GrapeCity.ActiveReports.Viewer.Win.Viewer;
  /// <exclude />
  public interface IExportViewerFactory
  {
    IExportViewer CreateExportViewer(Viewer viewer);
  }
}
