/*
 * Builds either a layout tree or a report layout from a LayoutInfo.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutEngine
	{
		ILayoutTree BuildLayout(LayoutInfo layoutInfo);

		IReportLayout BuildReportLayout(LayoutInfo layoutInfo);
	}
}
