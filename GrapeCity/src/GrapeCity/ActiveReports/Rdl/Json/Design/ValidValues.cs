namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ValidValues, as the report serializers map it.
	/// </summary>
	public class ValidValues
	{
		public global::GrapeCity.ActiveReports.PageReportModel.DataSetReference DataSetReference { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.OrderBy OrderBy { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ParameterValue[] ParameterValues { get; set; }
	}
}
