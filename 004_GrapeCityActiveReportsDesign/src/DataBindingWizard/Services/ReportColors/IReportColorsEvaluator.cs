/*
 * Declares evaluation of a report model style into a resolved style value set.
 */
using GrapeCity.ActiveReports.PageReportModel;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface IReportColorsEvaluator
	{
		StyleValues EvaluateStyle(Style style);
	}
}
