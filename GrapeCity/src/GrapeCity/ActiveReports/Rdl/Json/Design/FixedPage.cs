namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of FixedPage, as the report serializers map it.
	/// </summary>
	public class FixedPage
	{
		public string DataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput? DataElementOutput { get; set; }
		public string DataSetName { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Filter[] Filters { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Group Group { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Page[] Pages { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression[] SortExpressions { get; set; }
	}
}
