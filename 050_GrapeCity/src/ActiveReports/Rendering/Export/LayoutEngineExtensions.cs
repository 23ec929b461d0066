using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	public static class LayoutEngineExtensions
	{
		/// <summary>
		/// Lays report item out.
		/// </summary>
		/// <param name="engine">The layout engine.</param>
		/// <param name="report">The report to lay out.</param>
		/// <param name="textMetricsProvider">The text metrics provider.</param>
		/// <param name="interactivity">Target device <see cref="Features.FeatureInteractivity"/> value</param>
		/// <param name="targetDevice">Target device kind.</param>
		/// <param name="paginated">Target device <see cref="Features.FeaturePagination"/> value</param>
		/// <param name="pro">Target device <see cref="ExtensionsFeatures.PageScaleToFitFactor"/> value</param>
		/// <returns>
		/// Laid report.
		/// </returns>
		public static IReportLayout Layout(this ILayoutEngine engine, IReport report, ITextMetricsProvider textMetricsProvider, TargetDeviceKind targetDevice, InteractivityType interactivity, bool paginated = true, bool pro = true)
		{
			// Builds a target device from the given kind, interactivity, pagination and
			// scale-to-fit flags, then lays out the whole report with it.
			var info = new LayoutInfo(report, new TargetDevice(report, targetDevice, interactivity, true, paginated, pro), textMetricsProvider);
			return engine.BuildReportLayout(info);
		}
	}
}
