/*
 * Plain settings holders naming a dataset, its data source and the fields used, each field given
 * by source name and type.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table
{
	class FieldsSettingsModel
	{
		internal string DataSetName { get; set; }
		internal string DataSourceName { get; set; }
		internal IEnumerable<FieldSettings> Fields { get; set; }
	}

	class FieldSettings
	{
		internal string SourceFieldName;
		internal Type Type;
	}
}
