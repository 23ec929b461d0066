/*
 * Chart layouts; None comes last, so Cluster is the zero default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
	internal enum LayoutType
	{
		Cluster,
		Stack,
		PercentageStack,
		None
	}
}
