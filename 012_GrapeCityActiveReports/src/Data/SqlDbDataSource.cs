using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using GrapeCity.ActiveReports.AR;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents an SQLDB object that encapsulates all the SQLDB data source information.
    /// </summary>
    [TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.2.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public sealed class SqlDBDataSource : DbDataSource
    {
        private const string DataSourceName = "SqlDbDataSource";

        /// <summary>
        /// Initializes a new instance of SQL DataBase with default data source information.
        /// </summary>
        public SqlDBDataSource() : this(string.Empty, string.Empty, 30) { }

        /// <summary>
        /// This constructor keeps the given provider info but sets the same defaults as the
        /// parameterless public constructor.
        /// </summary>
        internal SqlDBDataSource(DataProviderInfo dataProvider) : base(dataProvider, DataSourceName)
        {
            // The defaults are empty strings, a 30-second timeout and Auto credentials, matching
            // the public constructors.
            ConnectionString = string.Empty;
            CommandText = string.Empty;
            CommandTimeout = 30;
            this.CredentialsMode = CredentialsMode.Auto;
        }

        /// <summary>
        /// Initialize a new instance of the SQL DataBase with using data source information.
        /// </summary>
        /// <param name="connectionString">The connection string from SQL Data Base Source.</param>
        /// <param name="sql">The SQL command string for retrieving data from SQL Data Base Source.</param>
        /// <param name="timeout">The single integer for command time out from SQL Data Base Source.</param>
        public SqlDBDataSource(string connectionString, string sql, int timeout) : base("SQL", DataSourceName)
        {
            ConnectionString = connectionString;
            CommandText = sql;
            CommandTimeout = timeout;
            CredentialsMode = CredentialsMode.Auto;
        }

        /// <summary>
        /// The provider type is checked only after the chained constructor has copied the command's
        /// connection string, text and timeout.
        /// </summary>
        internal SqlDBDataSource(IDbCommand cmd) : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
        {
            if (DataProviderHelper.IsSqlCommand(cmd) == false) throw new ArgumentException("cmd");
        }

        /// <inheritdoc />
        public override string ProviderName => "SQL";

        /// <inheritdoc />
        public override string SetCredentials(string userName, string password)
        {
            // The return value is a new string; the ConnectionString property is left unchanged.
            if (NeedsToSetCredentials(userName, password))
            {
                DbConnectionStringBuilder stringBuilder = Factory.CreateConnectionStringBuilder();
                stringBuilder.ConnectionString = ConnectionString;
                // Existing User Id and Password values are overwritten. An empty user name or
                // password is written as given.
                stringBuilder["User Id"] = userName;
                stringBuilder["Password"] = password;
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
                // Null is treated as empty, and any parse failure is reported as needing no
                // credentials instead of an error.
                db.ConnectionString = ConnectionString ?? string.Empty;
            }
            catch (Exception)
            {
                return false;
            }

            if (string.IsNullOrEmpty(db.ConnectionString))
                return false;

            // Any Integrated Security value other than empty or "false", in any case, means
            // Windows authentication, so no user name or password is requested.
            string intSec = db["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty;
            return (string.IsNullOrEmpty(intSec) || intSec == "false")
                && CheckIfNoCredentials(db, new[] { "User Id" }, new[] { "Password" });
        }

        /// <summary>
        /// Returns connection string value if succeed or the <paramref name="value"/> if <paramref name="value"/> is invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override string OnConnectionStringChanging(string value)
        {
            // Blank input goes to the base class. An invalid string is kept as typed, and a valid
            // one is returned in the builder's normalized form.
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
