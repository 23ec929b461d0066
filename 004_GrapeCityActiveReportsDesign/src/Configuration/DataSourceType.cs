namespace GrapeCity.ActiveReports.Design.Configuration
{
	/// <summary>
	/// Type of data source.
	/// </summary>
	public enum DataSourceType
	{
		/// <summary>
		/// Represents a data source pointing to a database.
		/// </summary>
		DataBase,
		/// <summary>
		/// Represents a data source from file.
		/// </summary>
		File,
		/// <summary>
		/// Represents a data source received from the specified service.
		/// </summary>
		WebAPI,
		/// <summary>
		/// Represents a programmatic datasource.
		/// </summary>
		Programmatic,
		/// <summary>
		/// Represents a custom datasource.
		/// </summary>
		Custom
	}
}
