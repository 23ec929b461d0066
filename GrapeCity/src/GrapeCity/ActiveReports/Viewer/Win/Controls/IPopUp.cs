using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Represents the interface that provides the ability to receive notifications when the pop-up window is shown or hidden
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IPopUp
	{
		/// <summary>
		/// Notifies the pop-up window that it was hidden
		/// </summary>
		void Hided();
		/// <summary>
		/// Notifies the pop-up window that it was shown
		/// </summary>
		void Shown();
	}
}

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Provides a method that is used to show or hide a drop-down window for a child control.
	/// </summary>
	internal interface IPopupControlHost
	{
		/// <summary>
		/// When implemented, shows a drop-down window for a child control.
		/// </summary>
		void ShowDropDown();
		/// <summary>
		/// When implemented, hides a drop-down window for a child control.
		/// </summary>
		void HideDropDown();
	}
}
