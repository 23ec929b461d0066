using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The designer's data API routes (datasource/test, dataset/schema, datasource/schema), registered when the data API
	/// is enabled. Declared nowhere: written from DesignerRoutes, which calls it: the connection test is ConnectionTester's,
	/// a data set's schema is SchemaProvider's run of the data set's query on its data source, and a data source's schema
	/// is that of its root (ConnectionTester's root selector: "$" for JSON, "/" for XML), with no data set name.
	/// </summary>
	internal static class DataSourceService
	{
		public static ApiResult TestConnection(DataSourceContext config, DataSourceConnection request)
			=> ApiResult.Json(ConnectionTester.TestConnection(config, request));

		public static ApiResult Schema(DataSourceContext config, DataSetSchemaRequest request)
			=> Schema(config, request.DataSource, request.DataSet, request.Parameters);

		public static ApiResult Schema(DataSourceContext config, DataSourceSchemaRequest request)
		{
			var dataProvider = request.DataSource.ConnectionProperties?.DataProvider?.ToUpperInvariant();
			var root = new DataSet { Query = new Query { DataSourceName = request.DataSource.Name, CommandText = ConnectionTester.GetRootSelector(dataProvider) } };
			return Schema(config, request.DataSource, root, request.Parameters);
		}

		private static ApiResult Schema(DataSourceContext config, DataSource dataSource, DataSet dataSet, Expressions.Remote.GlobalDataTypes.Parameter[] parameters)
			=> ApiResult.Json(SchemaProvider.GetSchema(config.dataProvidersFactory, dataSource, dataSet,
				parameters == null ? null : new ParametersContext(parameters), config.resourceAdapter, config.locateDataSource));
	}
}
