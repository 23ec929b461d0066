/*
 * Plain data describing one dataset the wizard will create: its query, parameters and custom
 * fields, plus an optional parent dataset and parent field for nesting.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSetNode
	{
		public DataSetNode Parent;
		public string ParentFieldName;
		public string DataSetName;
		public string CommandText;
		public QueryCommandType CommandType;
		public List<QueryParameter> QueryParameters;
		public Dictionary<string, string> CustomFields = new Dictionary<string, string>();
	}
}
