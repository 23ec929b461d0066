using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using Parameter = GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameter;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	// The request bodies of the designer's data API (declared nowhere: written from DesignerRoutes, which binds them from
	// the posted JSON, and from ConnectionTester and DataSourceService, which read them): the report's data source (and
	// data set) as the designer edits them, and the parameter values its expressions may read.

	/// <summary>The data source whose connection datasource/test opens.</summary>
	internal class DataSourceConnection
	{
		public DataSource DataSource { get; set; }
		public Parameter[] Parameters { get; set; }
	}

	/// <summary>A data set whose query dataset/schema runs on its data source.</summary>
	internal class DataSetSchemaRequest
	{
		public DataSource DataSource { get; set; }
		public DataSet DataSet { get; set; }
		public Parameter[] Parameters { get; set; }
	}

	/// <summary>The data source whose root datasource/schema reads.</summary>
	internal class DataSourceSchemaRequest
	{
		public DataSource DataSource { get; set; }
		public Parameter[] Parameters { get; set; }
	}
}
