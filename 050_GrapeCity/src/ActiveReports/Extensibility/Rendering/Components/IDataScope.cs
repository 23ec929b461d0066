namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a node in a data structure
	/// </summary>
	public interface IDataScope
	{
		/// <summary>
		/// Name of the node.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Parent node.
		/// </summary>
		IDataScope[] Parents { get; }

		/// <summary>
		/// Id of a node.
		/// </summary>
		int Id { get; }
	}
}
