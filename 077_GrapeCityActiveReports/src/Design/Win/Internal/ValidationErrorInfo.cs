/*
 * Maps a validation error code to the title, header and message resources shown for it. Only
 * InvalidCaption fills these, and None or any other code leaves all three null.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ValidationErrorInfo
	{
		public string Title { get; }
		public string Header { get; }
		public string Message { get; }
		public ValidationErrorCode ErrorCode { get; }

		public ValidationErrorInfo(ValidationErrorCode errorCode)
		{
			ErrorCode = errorCode;
			switch (ErrorCode)
			{
				case ValidationErrorCode.None:
					break;
				case ValidationErrorCode.InvalidCaption:
					Title = DataBindingWizardResources.ChartValuesErrorTitle;
					Header = DataBindingWizardResources.InvalidPropertyErrorHeader;
					Message = CommonResources.InvalidCaption;
					break;
			}
		}
		
		/// <summary>
		/// Shared instance for the no-error case.
		/// </summary>
		public static ValidationErrorInfo Valid = new ValidationErrorInfo(ValidationErrorCode.None);
	}
}
