using System;
using System.Data.Common;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
	using IDbConnectionAdapter = GrapeCity.BI.Data.DataProviders.IDbConnectionAdapter;
	/// <summary>
	/// Provides utility methods for dealing with database connection and command objects.
	/// </summary>
	/// <remarks>
	/// Activereports defines types that are derived from the following types from the 
	/// System.Data.Common namespace: <see cref="DbConnection"/>, <see cref="DbCommand"/>.
	/// However there are several database management systems where types from third party assemblies
	/// are used instead of those defined in Activereports; for example, the Microsoft SQL Server uses
	/// types defined in System.Data assembly. The base <see cref="CommonDbConnectionAdapter"/> class and the 
	/// derived adapter classes help you work with database connection and command objects uniformly for
	/// all database management systems.
	/// </remarks>
	[Obsolete("Will be removed or moved to the ActiveReports.dll")]
	public sealed class CommonDbConnectionAdapter : IDbConnectionAdapter
	{
		/// <summary>
		/// Gets a reusable instance of the <see cref="CommonDbConnectionAdapter"/> type.
		/// </summary>
		public static readonly CommonDbConnectionAdapter Instance = new CommonDbConnectionAdapter();

		/// <summary>
		/// Gets a value, that indicates the possibility to set multi-value parameter.
		/// </summary>
		public bool IsSetMultiValueParameterSupported
		{
			// Always true here, but each call still goes through the adapter chosen for the
			// command type.
			get { return true; }
		}

		/// <summary>
		/// Gets a valie indicating whether the credentials change is supported.
		/// </summary>
		public bool IsCredentialsSupported
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a Boolean value indicating whether the connection string change is supported.
		/// </summary>
		public bool IsSetConnectionStringSupported
		{
			// Reports false even though SetConnectionString below forwards to a specific adapter
			// when one is found.
			get { return false; }
		}

		/// <summary>
		/// Changes the connection string of the database connection.
		/// </summary>
		public void SetConnectionString(DbConnection connection, string connectionString)
		{
			var adapter = GetAdapter(connection.GetType().Name);
			if (adapter == null)
				throw new Exception("Unknown type of the database connection: " + connection.GetType().Name);

			// Throws for any connection type not listed in GetAdapter rather than ignoring the
			// call.
			adapter.SetConnectionString(connection, connectionString);
		}

		/// <summary>
		/// Changes the user name and password of the database connection.
		/// </summary>
		public void SetCredentials(DbConnection connection, string userName, string password)
		{
			var adapter = GetAdapter(connection.GetType().Name);
			if (adapter == null)
				throw new Exception("Unknown type of the database connection: " + connection.GetType().Name);

			// A matched adapter that does not support credentials makes this call do nothing,
			// without an error.
			if (adapter.IsCredentialsSupported)
				adapter.SetCredentials(connection, userName, password);
		}

		/// <summary>
		/// Sets the value for a multi-value parameter.
		/// </summary>
		/// <remarks>
		/// If the value is not supported by the type of the specified
		/// database command object, this method can add it to another property.
		/// </remarks>
		public void SetMultiValueParameter(DbCommand command, string parameterName, object[] value)
		{
			var adapter = GetAdapter(command.GetType().Name);
			if (adapter == null)
				throw new Exception("Unknown type of the database command: " + command.GetType().Name);

			// This checks this class's own flag, which is always true, not the specific adapter's
			// flag.
			if (IsSetMultiValueParameterSupported)
				adapter.SetMultiValueParameter(command, parameterName, value);
		}
		
		/// <summary>
		/// Returns the specific implementation of the adapter class according to the type of the data connection.
		/// </summary>
		public static IDbConnectionAdapter GetAdapter(string name)		  
		{
			// Matching is on the simple type name only, exact and case-sensitive, so any type with
			// one of these names, from whatever namespace, gets that adapter. A connection and its
			// command type map to the same provider key.
			switch (name)
			{
                case "NpgsqlCommand":
                case "NpgsqlConnection": return DataProvidersFactory.Default.GetAdapter("POSTGRESQL");
                
                case "OracleCommand":
				case "OracleConnection": return DataProvidersFactory.Default.GetAdapter("ORACLE");

                // The two SQLite spellings differ only in case and go to different providers:
                // "SQLite" maps to SQLITE, "Sqlite" to MSSQLITE.
                case "SQLiteCommand":
                case "SQLiteConnection": return DataProvidersFactory.Default.GetAdapter("SQLITE");
                case "SqliteCommand":
                case "SqliteConnection": return DataProvidersFactory.Default.GetAdapter("MSSQLITE");

                case "OleDbCommand":
                case "OleDbConnection": return DataProvidersFactory.Default.GetAdapter("OLEDB");

                case "OdbcCommand":
                case "OdbcConnection": return DataProvidersFactory.Default.GetAdapter("ODBC");                  

                case "MySqlCommand":
                case "MySqlConnection": return DataProvidersFactory.Default.GetAdapter("MYSQL");

                case "SqlCommand":
				case "SqlConnection": return DataProvidersFactory.Default.GetAdapter("SQL");
			}

			// Unknown names yield null; the instance methods turn this into an exception.
			return null;
		}
	}
}
