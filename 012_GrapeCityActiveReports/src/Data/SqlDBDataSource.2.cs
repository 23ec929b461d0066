using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Class for binding to a SQL Server data base.
    /// </summary>
    [System.ComponentModel.TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public sealed class SqlDBDataSource : DbDataSource
    {
        private const string DataSourceName = "SqlDbDataSource";

        /// <summary>
        /// Constructor.
        /// </summary>
        public SqlDBDataSource()
            : this(string.Empty, string.Empty, 30)
        {
        }

        internal SqlDBDataSource(DataProviderInfo dataProvider)
            : base(dataProvider, DataSourceName)
        {
            // This constructor sets the same defaults as the parameterless one but takes its
            // provider from dataProvider.
            this.ConnectionString = string.Empty;
            this.CommandText = string.Empty;
            this.CommandTimeout = 30;
            this.CredentialsMode = CredentialsMode.Auto;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="sql">SQL query.</param>
        /// <param name="timeout">Command timeout.</param>
        public SqlDBDataSource(string connectionString, string sql, int timeout) : base("SQL", DataSourceName)
        {
            this.ConnectionString = connectionString;
            this.CommandText = sql;
            this.CommandTimeout = timeout;
            this.CredentialsMode = CredentialsMode.Auto;
        }

        internal SqlDBDataSource(IDbCommand cmd)
            : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
        {
            // The base constructor has already run with the command's values before the provider
            // type is checked.
            if (!CommandExtensions.IsSqlCommand(cmd))
            {
                throw new ArgumentException(nameof(cmd));
            }
        }

        /// <summary>
        /// Gets the data provider name.
        /// </summary>
        public override string ProviderName => "SQL";

        /// <summary>
        /// Sets and returns a connection string modified by adding credentials.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns>Modified connection string if the connection string has been changed; otherwise an unchanged connection string.</returns>
        public override string SetCredentials(string userName, string password)
        {
            if (NeedsToSetCredentials(userName, password))
            {
                var cs = Factory.CreateConnectionStringBuilder();
                cs.ConnectionString = ConnectionString;
                // Existing "User Id" and "Password" values are overwritten.
                cs["User Id"] = userName;
                cs["Password"] = password;
                return cs.ConnectionString;
            }

            return ConnectionString;
        }

        internal override bool NeedsToSetCredentials()
        {
            DbConnectionStringBuilder cs;
            try
            {
                cs = Factory.CreateConnectionStringBuilder();
                // A null string is treated as empty; a string the builder rejects counts as
                // needing no credentials.
                cs.ConnectionString = ConnectionString ?? string.Empty;
            }
            catch
            {
                return false;
            }
            if (string.IsNullOrEmpty(cs.ConnectionString)) return false;
            // Any Integrated Security value other than empty or "false", such as "true" or "sspi",
            // means Windows authentication and no credentials.
            var integratedSecurity = cs["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty;
            if (string.IsNullOrEmpty(integratedSecurity) || integratedSecurity == "false")
            {
                return CheckIfNoCredentials(cs, new[] { "User Id" }, new[] { "Password" });
            }

            return false;
        }

        /// <summary>
        /// Handles changes in the current connection string.
        /// </summary>
        /// <param name="value">The new connection string value.</param>
        /// <returns>The changed value of connection string.</returns>
        protected override string OnConnectionStringChanging(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return base.OnConnectionStringChanging(value);
            }

            var builder = Factory.CreateConnectionStringBuilder();
            try
            {
                // An unparseable string is kept as typed; a valid one is returned in the builder's
                // normalised form.
                builder.ConnectionString = value;
            }
            catch (ArgumentException)
            {
                // do nothing. Exception is for invalid connection string. 
                return value;
            }

            return builder.ConnectionString;
        }
    }
}
