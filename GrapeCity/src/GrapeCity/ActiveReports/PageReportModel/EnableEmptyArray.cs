namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Whether a multi-value report parameter accepts an empty array of values.
	/// </summary>
	public enum EnableEmptyArray
	{
		Auto,
		Enabled,
		Disabled,
		SelectAllValue
	}
}
