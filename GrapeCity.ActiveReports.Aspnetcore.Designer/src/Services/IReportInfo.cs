namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Provides metadata for report information.
	/// </summary>
	[System.Obsolete]
	public interface IReportInfo
	{
		/// <summary>
		/// Gets or sets the identifier of a report.
		/// </summary>
		string Id { get; set; }
		/// <summary>
		/// Gets or sets the name of a report.
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// Gets or sets the type of a report.
		/// </summary>
		string Type { get; set; }
	}
}
