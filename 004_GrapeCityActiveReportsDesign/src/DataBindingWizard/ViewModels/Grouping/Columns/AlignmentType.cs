/*
 * Column alignments, with Left at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns
{
	internal enum AlignmentType
	{
		Left,
		Center,
		Right,
		Justify
	}
}
