/*
 * Collects the settings a table wizard produces: column, grouping and field settings plus the root
 * style node. It identifies itself as the Table data region type.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table
{
	internal class TableWizardModel : WizardBaseModel
	{
		public ColumnsSettings TableColumnsSettings { get; set; }

		public TableGroupingsSettingsModel TableGroupingsSettings { get; set; }

		public FieldsSettingsModel TableFieldsSettings { get; set; }

		public IStyleNode StylesRootNode { get; set; }

		public override DataRegionType? DataRegionType => DataBindingWizard.ViewModels.DataRegionType.Table;
	}
}
