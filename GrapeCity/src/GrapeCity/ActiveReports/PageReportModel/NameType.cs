namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's NameType (written from its callers).
	/// </summary>
	public enum NameType
	{
		DataSet,
		DataRegion,
		Control,
		Grouping,
	}
}
