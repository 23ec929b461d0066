namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents information about report data source.
	/// </summary>
	[System.Obsolete]
	public class SharedDataSourceInfo
	{
		/// <summary>
		/// Gets or sets the name data source.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Gets or sets the description of data source.
		/// </summary>
		public string Description { get; set; }
		/// <summary>
		/// Gets or sets the type of data source.
		/// </summary>
		public string Type { get; set; }
	}
}
