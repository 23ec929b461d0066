using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;

using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents a database connection.
    /// </summary>
    [TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.2.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public class DbDataSource : IDbConnectionProperties, IDataSource, IParameterizedQuery, IXmlPersistable, IDbDataProvider
    {
        private const string DefaultTagName = "DbDataSource";

        private string _tagName;
        private DataProviderInfo _provider;
        private DbProviderFactory _factory;
        private const string OracleProvider = "ORACLE";
        private const string PostgreSqlProvider = "POSTGRESQL";
        private const string MySqlProvider = "MYSQL";

        /// <summary>Default timeout is 30.</summary>
        public const int DefaultTimeout = 30;

        /// <summary>
        /// Gets or sets the connection string used to open the database.
        /// </summary>
        public string ConnectionString
        {
            get => _connectionString;
            set
            {
                // The hook runs first so the stored value and the connection both get the altered
                // string.
                string newValue = OnConnectionStringChanging(value);
                if (Connection != null)
                {
                    // Only a closed connection picks up the new value. An open one keeps its old
                    // string while the property already returns the new one.
                    if (Connection.State == ConnectionState.Closed)
                    {
                        Connection.ConnectionString = newValue;
                    }
                }

                _connectionString = newValue;
            }
        }

        /// <summary>Returns the valid SQL query for parameters.</summary>
        public string ParamQuery => CommandText;

        /// <summary>
        /// Gets an actual database connection.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbConnection? Connection { get; private set; }

        /// <summary>
        /// Gets data provider's factory.
        /// </summary>
        public DbProviderFactory Factory
        {
            get
            {
                // A found factory is cached. A failed lookup is not, so each access retries and
                // then throws DbDataSourceException.
                if (_factory == null)
                {
                    _factory = DataProviderFactories.GetDataProviderFactory(_provider);
                }

                // _provider is read only when no factory was found. The DbProviderFactory
                // constructors never set _provider, so ProviderName, XmlWrite and SetCredentials
                // need one of the other constructors.
                return _factory ?? throw DbDataSourceException.DataProviderNotFound(_provider.InvariantName);
            }
        }

        /// <summary>
        /// Gets or sets expression for retrieving the data.
        /// </summary>
        public string SQL
        {
            get => CommandText;
            set => CommandText = value;
        }

        ///<summary>Gets the provider name.</summary>
        ///<value>Name of the provider.</value>
        public virtual string ProviderName => _provider.InvariantName;

        /// <summary>
        /// Gets the data provider.
        /// </summary>
        [Browsable(false)]
        internal DataProviderInfo Provider => _provider;

        /// <summary>
        /// Gets or sets credentials mode. By default, value is Auto.
        /// </summary>
        public CredentialsMode CredentialsMode { get; set; }

        private string _connectionString = string.Empty;

        /// <summary>
        /// Gets or sets expression for retrieving the data.
        /// </summary>
        public string CommandText { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the wait time before terminating the attempt to execute a command and generating an error.
        /// </summary>
        /// <value>Time in seconds before generating an error.</value>
        [DefaultValue(DefaultTimeout)]
        public int CommandTimeout { get; set; } = DefaultTimeout;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbDataSource"/> class.
        /// </summary>
        /// <param name="providerName">Invariant Name of the Provider, which connection is needed.</param>
        public DbDataSource(string providerName)
        {
            // The match ignores case and the first match wins. No match throws
            // DataProviderNotFound.
            foreach (DataProviderInfo p in SectionReport.ConfigurationManager.DataProviders)
            {
                if (p.InvariantName.Equals(providerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    _provider = p;
                    return;
                }
            }

            throw DbDataSourceException.DataProviderNotFound(providerName);
        }

        ///<summary>
        ///Initializes a new instance of the <see cref="DbDataSource"/> class using the specified dataProvider.
        ///Don't use this constructor, it's for internal usage.
        ///</summary>
        /// <param name="dataProvider">Data Provider.</param>
        public DbDataSource(DataProviderInfo dataProvider) : this(dataProvider, DefaultTagName)
        {
        }

        ///<summary>
        ///Initializes a new instance of the <see cref="DbDataSource"/> class.
        ///Provides access to a database data source using ADO.NET.
        ///</summary>
        ///<param name="factory">OdbcFactory, OleDBFactory or SqlClientFactory instance.</param>
        [Obsolete("Please don't use this constructor.")]
        public DbDataSource(DbProviderFactory factory) : this(factory, DefaultTagName)
        {
        }

        internal DbDataSource(DataProviderInfo dataProvider, string tagName)
        {
            _provider = dataProvider;
            _tagName = tagName;
        }

        /// <summary>
        /// The lookup runs first, so an unknown name throws before the tag is set.
        /// </summary>
        internal DbDataSource(string providerName, string tagName) : this(providerName)
        {
            _tagName = tagName;
        }

        internal DbDataSource(DbProviderFactory factory, string tagName)
        {
            _factory = factory;
            _tagName = tagName;
        }

        internal DbDataSource(IDbCommand cmd, DataProviderInfo dataProvider, string tagName = DefaultTagName) : this(dataProvider, tagName)
        {
            // The command must come from the provider's assembly, or ArgumentException is thrown.
            if (!WebRequestHelper.IsFromAssemblyOf(cmd, dataProvider))
            {
                throw new ArgumentException("cmd");
            }

            // This goes through the setter, so OnConnectionStringChanging applies. cmd.Connection
            // must be non-null.
            ConnectionString = cmd.Connection.ConnectionString;
            CommandText = cmd.CommandText;
            CommandTimeout = cmd.CommandTimeout;
        }

        public void XmlWrite(XmlDocument layoutDoc, XmlElement node)
        {
            // An empty tag falls back to "DbDataSource". The invariant name becomes the Name
            // attribute that CreateDataSource matches on read.
            var tagName = string.IsNullOrEmpty(_tagName) ? DefaultTagName : _tagName;
            var newNode = ProviderSerializer.Serialize(layoutDoc, this, tagName, _provider.InvariantName);
            node.AppendChild(newNode);
        }

        public void XmlRead(XmlNode node)
        {
            ProviderSerializer.Deserialize(node, (IDbDataProvider)this);
        }

        public IDbConnection CreateConnection()
        {
            var conn = Factory.CreateConnection();
            // An empty connection string is not assigned, so the provider's default stays.
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                conn.ConnectionString = ConnectionString;
            }

            // Connection tracks the last connection created, and the ConnectionString setter keeps
            // it in step while closed.
            Connection = conn;
            return conn;
        }

        /// <summary>
        /// Sets the credentials to connection string, if username and password are not empty.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        public virtual string SetCredentials(string userName, string password)
        {
            // The result is returned, and ConnectionString itself is not changed. Example: with
            // MySqlProvider, user "u" and password "" pass NeedsToSetCredentials, so both Uid=u
            // and an empty Pwd are written.
            var csb = Factory.CreateConnectionStringBuilder();
            csb.ConnectionString = ConnectionString;
            // ProviderName is compared case-sensitively with the upper-case constants. Other
            // providers get the connection string back unchanged.
            switch (ProviderName)
            {
                case MySqlProvider:
                    if (NeedsToSetCredentials(userName, password))
                    {
                        csb["Uid"] = userName;
                        csb["Pwd"] = password;
                        return csb.ConnectionString;
                    }

                    break;
                case OracleProvider:
                case PostgreSqlProvider:
                    if (NeedsToSetCredentials(userName, password))
                    {
                        csb["User Id"] = userName;
                        csb["Password"] = password;
                        return csb.ConnectionString;
                    }
                    break;
            }

            return ConnectionString;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Don't use this to avoid unexpected behavior.")]
        public IDbCommand CreateCommand(string commandText = null)
        {
            IDbCommand cmd = Factory.CreateCommand();
            // Connection is null until CreateConnection has run.
            cmd.Connection = Connection;
            cmd.CommandText = commandText ?? CommandText;
            cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        IDbCommand IDbDataProvider.CreateCommand(string? commandText, IDbConnection connection)
        {
            IDbCommand cmd = Factory.CreateCommand();
            cmd.Connection = connection;
            // Only null falls back to CommandText. An empty string is passed through.
            cmd.CommandText = commandText ?? CommandText;
            cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        /// <summary>
        /// Determines whether  username and password are not empty.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        protected static bool NeedsToSetCredentials(string userName, string password)
        {
            // Credentials are applied when either value is non-blank.
            return !string.IsNullOrWhiteSpace(userName) || !string.IsNullOrWhiteSpace(password);
        }

        /// <summary>
        /// This is true when the stored connection string lacks a non-blank user or a non-blank
        /// password under every key name known for the provider. A builder error, an empty string
        /// or an unlisted provider gives false.
        /// </summary>
        internal virtual bool NeedsToSetCredentials()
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

            switch (ProviderName)
            {
                case MySqlProvider:
                    return CheckIfNoCredentials(csb, new[] {"UserID", "User Id", "Username", "Uid", "User name", "User"}, new[] {"Password", "Password1", "pwd", "pwd1"});
                case OracleProvider:
                    return CheckIfNoCredentials(csb, new[] {"User Id", "UID"}, new[] {"PWD"});
                case PostgreSqlProvider:
                    return CheckIfNoCredentials(csb, new[] {"User Id", "Username"}, new[] {"Password"});
                default:
                    return false;
            }
        }

        internal static bool CheckIfNoCredentials(DbConnectionStringBuilder builder, string[] userKeys, string[] passwordKeys)
        {
            // The result is true if every user key is missing or blank, or every password key is.
            // A value that is not a string counts as blank.
            return userKeys.All(x => !builder.ContainsKey(x) || string.IsNullOrWhiteSpace(builder[x] as string)) ||
                 passwordKeys.All(x => !builder.ContainsKey(x) || string.IsNullOrWhiteSpace(builder[x] as string));
        }

        /// <summary>
        /// Gives the opportunity to make some changes in the connection string if needed.
        /// </summary>
        /// <param name="value">Initial connection string value.</param>
        protected virtual string OnConnectionStringChanging(string value)
        {
            // The base hook returns the value unchanged.
            return value;
        }

        public override string ToString()
        {
            return ProviderName;
        }
    }

    /// <summary>
    /// Represents the errors that occur beacause of <see cref="DataSource"/> properties.
    /// </summary>
    [Serializable]
    public sealed class DbDataSourceException : Exception
    {
        /// <summary>
        /// Specifies the type of an <see cref="DbDataSource"/> error.
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Data Provider is not found.
            /// </summary>
            DataProviderNotfound
        }

        internal static DbDataSourceException DataProviderNotFound(string dataProvider)
        {
            // The provider name is also placed in Data for handlers that inspect it.
            return new DbDataSourceException(ErrorCodes.DataProviderNotfound, string.Format(CommonResources.DataProviderNotFound, dataProvider)) { Data = { {"DataProvider", dataProvider } } };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbDataSourceException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        public DbDataSourceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // The error code lives in Data, and GetObjectData writes it, so a serialization round
            // trip restores ErrorCode.
            Data["ErrorCode"] = info.GetString("ErrorCode");
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">The info parameter is a null reference (Nothing in Visual Basic).</exception>
        /// <PermissionSet>
        /// <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
        /// version="1"
        /// Read="*AllFiles*"
        /// PathDiscovery="*AllFiles*" />
        /// <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
        /// version="1"
        /// Flags="SerializationFormatter" />
        /// </PermissionSet>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("ErrorCode", Data["ErrorCode"]);

            base.GetObjectData(info, context);
        }

        private DbDataSourceException(ErrorCodes errorCode, string message) : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Gets the ErrorCode
        /// </summary>
        public ErrorCodes ErrorCode
        {
            get
            {
                // Data must hold an ErrorCodes member name, since an empty value makes Enum.Parse
                // throw ArgumentException.
                return (ErrorCodes) Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"]?.ToString() ?? "");
            }
        }
    }
}
