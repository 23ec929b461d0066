namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ApplyParameters, as the report serializers map it.
	/// </summary>
	public class ApplyParameters
	{
		public global::GrapeCity.ActiveReports.PageReportModel.ApplyParameter[] Parameters { get; set; }
	}
}
