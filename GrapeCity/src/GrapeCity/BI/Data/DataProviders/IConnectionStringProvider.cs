/*
 * Maps a given connection string to an external connection string through one method.
 */
namespace GrapeCity.BI.Data.DataProviders {
	public interface IConnectionStringProvider {
		string GetExternalConnectionString(string connectionString);
	}
}
