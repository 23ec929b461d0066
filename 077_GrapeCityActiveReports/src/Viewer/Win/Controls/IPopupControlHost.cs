namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Host that opens and closes its drop-down on request.
	/// </summary>
	internal interface IPopupControlHost
	{
		void ShowDropDown();
		void HideDropDown();
	}
}
