/*
 * Wizard settings that keep a chosen region type in a field, report a null DataRegionType and nest
 * a SubModel.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataRegionSelectionModel2 : ReportWizardSettings, IDataBindingModel, DataRegionModel
	{
		public DataRegionType SelectedDataRegionType;
		public override DataRegionType? DataRegionType => null;

		public DataRegionModel SubModel { get; set; }
	}
}
