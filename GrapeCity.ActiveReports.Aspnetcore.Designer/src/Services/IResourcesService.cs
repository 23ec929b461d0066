using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Provides resource service.
	/// </summary>
	[System.Obsolete]
	public interface IResourcesService
	{
		/// <summary>
		/// Returns report using id.
		/// </summary>
		/// <param name="id">The identifier of the report.</param>
		/// <returns>Report.</returns>
		Report GetReport(string id);
		/// <summary>
		/// Gets a list of reports.
		/// </summary>
		/// <returns>List of reports.</returns>
		IReportInfo[] GetReportsList();
		/// <summary>
		/// Saves report and returns report identifier.
		/// </summary>
		/// <param name="name">Name of the new report.</param>
		/// <param name="report">New report.</param>
		/// <param name="isTemporary">
		/// Indicates whether report should be temporary,
		/// that is associated with this designer session and deleted at the end of a session.
		/// </param>
		/// <returns>Report identifier.</returns>
		string SaveReport(string name, Report report, bool isTemporary = false);
		/// <summary>
		/// Updates report and return report identifier.
		/// </summary>
		/// <param name="id">Identifier of the report.</param>
		/// <param name="report">Updated report.</param>
		/// <returns>Report identifier.</returns>
		string UpdateReport(string id, Report report);
		/// <summary>
		/// Deletes the specified report.
		/// </summary>
		/// <param name="id">Identifier of the report.</param>
		void DeleteReport(string id);
		/// <summary>
		/// Gets base uri.
		/// </summary>
		/// <returns>Base uri.</returns>
		System.Uri GetBaseUri();
		/// <summary>
		/// Gets the theme using the specified id.
		/// </summary>
		/// <param name="id">Theme identifier.</param>
		/// <returns>Theme.</returns>
		Theme GetTheme(string id);
		/// <summary>
		/// Gets a list of report themes.
		/// </summary>
		/// <returns>List of report themes.</returns>
		IThemeInfo[] GetThemesList();
		/// <summary>
		/// Gets image using id.
		/// </summary>
		/// <param name="id">Identifier of a image.</param>
		/// <param name="mimeType">Image type.</param>
		/// <returns>Image data.</returns>
		byte[] GetImage(string id, out string mimeType);
		/// <summary>
		/// Gets a list of report images.
		/// </summary>
		/// <returns>List of report images.</returns>
		IImageInfo[] GetImagesList();
	}
}
