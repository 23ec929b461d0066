/*
 * Extends the rendering extension contract with a layout tree, the report, a limit on preview
 * pages, and indexed access to rendered pages through GetPage.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IReportRenderingExtension : IRenderingExtension
    {
        IReportLayout LayoutTree { get; }
    
        int PreviewPagesLimit { get; }

        IReport Report { get; }

        IRenderedPage GetPage(int pageIndex);
    }
}
