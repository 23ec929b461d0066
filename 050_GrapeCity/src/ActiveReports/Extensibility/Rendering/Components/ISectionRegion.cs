namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a report item that starts a new group which results in a section change. 
	/// </summary>
	public interface ISectionRegion
	{
		/// <summary>
		/// Determines whether it is required to start a new section.
		/// </summary>
		bool NewSection { get; }
	}
}
