using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents any source that can be used to execute the SQL Query.
	/// </summary>
	/// <remarks>
	/// You can use the <see cref="DbDataSource"/> class to create your own data source class.
	/// </remarks>
	[TypeConverter(typeof(DbDataSourceTypeConverter))]
	public class DbDataSource : IDbConnectionProperties, DataSourceBase, IQueryParameterSource, IXmlPersistable, IDbConnectionFactory
	{
		private string _connectionString = string.Empty;

		private const string DefaultTagName = "DbDataSource";

		private string _tagName;

		private DataProviderInfo _provider;

		private DbProviderFactory _factory;

		private const string OracleProvider = "ORACLE";

		private const string PostgreSqlProvider = "POSTGRESQL";

		private const string MySqlProvider = "MYSQL";

		/// <summary>
		/// Specifies query execution timeout.
		/// </summary>
		public const int DefaultTimeout = 30;

		/// <summary>
		/// Gets or sets the connection string.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return _connectionString;
			}
			set
			{
				// Subclasses may normalize the value here, so the stored string and any pushed to
				// Connection are the normalized form, not the raw input.
				string text = OnConnectionStringChanging(value);
				// Only a closed connection takes the new string, because ADO.NET connections
				// reject a ConnectionString change while open. An open connection keeps its old
				// string while the field below still updates, so the two can differ.
				if (Connection != null && Connection.State == ConnectionState.Closed)
				{
					Connection.ConnectionString = text;
				}
				_connectionString = text;
			}
		}

		/// <summary>
		/// Gets the database connection created by the last call of <see cref="CreateConnection"/>.
		/// This property is not browsable and is read-only. 
		/// </summary>
		/// <remarks>
		/// After you call CreateConnection method you can use the <see cref="Connection"/> property to get <see cref="DbConnection"/>.
		/// <para/>
		/// <example>
		/// An example of using the <see cref="DbDataSource"/> class to create a data source from Oracle:
		/// <code lang="c#">
		/// void Runtime_OnExecutingDetailReport(object sender, System.EventArgs eventArgs)
		/// {
		///     var dataSource = new DbDataSource(DataProviderInfo.Create(KnownDataProviders.Oracle));
		///     dataSource.ConnectionString = "Persist Security Info=True;User ID=user;Password=password";
		///     dataSource.SQL = "SELECT * FROM users";
		///     this.detail.DataSource = dataSource;
		/// }
		/// </code>
		/// </example>
		/// </remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Don't use this to avoid unexpected behavior.")]
		public IDbConnection Connection
		{
			get; private set;
		}

		/// <summary>
		/// Gets the database DbProviderFactory based on provider info.
		/// </summary>
		public DbProviderFactory Factory
		{
			get
			{
				// The factory is resolved lazily and cached. Instances built from a
				// DbProviderFactory already have it set, so the lookup is skipped for them.
				if (_factory == null)
				{
					_factory = DataProviderFactories.GetDataProviderFactory(_provider, null);
				}
				// A null result means the provider is not registered. Failing here stops every
				// later Create call from working on a null factory.
				if (_factory == null)
				{
					throw new ArgumentException(string.Format(CommonResources.DataProviderNotFound, _provider.InvariantName));
				}
				return _factory;
			}
		}

		/// <summary>
		/// Gets or sets the SQL query.
		/// This is equivalent to <see cref="CommandText"/>.
		/// </summary>
		/// <remarks>
		///	<example>
		/// An example of using the <see cref="DbDataSource"/> class to create a data source from Oracle:
		/// <code lang="c#">
		/// void Runtime_OnExecutingDetailReport(object sender, System.EventArgs eventArgs)
		/// {
		///     var dataSource = new DbDataSource(DataProviderInfo.Create(KnownDataProviders.Oracle));
		///     dataSource.ConnectionString = "Persist Security Info=True;User ID=user;Password=password";
		///     dataSource.SQL = "SELECT * FROM users";
		///     this.detail.DataSource = dataSource;
		/// }
		/// </code>
		/// </example>
		/// </remarks>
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
		/// Gets the SQL query in case query parametrization is used.
		/// This is equivalent to <see cref="CommandText"/>.
		/// </summary>
		public string ParamQuery
		{
			get
			{
				return CommandText;
			}
		}

		/// <summary>
		/// Gets or sets the text command for the data source.
		/// </summary>
		/// <remarks>
		/// A query must be a SQL statement.
		/// </remarks>
		public string CommandText { get; set; } = string.Empty;


		/// <summary>
		/// Gets or sets the timeout for the query.
		/// </summary>
		[DefaultValue(30)]
		public int CommandTimeout { get; set; } = 30;


		/// <summary>
		/// Provides a string with the data provider name.
		/// This property is read-only. 
		/// </summary>
		public virtual string ProviderName
		{
			get
			{
				return _provider.InvariantName;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbDataSource"/> class by using the specified DataProviderInfo class.
		/// </summary>
		/// <param name="dataProvider"><see cref="DataProviderInfo"/> that specifies the associated data provider.</param>
		public DbDataSource(DataProviderInfo dataProvider) : this(dataProvider, "DbDataSource")
		{
		}

		/// <summary>
		/// The tag name becomes the XML element name written by XmlWrite, so each subclass passes
		/// its own name to tell layouts apart on load.
		/// </summary>
		internal DbDataSource(DataProviderInfo dataProvider, string tagName)
		{
			_provider = dataProvider;
			_tagName = tagName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbDataSource"/> class with the specified DbProviderFactory.
		/// </summary>
		/// <param name="factory">The <see cref="DbProviderFactory"/> based on provider info.</param>
		[Obsolete("Please don't use this constructor.")]
		public DbDataSource(DbProviderFactory factory) : this(factory, "DbDataSource")
		{
		}

		/// <summary>
		/// Here _provider stays null, so ProviderName and XmlWrite depend on subclasses that
		/// override ProviderName or supply their own name.
		/// </summary>
		internal DbDataSource(DbProviderFactory factory, string tagName)
		{
			_factory = factory;
			_tagName = tagName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DbDataSource"/> class with the specified <see cref="IDbCommand"/> and <see cref="DataProviderInfo"/>.
		/// </summary>
		/// <param name="cmd">The command object that will be used for data source settings.</param>
		/// <param name="dataProvider"><see cref="DataProviderInfo"/> that specifies the associated data provider.</param>
		internal DbDataSource(IDbCommand cmd, DataProviderInfo dataProvider, string tagName = "DbDataSource") : this(dataProvider, tagName)
		{
			// The command must come from the provider's own assembly, so the copied connection
			// string matches the factory this source will use.
			if (!cmd.IsFromAssemblyOf(dataProvider))
			{
				throw new ArgumentException("cmd");
			}
			// Going through the property setter lets OnConnectionStringChanging normalize the
			// copied string.
			ConnectionString = cmd.Connection.ConnectionString;
			CommandText = cmd.CommandText;
			CommandTimeout = cmd.CommandTimeout;
		}

		/// <summary>
		/// Writes the data source settings into the layout document.
		/// </summary>
		/// <param name="layoutDoc"></param>
		/// <param name="node"></param>
		public void XmlWrite(XmlDocument layoutDoc, XmlElement node)
		{
			var dataSource = ProviderSerializer.Serialize(layoutDoc, this, _tagName, _provider.InvariantName);
			node.AppendChild(dataSource);
		}

		/// <summary>
		/// Reads the data source settings from the layout node.
		/// </summary>
		/// <param name="node"></param>
		public void XmlRead(XmlNode node)
		{
			ProviderSerializer.Deserialize(node, (IDbConnectionFactory)this);
		}

		/// <summary>
		/// Creates a new Database Connection.
		/// </summary>
		/// <returns><see cref="IDbConnection"/> instance that represents the connection to a database.</returns>
		public IDbConnection CreateConnection()
		{
			DbConnection dbConnection = Factory.CreateConnection();
			// An empty string is not assigned, leaving the provider's default on the new
			// connection.
			if (!string.IsNullOrEmpty(ConnectionString))
			{
				dbConnection.ConnectionString = ConnectionString;
			}
			// Connection always refers to the most recently created connection, and CreateCommand
			// binds to it. Calling CreateConnection again replaces the reference without disposing
			// the earlier one.
			Connection = dbConnection;
			return dbConnection;
		}

		/// <summary>
		/// Modifies the connection string with provided credentials if any are required. Credentials are never serialized.
		/// </summary>
		/// <param name="userName">The name of the user account associated to this <see cref="DbDataSource"/>.</param>
		/// <param name="password">The credentials for this user account.</param>
		/// <returns>Connection string modified with provided credentials or unchanged if credentials 
		/// are not applicable or mapped to empty strings.</returns>
		public virtual string SetCredentials(string userName, string password)
		{
			// The builder parses the current string and re-emits it with the added keys. Existing
			// user or password values are overwritten, not duplicated.
			var connectionStringBuilder = Factory.CreateConnectionStringBuilder();
			connectionStringBuilder.ConnectionString = ConnectionString;
			// Only MySQL, Oracle and PostgreSQL get credentials here. Other providers, or blank
			// input, return the string unchanged.
			switch (ProviderName)
			{
				case MySqlProvider:
					if (NeedsToSetCredentials(userName, password))
					{
						connectionStringBuilder["Uid"] = userName;
						connectionStringBuilder["Pwd"] = password;
						return connectionStringBuilder.ConnectionString;
					}
					break;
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
		/// Creates a new instance of a Command object associated with a connection. 
		/// </summary>
		/// <param name="commandText">Property CommandText</param>
		/// <returns><see cref="IDbCommand"/> that represents a Transact-SQL statement or stored procedure to execute against a data source</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Don't use this to avoid unexpected behavior.")]
		public IDbCommand CreateCommand(string commandText = null)
		{
			IDbCommand command = Factory.CreateCommand();
			command.Connection = Connection;
			// A null argument falls back to the stored query. An empty string is kept as given.
			command.CommandText = commandText ?? CommandText;
			command.CommandTimeout = CommandTimeout;
			return command;
		}

		IDbCommand IDbConnectionFactory.CreateCommand(string commandText, IDbConnection connection)
		{
			IDbCommand command = Factory.CreateCommand();
			command.Connection = connection;
			// The caller owns the connection passed in. The Connection property is neither read
			// nor changed.
			command.CommandText = commandText ?? CommandText;
			command.CommandTimeout = CommandTimeout;
			return command;
		}

		/// <summary>
		/// Check if credentials are not empty.
		/// </summary>
		/// <param name="userName">User Id.</param>
		/// <param name="password">Password.</param>
		/// <returns>True if needs to set credentials.</returns>
		protected static bool NeedsToSetCredentials(string userName, string password)
		{
			// Both values must be non-blank. For example, a user name with a blank password leaves
			// the connection string unchanged.
			return !string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password);
		}

		/// <summary>
		/// Checks if credentials are needed but not provided.
		/// </summary>
		internal virtual bool NeedsToSetCredentials()
		{
			DbConnectionStringBuilder csb;
			try
			{
				// A string the provider cannot parse is reported as not needing credentials, so
				// this check never throws.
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
					return CheckConnectionString(csb, "Uid", "Pwd");
				case OracleProvider:
				case PostgreSqlProvider:
					return CheckConnectionString(csb, "User Id", "Password");
				default:
					return false;
			}
		}

		internal static bool CheckConnectionString(DbConnectionStringBuilder csb, string userId, string password)
		{
			// The substring test runs over the whole string, so a key name inside another key or a
			// value counts as present. Credentials are reported as needed unless a non-empty user
			// has an empty-free password, meaning a missing key or an empty user returns true.
			if (csb.ConnectionString.IndexOf(userId, StringComparison.InvariantCultureIgnoreCase) >= 0 &&
				csb.ConnectionString.IndexOf(password, StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				if (!string.IsNullOrEmpty(csb[userId] as string))
				{
					return string.IsNullOrEmpty(csb[password] as string);
				}
			}
			return true;
		}

		/// <summary>
		/// This hook runs before the value is stored. The base returns it unchanged.
		/// </summary>
		protected virtual string OnConnectionStringChanging(string value)
		{
			return value;
		}
	}
}
