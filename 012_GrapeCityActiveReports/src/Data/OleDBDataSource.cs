using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents an OLE Data Base object that encapsulates all its data source informatiom.
	/// </summary>
	[TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.2.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
	public sealed class OleDBDataSource : DbDataSource
	{
		private const string DataSourceName = "OleDbDataSource";

		/// <summary>
		/// Initialize a new instance of the OLE DataBase with default data source information.
		/// </summary>
		public OleDBDataSource() : this(string.Empty, string.Empty, 30) { }

		/// <summary>
		/// Initialize a new instance of the OLE DataBase with using data source information.
		/// </summary>
		/// <param name="connectionString">The connection string for the OLE Data Base Source.</param>
		/// <param name="sql">The SQL string for the OLE Data Base Source.</param>
		/// <param name="timeout">The single integer for command time out from OLE Data Base Source.</param>
		public OleDBDataSource(string connectionString, string sql, int timeout) : base("OLEDB", DataSourceName)
		{
			ConnectionString = connectionString;
			CommandTimeout = timeout;
			CommandText = sql;
			CredentialsMode = CredentialsMode.Auto;
		}

		internal OleDBDataSource(IDbCommand cmd) : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
		{
			if (DataProviderHelper.IsOledbCommand(cmd) == false) throw new ArgumentException("cmd");
		}

		/// <inheritdoc />
		public override string ProviderName => "OLEDB";

		/// <inheritdoc />
		public override string SetCredentials(string userName, string password)
		{
			// Access mode: the string names the Jet 4.0 or ACE 12.0 provider anywhere and a
			// non-empty password is given.
			bool accessOledbPasswordMode =
				(ConnectionString.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0
				 || ConnectionString.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >=
				 0)
				&& string.IsNullOrEmpty(password) == false;

			// In Access mode the credentials are always rewritten, even when NeedsToSetCredentials
			// says no.
			if (NeedsToSetCredentials(userName, password) || accessOledbPasswordMode)
			{
				DbConnectionStringBuilder stringBuilder = Factory.CreateConnectionStringBuilder();
				stringBuilder.ConnectionString = ConnectionString;

				// User ID is skipped only in Access mode with an empty user name. Outside Access
				// mode an empty user name is still written.
				if (!string.IsNullOrEmpty(userName) || !accessOledbPasswordMode)
				{
					// don't add 'User ID' entry at all if username is emptystring
					stringBuilder["User ID"] = userName;
				}

				// To avoid mistakes remove both possible values
				stringBuilder.Remove("Password");
				// Both password keys are removed so that exactly one remains after the next
				// assignment.
				stringBuilder.Remove("Jet OLEDB:Database Password");

				// correct possible password changing for non-Access scenario
				stringBuilder[accessOledbPasswordMode ? "Jet OLEDB:Database Password" : "Password"] = password;

				return stringBuilder.ConnectionString;
			}

			return ConnectionString;
		}

		internal override bool NeedsToSetCredentials()
		{
			DbConnectionStringBuilder db;
			try
			{
				db = Factory.CreateConnectionStringBuilder();
				db.ConnectionString = ConnectionString ?? string.Empty;
				if (string.IsNullOrEmpty(db.ConnectionString))
					return false;
			}
			catch (Exception)
			{
				return false;
			}

			// Providers whose name contains "SQL" follow the SQL Server rule: credentials are
			// needed only without integrated security.
			string custProvider = ((db["Provider"] as string) ?? string.Empty);
			if (custProvider.IndexOf("SQL", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				// A missing key becomes an empty string, which counts as no integrated security.
				var intSec = (db.ContainsKey("Integrated Security")
						? db["Integrated Security"]?.ToString()?.ToLowerInvariant()
						: string.Empty)
					?? string.Empty;

				return (string.IsNullOrEmpty(intSec) || intSec == "false")
				       && CheckIfNoCredentials(db, new[] { "User Id" }, new[] { "Password" });
			}

			// Persist Security Info set to false, together with CredentialsMode.False, means no
			// credentials are requested.
			if (db["Persist Security Info"]?.ToString()?.ToLowerInvariant() == "false"
			    && (int)CredentialsMode == (int)CredentialsMode.False)
			{
				return false;
			}

			// For Jet or ACE, a filled database password means nothing is needed. Otherwise
			// credentials are always requested.
			if (ConnectionString.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0
			    || ConnectionString.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >=
			    0)
			{
				// Changed access password now is in two modes:
				// 1) "non-secured" Access source with mandatory and non-secured password
				if (db.ConnectionString.IndexOf(
					    "Jet OLEDB:Database Password",
					    StringComparison.InvariantCultureIgnoreCase)
				    >= 0)
				{
					// A key that is present but has an empty value still requires a password.
					return string.IsNullOrEmpty(db["Jet OLEDB:Database Password"] as string);
				}

				// 2) "secured" Access source with overridden password
				return true;
			}

			return CheckIfNoCredentials(db, new[] { "User Id" }, new[] { "Password" });
		}

		/// <summary>
		/// Returns connection string value if succeed or the <paramref name="value"/>
		/// if <paramref name="value"/> is invalid.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override string OnConnectionStringChanging(string value)
		{
			// Unlike the ODBC and SQL versions, InvalidOperationException is also caught, and the
			// raw value is kept.
			if (string.IsNullOrWhiteSpace(value))
				return base.OnConnectionStringChanging(value);

			// trying demarshaling if value is invalid
			DbConnectionStringBuilder builder = Factory.CreateConnectionStringBuilder();
			try
			{
				builder.ConnectionString = value;
				return builder.ConnectionString;
			}
			catch (ArgumentException)
			{
			}
			catch (InvalidOperationException)
			{
			}

			return value;
		}
	}
}
