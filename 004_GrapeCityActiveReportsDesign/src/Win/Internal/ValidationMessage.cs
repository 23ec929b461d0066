/*
 * Maps a ValidationErrorCode to title, header and message texts for display. Only InvalidCaption
 * fills these from resources; any other code leaves all three null.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ValidationMessage
    {
        public string Title { get; }
        public string Header { get; }
        public string Message { get; }
        public ValidationErrorCode ErrorCode { get; }
        /// <summary>
        /// A shared instance with the code None, whose texts stay null.
        /// </summary>
        public static ValidationMessage Valid = new ValidationMessage(ValidationErrorCode.None);
        public ValidationMessage(ValidationErrorCode errorCode)
        {
            ErrorCode = errorCode;
            switch (ErrorCode)
            {
                case ValidationErrorCode.InvalidCaption:
                    Title = DataBindingWizardResources.ChartValuesErrorTitle;
                    Header = DataBindingWizardResources.InvalidPropertyErrorHeader;
                    Message = GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidCaption;
                    break;
            }
        }
    }
}
