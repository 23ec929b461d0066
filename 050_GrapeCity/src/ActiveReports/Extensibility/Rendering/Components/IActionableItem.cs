namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes an item that can be an action.
	/// </summary>
	public interface IActionableItem
	{
		/// <summary>
		/// A optional shared <see cref="IAction"/> object.
		/// </summary>
		IAction Action { get; }
	}
}
