namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A report item that handles clicks itself (custom report items); see IReportItem.OnClick.
	/// </summary>
	public interface IInteractiveItem : IReportItem
	{
	}
}
