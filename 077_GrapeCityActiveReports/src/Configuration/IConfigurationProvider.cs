namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// configuration provider to get configuration data
	/// </summary>
	public interface IConfigurationProvider
	{
		/// <summary>
		/// configuration content string
		/// </summary>
		string Content { get; }
	}
}
