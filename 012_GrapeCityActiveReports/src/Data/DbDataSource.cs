using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents a data source with specific properties to connect to a data source.
    /// </summary>
    [TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public class DbDataSource : IDbConnectionProperties, IDataSource, IParamQueryProvider, IXmlPersistable, IDbDataSource
    {
        /// <summary>
        /// Tag used when none is given. ProviderSerializer maps it back to DbDataSource by the
        /// provider's invariant name.
        /// </summary>
        private const string DefaultTagName = "DbDataSource";
        private string _connectionString = string.Empty;
        private string _tagName;
        private DataProviderInfo _provider;
        private DbProviderFactory _factory;

        private const string OracleProvider = "ORACLE";
        private const string PostgreSqlProvider = "POSTGRESQL";
        private const string MySqlProvider = "MYSQL";

        /// <summary>
        /// Gets or sets the connection string
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }

            set
            {
                // Subclasses may rewrite the value before it is stored.
                var v = OnConnectionStringChanging(value);
                // An open connection keeps its string, because changing it while open is generally
                // rejected by ADO.NET providers. The new value applies to the next connection
                // created.
                if (Connection != null && Connection.State == ConnectionState.Closed)
                {
                    Connection.ConnectionString = v;
                }
                _connectionString = v;
            }
        }

        public string ParamQuery => CommandText;

        /// <summary>
        /// Don't use this to avoid unexpected behavior.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbConnection Connection
        {
            get; private set;
        }

        /// <summary>
        /// Provides access to a set of methods for creating instances of <see cref="DbProviderFactory"/>.
        /// </summary>
        public DbProviderFactory Factory
        {
            get
            {
                // Resolved lazily and cached. The obsolete factory constructor sets it directly
                // and leaves _provider null, so the error path below dereferences _provider and
                // would throw NullReferenceException in that case.
                if (_factory == null)
                {
                    _factory = DataProviderFactories.GetDataProviderFactory(_provider);
                }

                return _factory ?? throw DbDataSourceException.DataProviderNotFound(_provider.InvariantName);
            }
        }

        /// <summary>
        /// Represents a Transact-SQL statement that is executed against the data source.
        /// </summary>
        public string SQL
        {
            get
            {
                return CommandText;
            }
            set
            {
                CommandText = value;
            }
        }

        /// <summary>
        /// Gets the name of DbDataSource provider via <see cref="GrapeCity.ActiveReports.Configuration.DataProviderInfo">.
        /// </summary>
        /// <remarks>
        /// This property can be overridden in provider-specific implementations. For example, <see cref="OleDBDataSource"/> overrides it to return
        /// specific OleDB provider name. 
        /// </remarks>
        public virtual string ProviderName
        {
            get
            {
                return _provider.InvariantName;
            }
        }
        internal DataProviderInfo Provider => _provider;

        /// <summary>
        /// Determines how the data adapter will use credentials for the data source
        /// </summary>
        public CredentialsMode CredentialsMode { get; set; }

        /// <summary>
        /// Gets or sets the name of the command clause
        /// </summary>
        public string CommandText { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the default timeout of the command clause, measured in seconds.
        /// </summary>
        /// <value>The default is 30 seconds</value>
        [DefaultValue(DefaultTimeout)]
        public int CommandTimeout { get; set; } = DefaultTimeout;

        /// <summary>
        /// The default timeout in seconds.
        /// </summary>
        public const int DefaultTimeout = 30;

        /// <summary>
        /// Create an instance of <see cref="DbDataSource"/> class with specified DataProvider invariant name.
        /// </summary>
        /// <param name="providerName">
        /// Data Provider invariant name. For example, "System.Data.Odbc"
        /// </param>
        public DbDataSource(string providerName)
        {
            // Looks the provider up by invariant name, ignoring case, and throws
            // DataProviderNotFound when none matches.
            for (var i = 0; i < SectionReport.ConfigurationManager.DataProviders.Count; i++)
            {
                var provider = SectionReport.ConfigurationManager.DataProviders[i];
                if (provider.InvariantName.Equals(providerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    _provider = provider;
                    return;
                }
            }

            throw DbDataSourceException.DataProviderNotFound(providerName);
        }

        /// <summary>
        /// Create an instance of <see cref="DbDataSource"/> class with the specified data provider information.
        /// </summary>
        public DbDataSource(DataProviderInfo dataProvider) : this(dataProvider, DefaultTagName)
        {
        }

        /// <summary>
        /// Create an instance of <see cref="DbDataSource"/> class with a <see cref="DbProviderFactory">.
        /// </summary>
        /// <param name="factory">The instance of <see cref="DbProviderFactory"/> used to create the source data objects.</param>
        [Obsolete("Please don't use this constructor.")]
        public DbDataSource(DbProviderFactory factory) : this(factory, DefaultTagName)
        {
        }

        /// <summary>
        /// Create an instance of <see cref="DbDataSource"/> class with the specified data provider and tag name.
        /// </summary>
        /// <param name="dataProvider">The data provider information.</param>
        internal DbDataSource(DataProviderInfo dataProvider, string tagName)
        {
            _provider = dataProvider;
            _tagName = tagName;
        }

        /// <summary>
        /// Create an instance of <see cref="DbDataSource"/> class with specified data provider information and tag name.
        /// </summary>
        /// <param name="providerName">
        /// Data Provider invariant name. For example, "System.Data.Odbc"
        /// </param>
        internal DbDataSource(string providerName, string tagName) : this(providerName)
        {
            _tagName = tagName;
        }

        /// <summary>
        /// Create an instance of <see cref="DbDataSource"/> class with a <see cref="DbProviderFactory">.
        /// </summary>
        /// <param name="factory">The instance of <see cref="DbProviderFactory"/> used to create the source data objects.</param>
        internal DbDataSource(DbProviderFactory factory, string tagName)
        {
            _factory = factory;
            _tagName = tagName;
        }

        internal DbDataSource(IDbCommand cmd, DataProviderInfo dataProvider, string tagName = DefaultTagName) : this(dataProvider,tagName)
        {
            // The command must come from the same provider assembly, so its connection string and
            // timeout are meaningful for this provider.
            if (!AssemblyMatcher.IsFromAssemblyOf(cmd, dataProvider))
            {
                throw new ArgumentException("cmd");
            }
            ConnectionString = cmd.Connection.ConnectionString;
            CommandText = cmd.CommandText;
            CommandTimeout = cmd.CommandTimeout;
        }

        public void XmlWrite(XmlDocument layoutDoc, XmlElement node)
        {
            // Tags set by derived types are preserved so they round-trip to the matching type on
            // load.
            var tagName = string.IsNullOrEmpty(_tagName) ? DefaultTagName : _tagName;
            var element = ProviderSerializer.Serialize(layoutDoc, this, tagName, _provider.InvariantName);
            node.AppendChild(element);
        }

        public void XmlRead(XmlNode node)
        {
            ProviderSerializer.Deserialize(node, this);
        }

        public IDbConnection CreateConnection()
        {
            var cn = Factory.CreateConnection();
            // An empty string is not assigned, leaving the provider's own default.
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                cn.ConnectionString = ConnectionString;
            }

            // Remembered so later ConnectionString changes can reach it while it is closed.
            Connection = cn;

            return cn;
        }

        /// <summary>
        /// Sets credentials in the connection string.
        /// </summary>
        public virtual string SetCredentials(string userName, string password)
        {

            var connectionStringBuilder = Factory.CreateConnectionStringBuilder();
            connectionStringBuilder.ConnectionString = ConnectionString;

            // Provider names are matched exactly against upper-case constants, so other spellings
            // fall through and return the unchanged string.
            switch (ProviderName)
            {
                case MySqlProvider:
                    // Credentials are written only when at least one of user name and password has
                    // text. Otherwise the stored string is returned as it is.
                    if (!NeedsToSetCredentials(userName, password))
                        break;
                    connectionStringBuilder["Uid"] = userName;
                    connectionStringBuilder["Pwd"] = password;
                    return connectionStringBuilder.ConnectionString;
                case OracleProvider:
                case PostgreSqlProvider:
                    if (NeedsToSetCredentials(userName, password))
                    {
                        connectionStringBuilder["User Id"] = userName;
                        connectionStringBuilder["Password"] = password;
                        return connectionStringBuilder.ConnectionString;
                    }
                    break;
            }

            return ConnectionString;
        }

        /// <summary>
        /// Don't use this to avoid unexpected behavior.
        /// </summary>
        /// <returns>A <see cref="IDbCommand"/> instance</returns>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText = null)
        {
            IDbCommand cmd = Factory.CreateCommand();
            cmd.Connection = Connection;
            cmd.CommandText = commandText ?? CommandText;
            cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        IDbCommand IDbDataSource.CreateCommand(string commandText, IDbConnection connection)
        {
            IDbCommand cmd = Factory.CreateCommand();
            cmd.Connection = connection;
            cmd.CommandText = commandText ?? CommandText;
            cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        /// <summary>
        /// True when either value is non-blank. Both null, empty or whitespace gives false.
        /// </summary>
        protected static bool NeedsToSetCredentials(string userName, string password) =>
            !(string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(password));


        internal virtual bool NeedsToSetCredentials()
        {
            DbConnectionStringBuilder connectionBuilder;

            // A string the provider's builder cannot parse is treated as needing no credentials,
            // rather than failing.
            try
            {
                connectionBuilder = Factory.CreateConnectionStringBuilder();
                connectionBuilder.ConnectionString = ConnectionString ?? string.Empty;
            }

            catch (Exception)
            {
                return false;
            }

            if (string.IsNullOrEmpty(connectionBuilder.ConnectionString))
            {
                return false;
            }

            switch (ProviderName)
            {
                case MySqlProvider:
                    return CheckIfNoCredentials(connectionBuilder, new[] { "UserID", "User Id", "Username", "Uid", "User name", "User" },
                        new[] { "Password", "Password1", "pwd", "pwd1" });

                case OracleProvider:
                    return CheckIfNoCredentials(connectionBuilder, new[] { "User Id", "UID" },
                        new[] { "Password", "PWD" });

                case PostgreSqlProvider:
                    return CheckIfNoCredentials(connectionBuilder, new[] { "User Id", "Username" },
                        new[] { "Password" });
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when every user key is absent or blank, or every password key is. For example "User
        /// Id=a" with no password key returns true.
        /// </summary>
        internal static bool CheckIfNoCredentials(DbConnectionStringBuilder builder, string[] userKeys, string[] passwordKeys)
            => userKeys.All(x => !builder.ContainsKey(x) || string.IsNullOrWhiteSpace(builder[x] as string)) ||
                passwordKeys.All(x => !builder.ContainsKey(x) || string.IsNullOrWhiteSpace(builder[x] as string));

        /// <summary>
        /// Called when <see cref="ConnectionString"/> property is set
        /// </summary>
        /// <param name="value">The value passed to the <see cref="ConnectionString"/> property</param>
        protected virtual string OnConnectionStringChanging(string value)
        {
            return value;
        }

        /// <summary>
        /// Returns a string that represents the current DbDataSource.
        /// </summary>
        public override string ToString()
        {
            return ProviderName;
        }
    }
}
