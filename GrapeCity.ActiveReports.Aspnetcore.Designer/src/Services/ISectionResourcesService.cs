namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Provides resources service.
	/// </summary>
	[System.Obsolete]
	public interface ISectionResourcesService
	{
		/// <summary>
		/// Returns section report by identifier.
		/// </summary>
		/// <param name="id">Identifier of a section report.</param>
		/// <returns>Section report.</returns>
		SectionReport GetSectionReport(string id);
		/// <summary>
		/// Saves section report.
		/// </summary>
		/// <param name="name">Name of a a new report.</param>
		/// <param name="report">New section report.</param>
		/// <param name="isTemporary">Indicates whether report should be temporary.</param>
		/// <returns>Section report identifier.</returns>
		string SaveReport(string name, SectionReport report, bool isTemporary = false);
		/// <summary>
		/// Updates section report.
		/// </summary>
		/// <param name="id">Identifier of a section report.</param>
		/// <param name="report">Updated section report.</param>
		/// <returns>Section report identifier.</returns>
		string UpdateReport(string id, SectionReport report);
		/// <summary>
		/// Deletes section report.
		/// </summary>
		/// <param name="id">Identifier of a section report.</param>
		void DeleteReport(string id);
	}
}
