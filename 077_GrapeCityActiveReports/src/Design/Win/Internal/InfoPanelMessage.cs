/*
 * Carries one info panel message by value: its kind, main text, details and an optional error type
 * label.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal struct InfoPanelMessage
    {
        public InfoPanelMessageType Type;

        public string ErrorType;
        public string Message;
        public string Details;

        /// <summary>
        /// Leaving errorType out stores null in ErrorType, as ShowSuccess does for success
        /// messages.
        /// </summary>
        public InfoPanelMessage(InfoPanelMessageType type, string message, string details, string errorType = null)
        {
            ErrorType = errorType;
            Message = message;
            Details = details;
            Type = type;
        }
    }
}
