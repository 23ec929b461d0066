using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.HtmlTextBox;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces
{
	/// <summary>
	/// An interface for HTML items so that they can be recognized by Rendering Tree Processor and 
	/// their child containers can be made.
	/// </summary>
	public interface IPartItem
	{
		/// <summary>
		/// Gets the report item from which item is created.
		/// </summary>
		IReportItem ReportItem { get; }
	}
}
