namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of ReportParameterDataType, as the report serializers map it.
	/// </summary>
	public enum ReportParameterDataType
	{
		String,
		DateTime,
		Date,
		Boolean,
		Float,
		Integer,
	}
}
