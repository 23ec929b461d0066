/*
 * Holds the item factory, which defaults to the shared instance, and the optional services used
 * while building.
 */
using GrapeCity.ActiveReports.Rendering.Components;
using System;

namespace GrapeCity.ActiveReports.Rendering
{
    public class RenderingTreeBuilderConfig
    {
        public IRenderReportItemFactory ReportItemFactory = RenderReportItemFactory.Instance;
        public IServiceProvider Services;
    }
}
