using System.Data;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// A data source that gives its records through a connection and a command.
	/// </summary>
	internal interface IDbDataSource
	{
		string ConnectionString { get; set; }

		string CommandText { get; set; }

		int CommandTimeout { get; set; }

		CredentialsMode CredentialsMode { get; set; }

		IDbConnection CreateConnection();

		IDbCommand CreateCommand(string commandText, IDbConnection connection);
	}
}
