using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Provides a service for connecting to a shared date source.
	/// </summary>
	[System.Obsolete]
	public interface ISharedDataSourceService
	{
		/// <summary>
		/// Gets a list of shared data sources.
		/// </summary>
		/// <returns>List of shared data sources.</returns>
		SharedDataSourceInfo[] GetSharedDataSourceList();
		/// <summary>
		/// Returns the shared data source.
		/// </summary>
		/// <param name="name">Name of the shared data source.</param>
		/// <returns>Shared data source.</returns>
		DataSource GetDataSource(string name);
	}
}
