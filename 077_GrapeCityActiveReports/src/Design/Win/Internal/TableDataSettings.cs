/*
 * Settings container derived from WizardModelBase, holding a table's column definitions, row
 * grouping layout, dataset fields and root style node.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TableDataSettings : WizardModelBase
	{
		#region Properties

		public ColumnsDefinition TableColumnsSettings { get; set; }

		public RowsLayoutSettings TableGroupingsSettings { get; set; }

		public DataSetFieldsSettings TableFieldsSettings { get; set; }

		public IStyleNode StylesRootNode { get; set; }

		#endregion
	}
}
