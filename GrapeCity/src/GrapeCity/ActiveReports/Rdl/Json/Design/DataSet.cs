namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of DataSet, as the report serializers map it.
	/// </summary>
	public class DataSet
	{
		public global::GrapeCity.ActiveReports.PageReportModel.AccentSensitivity AccentSensitivity { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.CaseSensitivity CaseSensitivity { get; set; }
		public string Collation { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Field[] Fields { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Filter[] Filters { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.KanatypeSensitivity KanatypeSensitivity { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Query Query { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.SharedDataSet SharedDataSet { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.WidthSensitivity WidthSensitivity { get; set; }
	}
}
