using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Class for binding to an ODBC data source.
    /// </summary>
    [System.ComponentModel.TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public sealed class OdbcDataSource : DbDataSource
    {
        private const string DataSourceName = "OdbcDataSource";

        /// <summary>
        /// Constructor.
        /// </summary>
        public OdbcDataSource()
            : this(string.Empty, string.Empty, 30)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="sql">SQL query.</param>
        /// <param name="timeout">Command timeout.</param>
        public OdbcDataSource(string connectionString, string sql, int timeout)
            : base("ODBC", DataSourceName)
        {
            this.ConnectionString = connectionString;
            this.SQL = sql;
            this.CommandTimeout = timeout;
            this.CredentialsMode = CredentialsMode.Auto;
        }

        internal OdbcDataSource(IDbCommand cmd)
            : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
        {
            // The base constructor has already run with the command's values before the provider
            // type is checked.
            if (!CommandExtensions.IsOdbcCommand(cmd))
            {
                throw new ArgumentException(nameof(cmd));
            }
        }

        /// <summary>
        /// Gets the data provider name.
        /// </summary>
        public override string ProviderName => "ODBC";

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
                // ODBC keys are "Uid" and "Pwd"; existing values are overwritten.
                var cs = Factory.CreateConnectionStringBuilder();
                cs.ConnectionString = ConnectionString;
                cs["Uid"] = userName;
                cs["Pwd"] = password;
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
            // Checks the "Uid" and "Pwd" keys, which are the ODBC names for user and password.
            return CheckIfNoCredentials(cs, new[] { "Uid" }, new[] { "Pwd" });
        }

        /// <summary>
        /// Handles changes in the current connection string.
        /// </summary>
        /// <param name="value">The new connection string value.</param>
        /// <returns>The changed value of connection string.</returns>
        protected override string OnConnectionStringChanging(string value)
        {
            // Empty or whitespace values skip normalisation and go to the base handling.
            if (string.IsNullOrWhiteSpace(value))
            {
                return base.OnConnectionStringChanging(value);
            }

            var builder = Factory.CreateConnectionStringBuilder();
            try
            {
                // An unparseable string is kept as typed so that editing does not fail part-way.
                builder.ConnectionString = value;
            }
            catch (ArgumentException)
            {
                // do nothing. Exception for invalid connection string. 
                return value;
            }

            // Returns the builder's normalised form, which may differ in key case, order and
            // quoting from the input.
            return builder.ConnectionString;
        }
    }
}
