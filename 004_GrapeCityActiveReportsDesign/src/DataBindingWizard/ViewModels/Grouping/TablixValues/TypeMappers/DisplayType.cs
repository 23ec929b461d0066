/*
 * Where a tablix value is shown: Default at zero, or one of five total kinds.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers
{
	internal enum DisplayType
	{
		Default,
		GrandTotal,
		RowTotal,
		ParentRowTotal,
		ColumnTotal,
		ParentColumnTotal,
	}
}
