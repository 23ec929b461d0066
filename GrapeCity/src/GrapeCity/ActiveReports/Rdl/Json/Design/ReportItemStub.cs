namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportItemStub, as the report serializers map it.
	/// </summary>
	public class ReportItemStub : ReportItem
	{
		public ReportItemStub(string type)
		{
			Type = type;
		}

		public string Xml { get; set; }
	}
}
