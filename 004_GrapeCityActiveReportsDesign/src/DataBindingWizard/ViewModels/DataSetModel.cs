/*
 * Plain holders describing a data set to build: its name, command text and type, query parameters,
 * schema and fields, plus an optional link to another DataSetModel through Parent and
 * ParentFieldName. DataSetFieldModel is immutable and fixes its name, bound data field and type at
 * construction.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class DataSetModel
	{
		public DataSetModel Parent;
		public string ParentFieldName;
		public string DataSetName;
		public string CommandText;
		public PageReportModel.QueryCommandType CommandType;
		public List<PageReportModel.QueryParameter> QueryParameters;
		public ISchemaView Schema{ get; set; }
		public DataSetFieldModel[] Fields { get; set; }
	}

	internal class DataSetFieldModel
	{
		public DataSetFieldModel(string name, string dataField, System.Type dataType)
		{
			Name = name;
			DataField = dataField;
			DataType = dataType;
		}

		public string Name { get; }
		public string DataField { get; }
		public System.Type DataType { get; }
	}
}
