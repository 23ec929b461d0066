/*
 * Generation states: None, running or finished, with None at zero.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector
{
	internal enum GenerationStatus
	{
		None,
		InProgress,
		Finished,
	}
}
