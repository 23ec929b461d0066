/*
 * Progress states of a recognition run; None is the zero default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer
{
	internal enum RecognitionStatus
	{
		None,
		InProgress,
		Success,
		Failed
	}
}
