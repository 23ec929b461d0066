/*
 * Collects the settings a tablix wizard produces: separate row and column grouping settings,
 * column, field and value settings, and the root style node. It reports Tablix as its data region
 * type, which sets it apart from the table model and the container model that share
 * WizardBaseModel.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix
{
	internal class TablixWizardModel : WizardBaseModel
	{
		public TablixRowGroupingsSettings RowGroupingsSettings { get; set; }
		public TablixGroupingsSettings ColumnGroupingsSettings { get; set; }
		public ColumnsSettings ColumnsSettings { get; set; }
		public FieldsSettingsModel FieldsSettings { get; set; }
		public TablixValuesSettingsModel ValuesSettings { get; set; }
		public IStyleNode StylesRootNode { get; set; }

		public override DataRegionType? DataRegionType => DataBindingWizard.ViewModels.DataRegionType.Tablix;
	}
}
