namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Summary description for ARControlEvents.
	/// </summary>
	public delegate void ARControlEventHandler(object sender, ARControlEventArgs e);
}
