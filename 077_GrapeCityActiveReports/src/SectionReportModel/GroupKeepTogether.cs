namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Keep together options for the GroupFooter and GroupHeader sections.
	/// </summary>
	public enum GroupKeepTogether
	{
		/// <summary>
		/// No keep together operation is performed on the GroupFooter and GroupHeader sections.
		/// </summary>
		None,

		/// <summary>
		/// The first detail section remains on the same page as the GroupHeader.
		/// </summary>
		FirstDetail,

		/// <summary>
		/// The entire group (GroupFooter, GroupHeader, and Detail sections) remains on a single page.
		/// </summary>
		All
    } 
}
