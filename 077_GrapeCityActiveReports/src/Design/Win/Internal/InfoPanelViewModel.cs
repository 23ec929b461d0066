using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// ViewModel for InfoPanel.
	/// </summary>
	internal class InfoPanelViewModel : ActiveModel
	{
		#region Field
		private InfoPanelMessage? _message;
		private bool _isSuccessMsgSuppress;
		#endregion

		#region property
		/// <summary>
		/// Gets or sets the MessageVm.
		/// </summary>
		public InfoPanelMessage? Message
		{
			get => _message; set
			{
				// Change notification is always raised, even when the value is unchanged, so the
				// same message shown again still refreshes the panel.
				this._message = value;
				RaisePropertyChanged(nameof(Message));
			}
		}
		#endregion

		#region Method

		/// <summary>
		/// Show success message.
		/// </summary>
		/// <param name="message">message.</param>
		public void ShowSuccess(string message)
		{
			// While suppression is on, success messages are dropped and any message already shown
			// stays. Errors are always shown.
			if (_isSuccessMsgSuppress) return;
			Message = new InfoPanelMessage(InfoPanelMessageType.Success, message, string.Empty);
		}

		/// <summary>
		/// Shows error.
		/// </summary>
		/// <param name="error">Error message.</param>
		/// <param name="message">Message.</param>
		/// <param name="details">Details.</param>
		public void ShowError(string error, string message, string details)
		{
			Message = new InfoPanelMessage(InfoPanelMessageType.Error, message, details, error);
		}

		/// <summary>
		/// Hides the InfoPanel.
		/// </summary>
		public void Hide()
		{
			// Null means that no panel is shown.
			Message = null;
		}

		/// <summary>
		/// Set suppress success message or not.
		/// </summary>
		public void SuppressSuccessMsg(bool suppress)
		{
			this._isSuccessMsgSuppress = suppress;
		}

		#endregion
	}
}
