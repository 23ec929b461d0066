/*
 * Layout area that also reports whether it is visible.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutAreaCollapsible : ILayoutArea
	{
		bool Visible { get; }
	}
}
