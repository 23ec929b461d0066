
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Defines identifiers that indicate how designer action lists have changed.
	/// </summary>
	public enum DesignerActionListsChangedType
	{
		/// <summary>
		/// The current list of designer action lists has new lists contained in the list.
		/// </summary>
		ActionListsAdded = 0,

		/// <summary>
		/// The current list of designer action lists has lists removed from the list.
		/// </summary>
		ActionListsRemoved = 1,
	}
}
