using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Provides data connection provider information for reports.
	/// </summary>
	[TypeConverter(typeof(OdbcDataSourceTypeConverter))]
	public sealed class OdbcDataSource : DbDataSource
	{
		private const string DataSourceName = "OdbcDataSource";
		/// <summary>
		/// Initializes a new instance of the <see cref="OdbcDataSource"/> class.
		/// </summary>
		public OdbcDataSource()
			: this(string.Empty, string.Empty, DefaultTimeout)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OdbcDataSource"/> class.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="sql"></param>
		/// <param name="timeout"></param>
		public OdbcDataSource(string connectionString, string sql, int timeout)
			: base(OdbcFactory.Instance, DataSourceName)
		{
			ConnectionString = connectionString;
			SQL = sql;
			CommandTimeout = timeout;
		}

		internal OdbcDataSource(IDbCommand cmd)
			: this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
		{
			if (!(cmd is OdbcCommand))
			{
				throw new ArgumentException("cmd");
			}
		}

		/// <summary>
		/// Gets data source name.
		/// </summary>
		public override string ProviderName
		{
			get { return "ODBC"; }
		}

		/// <summary>
		/// (Overrides <see cref="DbDataSource.SetCredentials" />.)
		/// </summary>
		public override string SetCredentials(string userName, string password)
		{
			// ODBC takes credentials under the Uid and Pwd keywords, and both must be non-blank.
			if (NeedsToSetCredentials(userName, password))
			{
				var connectionStringBuilder = Factory.CreateConnectionStringBuilder();
				connectionStringBuilder.ConnectionString = ConnectionString;
				connectionStringBuilder["Uid"] = userName;
				connectionStringBuilder["Pwd"] = password;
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
			// Only Uid and Pwd are checked. A DSN-only string with neither key reports that
			// credentials are needed.
			return CheckConnectionString(csb, "Uid", "Pwd");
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
				// A parse failure keeps the raw value so partial edits are not lost. A successful
				// parse returns the builder's normalized form.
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
