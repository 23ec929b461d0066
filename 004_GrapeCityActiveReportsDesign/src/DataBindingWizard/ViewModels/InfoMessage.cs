/*
 * Describes one info-panel message: its kind, caption, details and an optional error category,
 * which stays null for success messages built by InfoViewModel.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal struct InfoMessage
	{
		public string ErrorType;

		public string Message;

		public string Details;

		public InfoPanelMessageType Type;

		public InfoMessage(InfoPanelMessageType type, string message, string details, string errorType = null)
		{
			ErrorType = errorType;
			Message = message;
			Details = details;
			Type = type;
		}
	}
}
