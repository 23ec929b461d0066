/*
 * Binds reports to OLE DB sources and decides when user credentials must be written into the
 * connection string. NeedsToSetCredentials() picks a rule by provider: SQL-type providers, Jet or
 * ACE file databases, or everything else. SetCredentials uses that answer to rewrite the string
 * through the factory's connection string builder. Jet and ACE strings take a database password
 * key instead of a user password. Connection strings set on the source are normalized by the
 * builder when it can parse them; otherwise the raw text is kept.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Class for binding to an OLE DB data source.
    /// </summary>
    [System.ComponentModel.TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public sealed class OleDBDataSource : DbDataSource
    {
        private const string DataSourceName = "OleDbDataSource";

        /// <summary>
        /// Constructor.
        /// </summary>
        public OleDBDataSource()
            : this(string.Empty, string.Empty, 30)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="sql">SQL query.</param>
        /// <param name="timeout">Command timeout.</param>
        public OleDBDataSource(string connectionString, string sql, int timeout)
            : base("OLEDB", DataSourceName)
        {
            this.ConnectionString = connectionString;
            this.CommandTimeout = timeout;
            this.CommandText = sql;
            this.CredentialsMode = CredentialsMode.Auto;
        }

        /// <summary>
        /// The fields are copied from the command first, and only then is the command checked to be
        /// an OLE DB one, so a wrong command type throws after construction has run.
        /// </summary>
        internal OleDBDataSource(IDbCommand cmd)
            : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
        {
            if (!CommandExtensions.IsOledbCommand(cmd))
            {
                throw new ArgumentException(nameof(cmd));
            }
        }

        /// <summary>
        /// Gets the data provider name.
        /// </summary>
        public override string ProviderName => "OLEDB";

        /// <summary>
        /// Sets and returns a connection string modified by adding credentials.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns>Modified connection string if the connection string has been changed; otherwise an unchanged connection string.</returns>
        public override string SetCredentials(string userName, string password)
        {
            // True when the string names the Jet 4.0 or ACE 12.0 provider and a non-empty password
            // was given; for example "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=a.accdb" with
            // password "p" gives true.
            var isJetOleDb = (
                ConnectionString.IndexOf(@"Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0
                || ConnectionString.IndexOf(@"Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0
            ) && !string.IsNullOrEmpty(password);

            // A Jet or ACE string with a password is rewritten even when the base check says no
            // credentials are needed.
            if (NeedsToSetCredentials(userName, password) || isJetOleDb)
            {
                var cs = Factory.CreateConnectionStringBuilder();
                cs.ConnectionString = ConnectionString;
                // For Jet or ACE with an empty user name, User ID is left as it was; every other
                // case writes the user name.
                if (!string.IsNullOrEmpty(userName) || !isJetOleDb)
                {
                    cs["User ID"] = userName;
                }
                // Both password keys are removed first, so the result holds only the one chosen
                // below; in the ACE example it ends with the database password set to "p" and no
                // User ID added.
                cs.Remove("Password");
                cs.Remove("Jet OLEDB:Database Password");
                cs[isJetOleDb ? "Jet OLEDB:Database Password" : "Password"] = password;
                return cs.ConnectionString;
            }

            return ConnectionString;
        }

        internal override bool NeedsToSetCredentials()
        {
            DbConnectionStringBuilder cs;
            // A string the builder can't parse, or an empty one, never asks for credentials.
            try
            {
                cs = Factory.CreateConnectionStringBuilder();
                cs.ConnectionString = ConnectionString ?? string.Empty;
                if (string.IsNullOrEmpty(cs.ConnectionString)) return false;
            }
            catch
            {
                return false;
            }
            string provider = (cs["Provider"] as string ?? string.Empty);
            // Providers whose name contains "SQL" need credentials only when integrated security
            // is missing or "false"; values such as "true" or "SSPI" fall through to the final
            // false.
            if (provider.IndexOf("SQL", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                var integratedSecurity = cs.ContainsKey("Integrated Security") ? cs["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty : string.Empty;
                if (string.IsNullOrEmpty(integratedSecurity) || integratedSecurity == "false")
                {
                    return CheckIfNoCredentials(cs, new[] { "User Id" }, new[] { "Password" });
                }
            }
            else
            {
                // Under Auto mode, Persist Security Info set to false means no prompt for
                // credentials.
                if (cs["Persist Security Info"]?.ToString()?.ToLowerInvariant() == "false" && CredentialsMode == CredentialsMode.Auto)
                {
                    return false;
                }

                if (ConnectionString.IndexOf(@"Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0
                    || ConnectionString.IndexOf(@"Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    // A Jet or ACE string that already names a database password needs credentials
                    // only if that value is empty; with no such key it always needs them.
                    if (cs.ConnectionString.IndexOf("Jet OLEDB:Database Password", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        return string.IsNullOrEmpty((cs["Jet OLEDB:Database Password"] as string));
                    }
                    return true;
                }
                return CheckIfNoCredentials(cs, new[] { "User Id" }, new[] { "Password" });
            }
            // Reached only by SQL-type providers that use integrated security.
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

            // A parsable value comes back in the builder's normalized form, so the stored string
            // can differ in spacing or key casing from what was set.
            var builder = Factory.CreateConnectionStringBuilder();
            try
            {
                builder.ConnectionString = value;
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // do nothing. Exception for invalid connection string. 
                return value;
            }
            catch (InvalidOperationException)
            {
                // do nothing. OLEDB connections strings can contain keywords 
                // that the ConnectionStringBuilder does not support. 
                return value;
            }
        }
    }
}
