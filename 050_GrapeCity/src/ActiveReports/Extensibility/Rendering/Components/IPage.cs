namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	using Rendering;

	/// <summary>
	/// Represents a rendering page (contains rendered report items).
	/// </summary>
	public interface IPage : IRenderComponent, IReportItemContainer, IToggleReceiver
	{
		/// <summary>
		/// Determines whether page place holders must be throw error if all deferred content is empty.
		/// </summary>
		bool ThrowIfPlaceHoldersEmpty { get; }
	}
}
