/*
 * Holds the message shown in an info panel, or null when hidden. Every assignment raises a Message
 * change, even when the value is unchanged.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class InfoViewModel : ActiveModel
	{
		private InfoMessage? _message;

		private bool _isSuccessMsgSuppress;

		public InfoMessage? Message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
				RaisePropertyChanged("Message");
			}
		}

		public void ShowSuccess(string message)
		{
			if (!_isSuccessMsgSuppress)
			{
				Message = new InfoMessage(InfoPanelMessageType.Success, message, string.Empty);
			}
		}

		public void ShowError(string errorType, string caption, string details)
		{
			Message = new InfoMessage(InfoPanelMessageType.Error, caption, details, errorType);
		}

		public void Hide()
		{
			Message = null;
		}

		/// <summary>
		/// While suppressed, ShowSuccess does nothing, but errors still show. The flag stays until
		/// it is set again.
		/// </summary>
		public void SuppressSuccessMsg(bool suppress)
		{
			_isSuccessMsgSuppress = suppress;
		}
	}
}
