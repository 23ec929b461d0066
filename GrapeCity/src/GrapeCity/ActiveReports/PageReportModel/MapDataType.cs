namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MapDataType (written from its callers).
	/// </summary>
	public enum MapDataType
	{
		String,
		Integer,
		Float,
		Decimal,
		Boolean,
		DateTime,
		Text,
		Single,
	}
}
