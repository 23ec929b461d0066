namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using System.ComponentModel;

	/// <summary>
	/// Represents that the control has an overridable popup menu
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IPopUp
	{
		/// <summary>
		/// Called when popup is hided
		/// </summary>
		void Hided();
		/// <summary>
		/// Called when popup is shown
		/// </summary>
		void Shown();
	}
}
