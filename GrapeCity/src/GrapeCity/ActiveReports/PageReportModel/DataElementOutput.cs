namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's DataElementOutput (written from its callers).
	/// </summary>
	public enum DataElementOutput
	{
		Auto,
		Output,
		ContentsOnly,
		NoOutput,
	}
}
