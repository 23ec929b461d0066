namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	/// <summary>
	/// Represents the types of data sources.
	/// </summary>
	public enum DataSourceType
	{
		/// <summary>
		/// Database.
		/// </summary>
		DataBase,

		/// <summary>
		/// File.
		/// </summary>
		File,

		/// <summary>
		/// Web API.
		/// </summary>
		WebAPI,

		/// <summary>
		/// Programmatically added.
		/// </summary>
		Programmatic,

		/// <summary>
		/// Provided by user.
		/// </summary>
		Custom
	}
}
