/*
 * Wizard model that records the selected data region type and holds a nested IReportWizardModel in
 * SubModel, so models can form a chain.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataRegionModel : WizardModelBase, IChainedReportWizardModel, IReportWizardModel
	{
		#region Properties

		public IReportWizardModel SubModel { get; set; }

		#endregion

		#region Fields

		public DataRegionType SelectedDataRegionType;

		#endregion
	}
}
