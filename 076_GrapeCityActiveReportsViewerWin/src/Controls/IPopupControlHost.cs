/*
 * Opens and closes a popup host's drop-down.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal interface IPopupControlHost
	{
		void ShowDropDown();
		void HideDropDown();
	}
}
