namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ApplyParameterType (written from its callers).
	/// </summary>
	public enum ApplyParameterType
	{
		Expression,
		Set,
		Reset,
		Toggle,
	}
}
