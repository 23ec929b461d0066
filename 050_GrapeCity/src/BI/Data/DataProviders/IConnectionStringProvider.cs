/*
 * Maps a connection string to an external connection string.
 */
namespace GrapeCity.BI.Data.DataProviders
{
	public interface IConnectionStringProvider
	{
		string GetExternalConnectionString(string connectionString);
	}
}
