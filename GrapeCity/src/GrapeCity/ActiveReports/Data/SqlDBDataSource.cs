using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Provides data connection provider information for data command in reports.
	/// </summary>
	[TypeConverter(typeof(SqlDbDataSourceTypeConverter))]
	public sealed class SqlDBDataSource : DbDataSource
	{
		private const string DataSourceName = "SqlDbDataSource";
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlDBDataSource"/> class.
		/// </summary>
		public SqlDBDataSource()
			: this(string.Empty, string.Empty, DefaultTimeout)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SqlDBDataSource"/> class.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="sql"></param>
		/// <param name="timeout"></param>
		public SqlDBDataSource(string connectionString, string sql, int timeout)
			: base(SqlClientFactory.Instance, DataSourceName)
		{
			ConnectionString = connectionString;
			CommandText = sql;
			CommandTimeout = timeout;
		}

		internal SqlDBDataSource(IDbCommand cmd)
			: this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
		{
			if (!(cmd is SqlCommand))
			{
				throw new ArgumentException("cmd");
			}
		}

		/// <summary>
		/// Gets data source name.
		/// </summary>
		public override string ProviderName
		{
			get { return "SQL"; }
		}

		/// <summary>
		/// (Overrides <see cref="DbDataSource.SetCredentials" />.)
		/// </summary>
		public override string SetCredentials(string userName, string password)
		{
			// The user name and password must both be non-blank before they are written under the
			// User Id and Password keys.
			if (NeedsToSetCredentials(userName, password))
			{
				var connectionStringBuilder = Factory.CreateConnectionStringBuilder();
				connectionStringBuilder.ConnectionString = ConnectionString;
				connectionStringBuilder["User Id"] = userName;
				connectionStringBuilder["Password"] = password;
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
			// A missing key, or an explicit "false", means SQL authentication, so a user and a
			// password are required. Any other value, such as "true" or "sspi", needs none.
			var integratedSecurity = csb["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty;
			if (string.IsNullOrEmpty(integratedSecurity) || integratedSecurity == "false")
			{
				return CheckConnectionString(csb, @"User Id", @"Password");
			}
			return false;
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
				// The SqlClient builder rejects unknown keywords. In that case the raw string is
				// stored as given, not normalized.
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
