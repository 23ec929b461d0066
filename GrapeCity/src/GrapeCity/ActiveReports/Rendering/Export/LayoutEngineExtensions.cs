using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Export
{
    /// <summary>
    /// Helper static methods.
    /// </summary>
    public static class LayoutEngineExtensions
    {
        /// <summary>
        /// Builds a report layout.
        /// </summary>
        /// <param name="engine">Layout engine.</param>
        /// <param name="report">Report to apply layout to.</param>
        /// <param name="textMetricsProvider">Text metrics provider.</param>
        /// <param name="targetDevice">Target device type.</param>
        /// <param name="interactivity">Report interactivity specification.</param>
        /// <param name="paginated">Determines whether a report is paginated or not.</param>
        /// <param name="pro">Determines whether pro or standard is enabled.</param>
        /// <returns>Report layout result.</returns>
        public static IReportLayout Layout(this ILayoutEngine engine, IReport report,
            ITextMetricsProvider textMetricsProvider, TargetDeviceKind targetDevice,
            InteractivityType interactivity, bool paginated = true, bool pro = true)
        {
            var layoutInfo = new LayoutInfo(report,
                new TargetDevice(report, targetDevice, interactivity, true, paginated, pro), textMetricsProvider);
            return engine.BuildReportLayout(layoutInfo);
        }
    }
}
