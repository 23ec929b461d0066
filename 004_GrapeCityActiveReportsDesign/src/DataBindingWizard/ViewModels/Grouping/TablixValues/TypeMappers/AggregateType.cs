/*
 * Tablix aggregates; Sum is zero, so it is the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers
{
	internal enum AggregateType
	{
		Sum,
		Count,
		Average,
		Min,
		Max,
	}
}
