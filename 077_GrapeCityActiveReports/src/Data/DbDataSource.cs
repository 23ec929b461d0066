using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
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
  /// The base ADO data source.
  /// </summary>
  /// <remarks>
  /// This data source creates ADO IDbConnection and IDbCommand using data provider factory.
  /// Many different .NET Framework data providers provide <see cref="System.Data.Common.DbProviderFactory"></see>
  /// implementation. It gives an ability to create IDbCommand and IDbConnection objects easy.
  /// 
  /// ActiveReports release 5.0 introduced fixed set of data sources (SQL, OLEDB, ODBC).
  /// Current version supports any ADO.NET provider to be plugged in ActiveReports, you can configure providers
  /// in ActiveReports.settings.json configuration file.
  /// This class implements ADO.NET provider independent / agnostic mechanism of query execution.
  /// 
  /// </remarks>
  [DesignerSerializer("GrapeCity.ActiveReports.Serializer.CustomDbDataSourceSerializer, SOLDENIX.ActiveReports.Serializer, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(CodeDomSerializer))]
  public class DbDataSource : IDbConnectionProperties, DataSource2, IDataSourceSettings, IConnectionProvider, DataSourceDefinition
  {
    private const string DefaultTagName = "DbDataSource";
    private string _tagName;
    private string _connectionString = string.Empty;
    private DataProviderInfo _provider;
    private DbProviderFactory _factory;
    private const string OracleProvider = "ORACLE";
    private const string PostgreSqlProvider = "POSTGRESQL";
    private const string MySqlProvider = "MYSQL";

    /// <summary>
    /// Gets or sets the connection string.
    /// </summary>
    public string ConnectionString
    {
      get { return _connectionString; }
      set
      {
        // The subclass hook may normalize the value, and the normalized string is the one both
        // stored and pushed to the connection.
        string newValue = OnConnectionStringChanging(value);
        // The live connection is updated only while it is closed, because ADO.NET connections
        // reject a ConnectionString change once they are open.
        if (Connection != null && Connection.State == System.Data.ConnectionState.Closed)
          Connection.ConnectionString = newValue;

        _connectionString = newValue;
      }
    }
    /// <summary>
    /// Gets the query with parameters placeholders.
    /// </summary>
    public string ParamQuery { get { return CommandText; } }

    #region IDbConnection
    /// <summary>
    /// Gets the IDbConnection which was created during the last report processing.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Don't use this to avoid unexpected behavior.")]
    public IDbConnection Connection { get; private set; }
    /// <summary>
    /// Gets the <see cref="System.Data.Common.DbProviderFactory" /> to
    /// initialize connection, command and other ADO.NET driver specific objects.    
    /// </summary>
    public DbProviderFactory Factory
    {
      get
      {
        // The factory is resolved lazily from the provider info and cached. Subclasses pass a
        // factory directly and never hit this lookup.
        if (_factory == null)
          _factory = DataProviderFactories.GetDataProviderFactory(_provider);

        // Reached when no factory is registered for the provider. The exception message uses the
        // provider's invariant name.
        if (_factory == null)
          throw new ArgumentException(String.Format(CommonResources.DataProviderNotFound, _provider.InvariantName));

        return _factory;
      }
    }
    /// <summary>
    /// Gets the DbCommand text or stored procedure name. Obsolete; use CommandText instead.
    /// </summary>
    public string SQL
    {
      get { return CommandText; }
      set { CommandText = value; }
    }
    /// <summary>
    /// Gets the name of the data provider.
    /// </summary>
    public virtual string ProviderName
    {
      get { return _provider.InvariantName; }
    }
    /// <summary>
    /// Gets the database credentials operation mode.
    /// </summary>
    public CredentialsMode CredentialsMode { get; set; }

    #endregion

    /// <summary>
    /// Gets or sets the SQL command text.
    /// </summary>
    /// <value>
    /// The SQL command text. This field could contain character "?" for specifying query parameters.
    /// </value>
    public string CommandText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the query timeout.
    /// </summary>
    [DefaultValue(30)]
    public int CommandTimeout { get; set; } = 30;
    /// <summary>
    /// The default query timeout
    /// </summary>
    public const int DefaultTimeout = 30;

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DbDataSource"/> class.
    /// </summary>
    /// <param name="providerName">Name of the ADO.NET data provider. Use <see cref="DataProviderFactories.SupportedProviders"/> to get the whole list of available data providers.</param>
    public DbDataSource(string providerName)
    {
      // Provider names are matched case-insensitively against the configured list, and the first
      // match wins. Names with no match throw.
      var config = new ReportingConfiguration();
      for (int i = 0; i < config.DataProviders.Count; i++)
      {
        DataProviderInfo dataProvider = config.DataProviders[i];
        if (dataProvider.InvariantName.Equals(providerName, StringComparison.InvariantCultureIgnoreCase))
        {
          _provider = dataProvider;
          return;
        }
      }
      throw new System.ArgumentException(String.Format(CommonResources.DataProviderNotFound, providerName));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DbDataSource"/> class.
    /// </summary>
    /// <param name="dataProvider">The ADO.NET data provider information.</param>
    public DbDataSource(DataProviderInfo dataProvider)
      : this(dataProvider, DefaultTagName)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DbDataSource"/> class.
    /// </summary>
    /// <param name="factory">The DbProviderFactory object.</param>
    [Obsolete("Please don't use this constructor.")]
    public DbDataSource(DbProviderFactory factory)
      : this(factory, DefaultTagName)
    {
    }

    internal DbDataSource(DataProviderInfo dataProvider, string tagName)
    {
      _provider = dataProvider;
      _tagName = tagName;
    }

    internal DbDataSource(DbProviderFactory factory, string tagName)
    {
      _factory = factory;
      _tagName = tagName;
    }

    internal DbDataSource(IDbCommand cmd, DataProviderInfo dataProvider, string tagName = DefaultTagName)
      : this(dataProvider, tagName)
    {
      // Rejects a command whose type does not come from the provider's assembly, so the factory
      // and the command stay consistent.
      if (!ProviderAssemblyChecker.IsFromAssemblyOf(cmd, dataProvider))
        throw new ArgumentException("cmd");

      ConnectionString = cmd.Connection.ConnectionString;
      CommandText = cmd.CommandText;
      CommandTimeout = cmd.CommandTimeout;
    }
    #endregion

    /// <summary>
    /// Serializes the state of this instance and its properties.
    /// </summary>
    /// <param name="layoutDoc">The XML document where this instance is serialized.</param>
    /// <param name="node">The parent XML element.</param>
    public void XmlWrite(XmlDocument layoutDoc, XmlElement node)
    {
      XmlNode dswNode = ProviderSerializer.Serialize(layoutDoc, this, this._tagName, this.ProviderName);
      node.AppendChild(dswNode);
    }

    /// <summary>
    /// Loads the state of this instance from an XML node.
    /// </summary>
    /// <param name="node">The XML node that contains the state to fill in.</param>
    public void XmlRead(XmlNode node)
    {
      ProviderSerializer.Deserialize(node, this);
    }

    /// <summary>
    /// Creates the connection.
    /// </summary>
    /// <returns></returns>
    public IDbConnection CreateConnection()
    {
      // Also records the connection in Connection, so the obsolete CreateCommand and the
      // ConnectionString setter act on the most recent one.
      DbConnection connection = Factory.CreateConnection();
      // A null or empty string is never assigned, and the provider's default stays in place.
      if (!string.IsNullOrEmpty(ConnectionString))
        connection.ConnectionString = ConnectionString;

      Connection = connection;
      return connection;
    }

    /// <summary>
    /// Sets the credentials to the database connection for providers supporting credential setup.
    /// </summary>
    /// <param name="userName">User name</param>
    /// <param name="password">Password</param>
    /// <returns> Updated connection string.</returns>
    public virtual string SetCredentials(string userName, string password)
    {
      // The builder throws on a malformed ConnectionString. Unlike NeedsToSetCredentials(), this
      // method does not catch that exception.
      var connBuilder = Factory.CreateConnectionStringBuilder();
      connBuilder.ConnectionString = ConnectionString;

      // Only MySQL, Oracle and PostgreSQL get keys written. Every other provider gets the
      // connection string back unchanged, even when credentials are supplied.
      switch (ProviderName)
      {
        case MySqlProvider:
          if (NeedsToSetCredentials(userName, password))
          {
            connBuilder["Uid"] = userName;
            connBuilder["Pwd"] = password;
            return connBuilder.ConnectionString;
          }
          break;
        case OracleProvider:
        case PostgreSqlProvider:
          if (NeedsToSetCredentials(userName, password))
          {
            connBuilder["User Id"] = userName;
            connBuilder["Password"] = password;
            return connBuilder.ConnectionString;
          }
          break;
      }
      return ConnectionString;
    }

    /// <summary>
    /// Creates the command object.
    /// </summary>
    /// <param name="commandText">The DbCommand text.</param>
    /// <returns></returns>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Don't use this to avoid unexpected behavior.")]
    public IDbCommand CreateCommand(string commandText = null)
    {
      IDbCommand cmd = Factory.CreateCommand();
      cmd.Connection = Connection;
      // A null argument falls back to the stored CommandText, while an empty string is used as
      // given.
      cmd.CommandText = commandText ?? CommandText;
      cmd.CommandTimeout = CommandTimeout;
      return cmd;
    }

    IDbCommand DataSourceDefinition.CreateCommand(string commandText, IDbConnection connection)
    {
      IDbCommand cmd = Factory.CreateCommand();
      cmd.Connection = connection;
      cmd.CommandText = commandText ?? CommandText;
      cmd.CommandTimeout = CommandTimeout;
      return cmd;
    }

    /// <summary>
    /// Determines if at least some info about credentials exist.
    /// </summary>
    /// <param name="userName">Username of the connection</param>
    /// <param name="password">Password of the connection</param>
    /// <returns>Returns True if at least one credential information is set, otherwise false</returns>
    protected static bool NeedsToSetCredentials(string userName, string password)
    {
      return !String.IsNullOrWhiteSpace(userName) || !String.IsNullOrWhiteSpace(password);
    }

    /// <summary>
    /// Inspects the stored connection string to decide whether credentials should be asked for.
    /// Unknown providers, unparsable strings and empty strings all yield false.
    /// </summary>
    internal virtual bool NeedsToSetCredentials()
    {
      DbConnectionStringBuilder builder;
      // A string the provider's builder rejects is treated as not needing credentials, so the
      // exception is swallowed here.
      try
      {
        builder = Factory.CreateConnectionStringBuilder();
        builder.ConnectionString = ConnectionString ?? string.Empty;
      }
      catch
      {
        return false;
      }

      // for an empty connection string no need to set credentials
      if (string.IsNullOrEmpty(builder.ConnectionString))
        return false;

      // ProviderName is compared case-sensitively against upper-case constants. The key lists
      // differ per provider because each accepts different synonyms for user and password.
      switch (ProviderName)
      {
        case MySqlProvider:
          var usernames = new[] { "UserID", "User Id", "Username", "Uid", "User name", "User" };
          var passwords = new[] { "Password", "Password1", "pwd", "pwd1" };
          return CheckIfNoCredentials(builder, usernames, passwords);
        case OracleProvider:
          usernames = new[] { "User Id", "UID" };
          passwords = new[] { "Password", "PWD" };
          return CheckIfNoCredentials(builder, usernames, passwords);
        case PostgreSqlProvider:
          usernames = new[] { "User Id", "Username" };
          passwords = new[] { "Password" };
          return CheckIfNoCredentials(builder, usernames, passwords);
      }

      return false;
    }

    /// <summary>
    /// Returns true when either side is missing, so a string with a user but no password still
    /// counts as needing credentials. A key that is absent, or holds a whitespace-only value,
    /// counts as missing. Example: "User Id=a;Password= " gives true, and "User Id=a;Password=b"
    /// gives false.
    /// </summary>
    internal static bool CheckIfNoCredentials(DbConnectionStringBuilder builder, string[] usernames, string[] passwords)
    {
      // if set, check empty credentials
      return usernames.All((string name) => !builder.ContainsKey(name) || string.IsNullOrWhiteSpace(builder[name] as string))
        ||
        passwords.All((string name) => !builder.ContainsKey(name) || string.IsNullOrWhiteSpace(builder[name] as string));
    }
    
    /// <summary>
    /// Called when [connection string changing]. Allows to customize connection string changing behavior
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>Valid connection string</returns>
    protected virtual string OnConnectionStringChanging(string value)
    {
      return value;
    }
  }

  /// <summary>
  /// The OLEDB data source.
  /// Use for connection with .NET Framework OLEDB data provider.
  /// </summary>  
  /// <seealso cref="GrapeCity.ActiveReports.Data.DbDataSource" />
  [TypeConverter(typeof(OleDBDataSourceConverter))]
  public sealed class OleDBDataSource : DbDataSource
  {
    private const string DataSourceName = "OleDbDataSource";
    /// <summary>
    /// Initializes a new instance of the <see cref="OleDBDataSource" /> class.
    /// </summary>
    public OleDBDataSource()
      : this(string.Empty, string.Empty, DefaultTimeout)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OleDBDataSource" /> class.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="sql">The SQL.</param>
    /// <param name="timeout">Command timeout.</param>
    public OleDBDataSource(string connectionString, string sql, int timeout)
      : base(System.Data.OleDb.OleDbFactory.Instance, DataSourceName)
    {
      // Assigned through the property so OnConnectionStringChanging normalizes the string at
      // construction as well.
      ConnectionString = connectionString;
      CommandTimeout = timeout;
      CommandText = sql;
      CredentialsMode = CredentialsMode.Auto;
    }
    internal OleDBDataSource(IDbCommand cmd)
      : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
    {
      // The type check runs only after the base constructor has already copied the command's
      // settings.
      if (!(cmd is System.Data.OleDb.OleDbCommand))
        throw new ArgumentException("cmd");
    }

    /// <summary>
    /// Gets the name of the data provider.
    /// </summary>
    public override string ProviderName
    {
      get { return "OLEDB"; }
    }

    /// <summary>
    /// Sets the credentials.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    /// <returns></returns>
    public override string SetCredentials(string userName, string password)
    {
      // ACE and Jet are detected by plain substring search, so the match also holds when the
      // provider name sits inside some other key's value.
      bool isAceOrJet = (ConnectionString.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
                         || (ConnectionString.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0);

      // Despite its name, this flag is true only for ACE or Jet with a non-empty password. In that
      // case the password goes to "Jet OLEDB:Database Password" rather than "Password".
      bool emptyPassword = isAceOrJet && !String.IsNullOrEmpty(password);

      // The second condition lets an ACE or Jet database password through on its own. The first
      // condition already admits any non-whitespace user or password.
      if (NeedsToSetCredentials(userName, password) || emptyPassword)
      {
        var connBuilder = Factory.CreateConnectionStringBuilder();
        connBuilder.ConnectionString = ConnectionString;

        // When only an ACE or Jet database password is being set and the user name is empty, "User
        // ID" is left as it was. In every other case it is overwritten, even with an empty value.
        if (!String.IsNullOrEmpty(userName) || !emptyPassword)
          connBuilder["User ID"] = userName;

        // Both password keys are removed first so the result holds exactly one of them. Otherwise
        // a stale value could remain under the key that is not written.
        connBuilder.Remove("Password");
        connBuilder.Remove("Jet OLEDB:Database Password");
        connBuilder[emptyPassword ? "Jet OLEDB:Database Password" : "Password"] = password;
        return connBuilder.ConnectionString;
      }
      return ConnectionString;
    }

    internal override bool NeedsToSetCredentials()
    {
      DbConnectionStringBuilder builder;
      try
      {
        builder = Factory.CreateConnectionStringBuilder();
        builder.ConnectionString = ConnectionString ?? string.Empty;
      }
      catch
      {
        return false;
      }
      if (string.IsNullOrEmpty(builder.ConnectionString))
        return false;

      // Any OLE DB provider whose name contains "SQL" is handled like SqlClient, and the string is
      // checked for integrated security plus a user and password.
      if ((builder["Provider"] as string ?? string.Empty).IndexOf("SQL", StringComparison.InvariantCultureIgnoreCase) >= 0)
      {
        var securityValue = builder.ContainsKey("Integrated Security")
          ? builder["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty : string.Empty;
        // Only an absent, empty or "false" Integrated Security value allows a credentials prompt.
        // Other values such as "SSPI" or "true" return false.
        return (string.IsNullOrEmpty(securityValue) || securityValue == "false")
          && CheckIfNoCredentials(builder, new[] { "User Id" }, new[] { "Password" });
      }
      else
      {
        var persistSecurity = builder["Persist Security Info"]?.ToString()?.ToLowerInvariant();
        // In Auto mode, Persist Security Info=false means credentials are expected to be absent
        // from the stored string, so no prompt is requested.
        if (persistSecurity == "false" && CredentialsMode == CredentialsMode.Auto)
          return false;

        bool isAceOrJet = (ConnectionString.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
                           || (ConnectionString.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0);
        if (!isAceOrJet)
          return CheckIfNoCredentials(builder, new[] { "User Id" }, new[] { "Password" });

        // for ACE and Jet
        if (builder.ConnectionString.IndexOf("Jet OLEDB:Database Password", StringComparison.InvariantCultureIgnoreCase) >= 0)
          return string.IsNullOrEmpty(builder["Jet OLEDB:Database Password"] as string);
        else
          return true;
      }
    }

    /// <summary>
    /// Handles conversion of Connection string
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override string OnConnectionStringChanging(string value)
    {
      //Failed attempt empty,null connection strings .If connection string contains just 'whiteSpace',supports moving  ahead
      if (string.IsNullOrWhiteSpace(value))
        return base.OnConnectionStringChanging(value);

      var connBuilder = Factory.CreateConnectionStringBuilder();
      // The builder re-emits the string in its canonical form. Input the builder cannot parse is
      // kept verbatim so the user's text is not lost.
      try
      {
        connBuilder.ConnectionString = value;
      }
      catch (ArgumentException)
      {
        return value;
      }
      return connBuilder.ConnectionString;
    }
  }

  /// <summary>
  /// The Odbc data source.
  /// Use for connection with .NET Framework ODBC data provider.
  /// </summary>
  /// <seealso cref="GrapeCity.ActiveReports.Data.DbDataSource" />
  [System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.Internal.OdbcDataSourceConverter))]
  public sealed class OdbcDataSource : DbDataSource
  {
    const string DataSourceName = "OdbcDataSource";
    /// <summary>
    /// Initializes a new instance of the <see cref="OdbcDataSource" /> class.
    /// </summary>
    public OdbcDataSource()
      : this(string.Empty, string.Empty, DefaultTimeout)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OdbcDataSource" /> class.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="sql">The SQL.</param>
    /// <param name="timeout">Command timeout.</param>
    public OdbcDataSource(string connectionString, string sql, int timeout)
      : base(System.Data.Odbc.OdbcFactory.Instance, DataSourceName)
    {
      ConnectionString = connectionString;
      SQL = sql;
      CommandTimeout = timeout;
      CredentialsMode = CredentialsMode.Auto;
    }
    internal OdbcDataSource(IDbCommand cmd)
      : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
    {
      if (!(cmd is System.Data.Odbc.OdbcCommand))
        throw new ArgumentException("cmd");
    }
    /// <summary>
    /// Gets the name of the data provider.
    /// </summary>
    public override string ProviderName
    {
      get { return "ODBC"; }
    }

    /// <summary>
    /// Sets the credentials.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    /// <returns></returns>
    public override string SetCredentials(string userName, string password)
    {
      // ODBC always writes Uid and Pwd whenever either value is non-whitespace, even if one of
      // them is empty.
      if (NeedsToSetCredentials(userName, password))
      {
        var connBuilder = Factory.CreateConnectionStringBuilder();
        connBuilder.ConnectionString = ConnectionString;
        connBuilder["Uid"] = userName;
        connBuilder["Pwd"] = password;
        return connBuilder.ConnectionString;
      }
      return ConnectionString;
    }

    internal override bool NeedsToSetCredentials()
    {
      DbConnectionStringBuilder builder;
      try
      {
        builder = Factory.CreateConnectionStringBuilder();
        builder.ConnectionString = ConnectionString ?? string.Empty;
      }
      catch
      {
        return false;
      }

      // for an empty connection string no need to set credentials
      if (string.IsNullOrEmpty(builder.ConnectionString))
        return false;

      // Prompts when Uid or Pwd is missing or blank.
      return CheckIfNoCredentials(builder, new[] { "Uid" }, new[] { "Pwd" });
    }

    /// <summary>
    /// Handles conversion of Connection string
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override string OnConnectionStringChanging(string value)
    {
      //Failed attempt empty,null connection strings .If connection string contains just 'whiteSpace',supports moving  ahead
      if (string.IsNullOrWhiteSpace(value))
        return base.OnConnectionStringChanging(value);

      var connBuilder = Factory.CreateConnectionStringBuilder();
      try
      {
        connBuilder.ConnectionString = value;
      }
      catch (ArgumentException)
      {
        return value;
      }
      return connBuilder.ConnectionString;
    }
  }

  /// <summary>
  /// The SqlDb data source.
  /// Use for connection with .NET Framework SqlClient data provider.
  /// </summary>
  /// <seealso cref="GrapeCity.ActiveReports.Data.DbDataSource" />
  [System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.Internal.SqlDBDataSourceConverter))]
  public sealed class SqlDBDataSource : DbDataSource
  {
    private const string DataSourceName = "SqlDbDataSource";
    /// <summary>
    /// Initializes a new instance of the <see cref="SqlDBDataSource" /> class.
    /// </summary>
    public SqlDBDataSource()
      : this(string.Empty, string.Empty, DefaultTimeout)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlDBDataSource" /> class.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="sql">The SQL.</param>
    /// <param name="timeout">Command timeout.</param>
    public SqlDBDataSource(string connectionString, string sql, int timeout)
      : base(System.Data.SqlClient.SqlClientFactory.Instance, DataSourceName)
    {
      ConnectionString = connectionString;
      CommandText = sql;
      CommandTimeout = timeout;
      CredentialsMode = CredentialsMode.Auto;
    }
    internal SqlDBDataSource(IDbCommand cmd)
      : this(cmd.Connection.ConnectionString, cmd.CommandText, cmd.CommandTimeout)
    {
      if (!(cmd is System.Data.SqlClient.SqlCommand))
        throw new ArgumentException("cmd");
    }
    /// <summary>
    /// Gets the name of the data provider.
    /// </summary>
    public override string ProviderName
    {
      get { return "SQL"; }
    }

    /// <summary>
    /// Sets the credentials.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    /// <returns></returns>
    public override string SetCredentials(string userName, string password)
    {
      // Writes both keys whenever either value is non-whitespace. An empty counterpart therefore
      // overwrites any existing value.
      if (NeedsToSetCredentials(userName, password))
      {
        var connBuilder = Factory.CreateConnectionStringBuilder();
        connBuilder.ConnectionString = ConnectionString;
        connBuilder["User Id"] = userName;
        connBuilder["Password"] = password;
        return connBuilder.ConnectionString;
      }
      return ConnectionString;
    }
    internal override bool NeedsToSetCredentials()
    {
      DbConnectionStringBuilder builder;
      try
      {
        builder = Factory.CreateConnectionStringBuilder();
        builder.ConnectionString = ConnectionString ?? string.Empty;
      }
      catch
      {
        return false;
      }

      // for an empty connection string no need to set credentials
      if (string.IsNullOrEmpty(builder.ConnectionString))
        return false;

      // Reading a missing key through the SqlClient builder yields its default, so an absent
      // Integrated Security setting reaches the same branch as "false".
      var intSecurity = builder["Integrated Security"]?.ToString()?.ToLowerInvariant() ?? string.Empty;
      if (string.IsNullOrEmpty(intSecurity) || intSecurity == "false")
      {
        return CheckIfNoCredentials(builder, new[] { "User Id" }, new[] { "Password" });
      }

      return false;
    }
    /// <summary>
    /// Handles conversion of Connection string
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    protected override string OnConnectionStringChanging(string value)
    {
      //Failed attempt empty,null connection strings .If connection string contains just 'whiteSpace',supports moving  ahead
      if (string.IsNullOrWhiteSpace(value))
        return base.OnConnectionStringChanging(value);

      var connBuilder = Factory.CreateConnectionStringBuilder();
      try
      {
        connBuilder.ConnectionString = value;
      }
      catch (ArgumentException)
      {
        return value;
      }
      return connBuilder.ConnectionString;
    }
  }
}
