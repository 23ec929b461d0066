namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes an item with accessibility support.
	/// </summary>
	public interface IAccessibleItem
	{
		/// <summary>
		/// The description of how this Report Item item displays for screen readers.
		/// </summary>
		string AccessibleDescription { get; }
	}
}
