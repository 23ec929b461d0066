/*
 * Declares alert display: success messages, errors with type, caption and details, hiding, and
 * switching success messages off.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IAlertManager
	{
		void ShowSuccess(string message);
		void ShowError(string errorType, string caption, string details);
		void HideInfo();
		void SuppressSuccessMsg(bool suppress);
	}
}
