/*
 * Column value formats, with General at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns
{
	internal enum FormatType
	{
		General,
		Currency,
		Number,
		Percent,
		Date
	}
}
