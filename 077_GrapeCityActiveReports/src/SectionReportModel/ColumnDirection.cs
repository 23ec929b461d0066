namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// DownAcross is value 0, the default of an unset field.
	/// </summary>
	public enum ColumnDirection
	{
		DownAcross,

		AcrossDown
	}
}
