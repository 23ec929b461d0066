namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Separate from System.Drawing.StringAlignment, though the member names and values 0 to 2
	/// match; qualify it where both namespaces are imported.
	/// </summary>
	public enum StringAlignment
	{
		Near,

		Center,

		Far
	}
}
