namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ReportParameterDataType (written from its callers).
	/// </summary>
	public enum ReportParameterDataType
	{
		String,
		Integer,
		Float,
		Boolean,
		DateTime,
	}
}
