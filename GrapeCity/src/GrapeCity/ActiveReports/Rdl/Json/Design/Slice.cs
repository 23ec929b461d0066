namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Slice, as the report serializers map it.
	/// </summary>
	public class Slice
	{
		public global::GrapeCity.ActiveReports.PageReportModel.Slicer[] Slicers { get; set; }
	}
}
