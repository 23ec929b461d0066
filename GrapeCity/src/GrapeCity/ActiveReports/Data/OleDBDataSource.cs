/*
 * Binds the shared database data source to the OLE DB factory and adds OLE DB rules for connection
 * strings and credentials. Every assigned connection string passes through
 * OnConnectionStringChanging, which rebuilds it with an OLE DB connection string builder.
 * SetCredentials and NeedsToSetCredentials both detect a Jet or ACE provider by searching the raw
 * connection string. When one is found, they work with the database password key instead of the
 * user and password pair.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Provides OLEDB data connectivity information for reports.
	/// </summary>
	[TypeConverter(typeof(OleDbDataSourceTypeConverter))]
	public sealed class OleDBDataSource : DbDataSource
	{
		/// <summary>
		/// Tag name handed to the base constructor, which XmlWrite uses as the element name when it
		/// serializes these settings.
		/// </summary>
		private const string DataSourceName = "OleDbDataSource";
		/// <summary>
		/// Initializes a new instance of the <see cref="OleDBDataSource"/> class.
		/// </summary>
		public OleDBDataSource()
			: this(string.Empty, string.Empty, DefaultTimeout)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OleDBDataSource"/> class.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="sql"></param>
		/// <param name="timeout"></param>
		public OleDBDataSource(string connectionString, string sql, int timeout)
			: base(OleDbFactory.Instance, DataSourceName)
		{
			// The base constructor has already stored the factory, so the normalization that
			// OnConnectionStringChanging runs inside this setter can create its OLE DB builder
			// here.
			ConnectionString = connectionString;
			CommandTimeout = timeout;
			CommandText = sql;
		}

		internal OleDBDataSource(IDbCommand cmd)
			: this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
		{
			// This type check runs only after the chained constructor has copied the connection
			// string, command text and timeout from the command.
			if (!(cmd is OleDbCommand))
			{
				throw new ArgumentException("cmd");
			}
		}

		/// <summary>
		/// Gets data source name.
		/// </summary>
		public override string ProviderName
		{
			get { return "OLEDB"; }
		}

		/// <summary>
		/// (Overrides <see cref="DbDataSource.SetCredentials" />.)
		/// </summary>
		public override string SetCredentials(string userName, string password)
		{
			var isJetOleDbProvider = ConnectionString.IndexOf(@"Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				ConnectionString.IndexOf(@"Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0;
			// Example: for a Jet connection string, an empty user name and password "p", the
			// two-argument check is false but this is true. Only the database password is written,
			// and User ID is left out.
			var includePassword = !string.IsNullOrEmpty(password) && isJetOleDbProvider;
			if (NeedsToSetCredentials(userName, password) || includePassword)
			{
				var connectionStringBuilder = Factory.CreateConnectionStringBuilder();
				connectionStringBuilder.ConnectionString = ConnectionString;
				// Every string rebuilt by this branch has Persist Security Info set to true.
				connectionStringBuilder["Persist Security Info"] = true;
				//Include "User ID" only if it is specified OR if we don't have included "Password"
				if (!string.IsNullOrEmpty(userName) || !includePassword)
				{
					connectionStringBuilder["User ID"] = userName;
				}
				// Both password keys are removed first, so exactly one of them remains after the
				// next assignment, whichever provider mode applies.
				connectionStringBuilder.Remove("Password");
				connectionStringBuilder.Remove("Jet OLEDB:Database Password");
				connectionStringBuilder[includePassword ? "Jet OLEDB:Database Password" : "Password"] = password;
				return connectionStringBuilder.ConnectionString;
			}
			return ConnectionString;
		}

		/// <summary>
		/// Checks if credentials are needed but not provided.
		/// </summary>
		internal override bool NeedsToSetCredentials()
		{
			DbConnectionStringBuilder csb;
			try
			{
				csb = Factory.CreateConnectionStringBuilder();
				csb.ConnectionString = ConnectionString ?? string.Empty;
			}
			catch
			{
				return false;
			}
			if (string.IsNullOrEmpty(csb.ConnectionString))
			{
				return false;
			}

			// A missing Provider value becomes an empty string, so such strings skip the SQL
			// branch.
			var provider = (csb["Provider"] as string ?? string.Empty);
			//May be 'SQLOLEDB','MSDASQL' or some else
			if (provider.IndexOf("SQL", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				// Integrated Security is read only when the key exists. An empty or false value
				// means the user and password must be present in the string.
				var integratedSecurity = csb.ContainsKey("Integrated Security") ? csb["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty : string.Empty;
				if (string.IsNullOrEmpty(integratedSecurity) || integratedSecurity == "false")
				{
					return CheckConnectionString(csb, @"User Id", @"Password");
				}
             
                return false;
			}

			// An explicit Persist Security Info of false means no credentials are requested.
			if (csb["Persist Security Info"]?.ToString()?.ToLowerInvariant() == "false")
			{
				return false;
			}

			var isJetOleDbProvider = ConnectionString.IndexOf(@"Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				ConnectionString.IndexOf(@"Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0;
			if (!isJetOleDbProvider)
			{
				return CheckConnectionString(csb, @"User Id", @"Password");
			}

			// For Jet or ACE only the database password counts. It is needed when its key is
			// absent or its value is empty.
			if (csb.ConnectionString.IndexOf(@"Jet OLEDB:Database Password", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				return string.IsNullOrEmpty(csb[@"Jet OLEDB:Database Password"] as string);
			}
			return true;
		}

		protected override string OnConnectionStringChanging(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return base.OnConnectionStringChanging(value);
			}

			var builder = Factory.CreateConnectionStringBuilder();
			try
			{
				// An unparseable value raises ArgumentException and is kept as given. A parseable
				// one is returned in the builder's rebuilt form.
				builder.ConnectionString = value;
			}
			catch (ArgumentException)
			{
				return value;
			}

			return builder.ConnectionString;
		}
	}
}
