namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Which report of a master/content pair owns an item.
	/// </summary>
	public enum ItemOwners
	{
		/// <summary>Neither report (or no master is used).</summary>
		None,
		/// <summary>The master report.</summary>
		Master,
		/// <summary>The content (child) report.</summary>
		Child
	}
}
