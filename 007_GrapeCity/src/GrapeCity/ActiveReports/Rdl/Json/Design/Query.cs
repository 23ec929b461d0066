namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Query, as the report serializers map it.
	/// </summary>
	public class Query
	{
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CommandText { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.QueryCommandType CommandType { get; set; }
		public string DataSourceName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.QueryParameter[] QueryParameters { get; set; }
		public int Timeout { get; set; }
	}
}
