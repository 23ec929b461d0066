using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents an ODBCData object that encapsulates all the ODBC data source information.
	/// </summary>
	[TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.2.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
	public sealed class OdbcDataSource : DbDataSource
	{
		private const string DataSourceName = "OdbcDataSource";

		/// <summary>
		/// Initializes new instance of ODBCData object.
		/// </summary>
		public OdbcDataSource() : this(string.Empty, string.Empty, 30) { }

		/// <summary>
		/// Initializes new instance of ODBCData object with all its data source information
		/// </summary>
		/// <param name="connectionString">The connection string for ODBC Data Source.</param>
		/// <param name="sql">The SQL command for the ODBC Data Source.</param>
		/// <param name="timeout">The integer for the control of ODBC Data Source.</param>
		public OdbcDataSource(string connectionString, string sql, int timeout) : base("ODBC", DataSourceName)
		{
			// The parameterless constructor passes empty strings and a 30-second timeout.
			ConnectionString = connectionString;
			SQL = sql;
			CommandTimeout = timeout;
			CredentialsMode = CredentialsMode.Auto;
		}

		internal OdbcDataSource(IDbCommand cmd)
			: this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
		{
			// The check runs only after the chained constructor has copied the command's settings.
			if (DataProviderHelper.IsOdbcCommand(cmd) == false) throw new ArgumentException("cmd");
		}

		/// <inheritdoc />
		public override string ProviderName => "ODBC";

		/// <inheritdoc />
		public override string SetCredentials(string userName, string password)
		{
			// The return value is a new string; the ConnectionString property is left unchanged.
			// Uid and Pwd are the ODBC key names, and the builder may reformat other keys.
			if (NeedsToSetCredentials(userName, password))
			{
				DbConnectionStringBuilder stringBuilder = Factory.CreateConnectionStringBuilder();
				stringBuilder.ConnectionString = ConnectionString;
				stringBuilder["Uid"] = userName;
				stringBuilder["Pwd"] = password;
				return stringBuilder.ConnectionString;
			}

			return ConnectionString;
		}

		internal override bool NeedsToSetCredentials()
		{
			// An unparsable string counts as needing no credentials instead of raising an error.
			DbConnectionStringBuilder db;
			try
			{
				db = Factory.CreateConnectionStringBuilder();
				db.ConnectionString = ConnectionString ?? string.Empty;
			}
			catch (Exception)
			{
				return false;
			}

			// Null and empty strings also mean no credentials are needed.
			if (string.IsNullOrEmpty(db.ConnectionString))
				return false;

			return CheckIfNoCredentials(db, new[] { "Uid" }, new[] { "Pwd" });
		}

		/// <summary>
		/// Returns connection string value if succeed or the <paramref name="value"/>
		/// if <paramref name="value"/> is invalid.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override string OnConnectionStringChanging(string value)
		{
			// Blank input goes straight to the base class. Unparsable input is kept exactly as
			// typed so it can still be edited, and parsable input comes back in the builder's
			// form.
			if (string.IsNullOrWhiteSpace(value))
				return base.OnConnectionStringChanging(value);

			// trying demarshaling if value is invalid
			DbConnectionStringBuilder builder = Factory.CreateConnectionStringBuilder();
			try
			{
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
