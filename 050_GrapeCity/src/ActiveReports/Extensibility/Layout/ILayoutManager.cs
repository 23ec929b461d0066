/*
 * Initialize takes the report item and target device that Measure and Layout do not receive; both
 * of those take a context.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutManager
	{
		void Initialize(Rendering.Components.IReportItem forReportItem, ITargetDevice targetDevice);

		LayoutCapabilities Capabilities { get; }

		LayoutResult Measure(LayoutContext context);

		LayoutResult Layout(LayoutContext context);
	}
}
