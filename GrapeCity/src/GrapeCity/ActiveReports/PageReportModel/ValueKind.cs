namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Which values of a report parameter are being validated: its valid values or its default
	/// values (written from its callers, ReportParameter and ValidValues).
	/// </summary>
	internal enum ValueKind
	{
		Valid,
		Default
	}
}
