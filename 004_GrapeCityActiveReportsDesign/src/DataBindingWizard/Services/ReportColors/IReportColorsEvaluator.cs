using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	/// <summary>
	/// Resolves a style into concrete values.
	/// </summary>
	internal interface IReportColorsEvaluator
	{
		StyleValues EvaluateStyle(Style style);
	}
}
