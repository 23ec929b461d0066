namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ValidationMode (written from its callers).
	/// </summary>
	public enum ValidationMode
	{
		DesignTime,
		PageReport,
		Final,
		BeforeProcessing,
	}
}
