namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Handles the SectionAdded, SectionRemoving and SectionRemoved events of a section report
	/// (written from its callers: SectionReport, SectionCollection and the designer).
	/// </summary>
	public delegate void SectionEventHandler(object sender, SectionEventArgs e);
}
