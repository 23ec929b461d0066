/*
 * Whether groups are ordered hierarchically or sequentially; Hierarchical is the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups
{
	internal enum TypeOrderGroup
	{
		Hierarchical,
		Sequential
	}
}
