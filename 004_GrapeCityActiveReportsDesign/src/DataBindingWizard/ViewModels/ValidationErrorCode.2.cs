/*
 * Error codes for wizard validation, plus a result type that fills its title, header and message
 * from localized resources according to the code. None leaves all three null.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal enum ValidationErrorCode
    {
        None,
        InvalidCaption
    }

    internal class ValidationResult
    {
        public string Title { get; }
        public string Header { get; }
        public string Message { get; }
        public ValidationErrorCode ErrorCode { get; }

        /// <summary>
        /// Shared success result, built with ErrorCode None, so its texts are null.
        /// </summary>
        public static ValidationResult Valid = new ValidationResult(ValidationErrorCode.None);

        public ValidationResult(ValidationErrorCode errorCode)
        {
            ErrorCode = errorCode;
            switch (ErrorCode)
            {
                case ValidationErrorCode.None:
                    break;
                case ValidationErrorCode.InvalidCaption:
                    Title = DataBindingWizardResources.ChartValuesErrorTitle;
                    Header = DataBindingWizardResources.InvalidPropertyErrorHeader;
                    Message = Resources.CommonResources.InvalidCaption;
                    break;
            }
        }
    }
}
