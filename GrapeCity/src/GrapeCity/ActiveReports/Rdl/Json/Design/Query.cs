namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Query, as the report serializers map it.
	/// </summary>
	public class Query
	{
		/// <summary>Empty unless read: the writer leaves an empty command text out, and the report model's Query holds an
		/// empty one, never null (the data engine reads it).</summary>
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CommandText { get; set; } = global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
		public global::GrapeCity.ActiveReports.PageReportModel.QueryCommandType CommandType { get; set; }
		public string DataSourceName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.QueryParameter[] QueryParameters { get; set; }
		public int Timeout { get; set; }
	}
}
