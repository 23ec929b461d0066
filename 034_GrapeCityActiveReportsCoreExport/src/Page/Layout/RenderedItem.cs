namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	/// <summary>
	/// A drawn item (shape or line) inside an item container, placed relative to the container.
	/// </summary>
	internal sealed class RenderedItem : LayoutElement
	{
		public RenderedItem(IReportItem item)
		{
			FromItem(item);
		}
	}
}
