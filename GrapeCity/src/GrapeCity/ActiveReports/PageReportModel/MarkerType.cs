namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MarkerType (written from its callers).
	/// </summary>
	public enum MarkerType
	{
		None,
		Square,
		Circle,
		Diamond,
		Triangle,
		Cross,
		Auto,
	}
}
