namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes an item that can appear in the document map.
	/// </summary>
	public interface IDocumentMapItem
	{
		/// <summary>
		/// Label of the item in the document map.
		/// </summary>
		string Label { get; }
	}
}
