namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
	using System;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	internal static class Utils
	{
		/// <summary>
		/// The report laid out in pages for the device, by the layout engine the report offers.
		/// </summary>
		public static ILayoutTree ObtainLayoutTree(IReport report, ITargetDevice target, ITextMetricsProvider metricsProvider)
		{
			if (!(report.GetService(typeof(ILayoutEngineFactory)) is ILayoutEngineFactory factory))
				throw new InvalidOperationException("No required ILayoutEngineFactory service!");
			return factory.GetLayoutEngine().BuildLayout(new LayoutInfo(report, target, metricsProvider));
		}
	}
}
