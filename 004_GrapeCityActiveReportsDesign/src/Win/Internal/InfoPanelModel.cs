/*
 * Drives an info panel through its nullable Message: a success or error message shows it, and null
 * hides it. Success messages can be suppressed; errors cannot.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class InfoPanelModel : ActiveModel
	{
		private InfoPanelMessage? _message;
		private bool _isSuccessMsgSuppress;

		public InfoPanelMessage? Message
		{
			get => _message;
			// Raises the notification on every set, even when the value is unchanged.
			set
			{
				_message = value;
				RaisePropertyChanged(nameof(Message));
			}
		}

		public void ShowSuccess(string message)
		{
			if (_isSuccessMsgSuppress)
				return;
			Message = new InfoPanelMessage(InfoPanelMessageType.Success, message, string.Empty);
		}

		public void ShowError(string errorType, string caption, string details)
		{
			Message = new InfoPanelMessage(InfoPanelMessageType.Error, caption, details, errorType);
		}

		public void Hide()
		{
			Message = null;
		}

		public void SuppressSuccessMsg(bool suppress)
		{
			_isSuccessMsgSuppress = suppress;
		}
	}
}
