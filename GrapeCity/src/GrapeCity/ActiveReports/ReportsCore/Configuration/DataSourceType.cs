namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	/// <summary>
	/// Enum value to represent data source type of the given configuration.
	/// </summary>
	public enum DataSourceType
	{
		/// <summary>DataBase</summary>
		DataBase,
		/// <summary>File</summary>
		File,
		/// <summary>WebAPI</summary>
		WebAPI,
		/// <summary>Programmatic</summary>
		Programmatic,
		/// <summary>Custom</summary>
		Custom
	}
}
