namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// An item that could be toggled.
	/// </summary>
	public interface IToggleReceiver
	{
		/// <summary>
		/// Label of the item that toggles this item.
		/// </summary>
		string ToggleItem { get; }

		/// <summary>
		/// Determines if an item is configured as hidden.
		/// </summary>
		bool Hidden { get; }
	}
}
