/*
 * Settings container derived from WizardModelBase, holding row and column groupings, column
 * definitions, dataset fields, value settings and the root style node.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartDataSettings : WizardModelBase
	{
		#region Properties

		public SteppedGroupSettings RowGroupingsSettings { get; set; }

		public GroupSettingsBase ColumnGroupingsSettings { get; set; }

		public ColumnsDefinition ColumnsSettings { get; set; }

		public DataSetFieldsSettings FieldsSettings { get; set; }

		public TablixSettingsHolder ValuesSettings { get; set; }

		public IStyleNode StylesRootNode { get; set; }

		#endregion
	}
}
