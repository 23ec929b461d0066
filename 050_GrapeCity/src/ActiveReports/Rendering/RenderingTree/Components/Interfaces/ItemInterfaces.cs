/*
 * Items that expose custom CSS class names, and parts that expose a report item.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces
{
	public interface ICustomCssStyles
	{
		string CustomCSSClasses { get; }
	}

	public interface IPartItem
	{
		IReportItem ReportItem { get; }
	}
}
