namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Point, as the report serializers map it.
	/// </summary>
	public class Point
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Length X { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length Y { get; set; }
	}
}
