namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a page with more specific formatting than a standard list.
	/// </summary>
	public interface IFixedPage : IDataRegion
	{
		/// <summary>
		/// The collection of content of a fixed page.
		/// </summary>
		IItemCollection<IFixedPageContent> Contents { get; }

		/// <summary>
		/// Returning BorderStyle, BorderColor and BackgroundColor of FixedPage including FixedPageStyle collection.
		/// </summary>
		IStyle GetStyle(int pageIndex);
	}
}
