namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's QueryCommandType (written from its callers).
	/// </summary>
	public enum QueryCommandType
	{
		Text,
		StoredProcedure,
		TableDirect,
	}
}
