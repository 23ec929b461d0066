/*
 * Holds the chosen data region type and that region's sub-model, and reports no data region type
 * of its own.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion
{
	internal class DataRegionWizardModel : WizardBaseModel, IWizardModelContainer
	{
		public DataRegionType SelectedDataRegionType;

		public IWizardModel SubModel { get; set; }

		public override DataRegionType? DataRegionType => null;
	}
}
