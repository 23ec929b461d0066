using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Defines the structure for ADO based connection strings
	/// </summary>
	public interface IDbConnectionProperties
	{
		/// <summary>
		/// Standard ADO ProviderName Property
		/// </summary>
		string ProviderName { get; }

		/// <summary>
		/// Standard ADO ConnectString Property
		/// </summary>
		string ConnectionString { get; }

		/// <summary>
		/// Add credentials to an existing connection string
		/// </summary>
		/// <param name="userName">Standard database user-name property</param>
		/// <param name="password">Standard database password property</param>
		/// <returns>Modified version of the current connection string</returns>
		string SetCredentials(string userName, string password);
	}
}
