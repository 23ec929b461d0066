namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportSectionType, as the report serializers map it.
	/// </summary>
	public enum ReportSectionType
	{
		Section,
		FixedPage,
	}
}
