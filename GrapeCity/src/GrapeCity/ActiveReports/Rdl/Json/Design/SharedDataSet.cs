namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of SharedDataSet, as the report serializers map it.
	/// </summary>
	public class SharedDataSet
	{
		public global::GrapeCity.ActiveReports.PageReportModel.QueryParameter[] QueryParameters { get; set; }
		public string SharedDataSetReference { get; set; }
	}
}
