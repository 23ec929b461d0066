/*
 * Settings models the wizard hands on: TablixSettingsModel2 collects groupings, columns, fields,
 * values and styles for a tablix, DataSetSettings names the new dataset and data source together
 * with the fields used, and FieldSettings pairs a source field name with its type.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixSettingsModel2 : ReportWizardSettings
	{
		public RowGroupsSettings RowGroupingsSettings { get; set; }
		public GroupingsSettings ColumnGroupingsSettings { get; set; }
		public ColumnsModel ColumnsSettings { get; set; }
		public DataSetSettings FieldsSettings { get; set; }
		public TablixSettingsModel ValuesSettings { get; set; }
		public IStyleNode StylesRootNode { get; set; }
		public override DataRegionType? DataRegionType => ActiveReports.Design.DataBindingWizard.ViewModels.DataRegionType.Tablix;
	}

	internal class DataSetSettings
	{
		/// <summary>
		/// New dataset name.
		/// </summary>
		internal string DataSetName { get; set; }

		/// <summary>
		/// New data source name.
		/// </summary>
		internal string DataSourceName { get; set; }

		/// <summary>
		/// All used fields.
		/// </summary>
		internal IEnumerable<FieldSettings> Fields { get; set; }
	}

	internal class FieldSettings
	{
		/// <summary>
		/// ChartFieldContext.SettingsSchemaField reads these two fields to expose a setting as an
		/// ISchemaField.
		/// </summary>
		internal string SourceFieldName;
		internal System.Type Type;
	}
}
