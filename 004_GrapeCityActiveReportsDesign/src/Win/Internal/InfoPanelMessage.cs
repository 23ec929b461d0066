/*
 * Value type for one info-panel message: its kind, caption, details and an optional error category
 * that stays null unless given.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal struct InfoPanelMessage
	{
		public string ErrorType;
		public string Message;
		public string Details;
		public InfoPanelMessageType Type;

		public InfoPanelMessage(InfoPanelMessageType type, string message, string details, string errorType = null)
		{
			ErrorType = errorType;
			Message = message;
			Details = details;
			Type = type;
		}
	}
}
