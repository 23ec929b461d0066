/*
 * Settings for a table data region: columns, groupings, dataset fields and root style node, with
 * DataRegionType fixed to Table.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TableSettingsModel : ReportWizardSettings
	{
		public ColumnsModel TableColumnsSettings { get; set; }
		public TableGroupingsSettings TableGroupingsSettings { get; set; }
		public DataSetSettings TableFieldsSettings { get; set; }
		public IStyleNode StylesRootNode { get; set; }
		public override DataRegionType? DataRegionType => ActiveReports.Design.DataBindingWizard.ViewModels.DataRegionType.Table;
	}
}
