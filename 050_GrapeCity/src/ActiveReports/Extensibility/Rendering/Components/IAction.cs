namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents an action in a action collection, including its definitional information.
	/// </summary>
	public interface IAction
	{
		/// <summary>
		/// Gets a fragment of a bookmarkable report item identifier to which the action navigates. 
		/// </summary>
		string BookmarkLink { get; }

		/// <summary>
		/// Gets the URI to navigate to when an action is selected. The URI can also a 
		/// fragment identifier.
		/// </summary>
		string HyperLink { get; }

		/// <summary>
		/// Gets the information for a drillthrough action, including the report to drill to 
		/// and the parameters for that report.  
		/// </summary>
		IDrillthrough Drillthrough { get; }

		/// <summary>
		/// Gets the Action type.
		/// </summary>
		ActionType ActionType { get; }
	}
}
