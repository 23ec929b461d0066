/*
 * Backs the MySQL connection page of the data binding wizard. It holds server, port, database,
 * user and password as bindable properties, and CanGoNext reports whether all five are filled.
 * Build writes them, together with any chosen advanced options, into the connection string builder
 * taken from the provider factory. Every field setter goes through SetBuildProperty from the base
 * class. SelectParameterCommand lets a field be filled from a report parameter through the
 * callback given to the constructor, and the password setter and that callback both drive
 * HidePassword, so the order of those assignments matters.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.Viewer.Common;
    internal class MySqlConnectionModel : ConnectionStringModelBase
    {
        private string? _server;
        private string? _database;
        private string? _port;
        private string? _user;
        private string? _password;

        private const string UserKey = "Uid";
        private const string PasswordKey = "Pwd";
        private const string DatabaseKey = "Database";
        private const string ServerKey = "Server";
        private const string PortKey = "Port";
        /// <summary>
        /// Port the constructor starts with; Build leaves the port key out of the connection string
        /// while Port still equals this value.
        /// </summary>
        private const string DefaultPort = "3306";

        /// <summary>
        /// Option names offered on the advanced options page; GetAvailableOptions hands this array
        /// to the base class, and Build copies every picked option into the builder under its own
        /// name.
        /// </summary>
        private static readonly string[] _availableOptions = new[]
        {
            PortKey, "LoadBalance", "Protocol", "ConnectionProtocol", "PipeName", "SslMode", "CertificateFile", "CertificatePassword",
            "CertificateStoreLocation", "CertificateThumbprint", "SslCert", "SslKey", "CACertificateFile", "SslCa", "TlsVersion",
            "TlsCipherSuites", "SslCa", "Pooling", "ConnectionLifeTime", "ConnectionReset", "DeferConnectionReset", "ConnectionIdleTimeout",
            "MinimumPoolSize", "MaximumPoolsize", "DnsCheckInterval", "AllowLoadLocalInfile", "AllowPublicKeyRetrieval", "AllowUserVariables",
            "AllowZeroDateTime", "ApplicationName", "AutoEnlist", "CancellationTimeout", "CharacterSet", "ConnectionTimeout", "ConvertZeroDateTime",
            "DateTimeKind", "DefaultCommandTimeout", "GuidFormat", "IgnoreCommandTransaction", "IgnorePrepare", "InteractiveSession", "Keepalive",
            "NoBackslashEscapes", "PersistSecurityInfo", "Pipelining", "ServerRedirectionMode", "ServerRsaPublicKeyFile", "ServerSPN", "TreatTinyAsBoolean",
            "UseAffectedRows", "UseCompression", "UseXaTransactions",
        };

        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.MySqlConnectionTitle;

        private bool _hidePassword;
        /// <summary>
        /// Starts true; only the parameter callback turns it off, and any later assignment to
        /// Password turns it back on.
        /// </summary>
        public bool HidePassword { get => _hidePassword; set => SetProperty(() => HidePassword, ref _hidePassword, value); }

        /// <summary>
        /// The builder comes from the given factory, so the concrete connection string syntax is
        /// the provider's. The commands are created first, then Port gets its default so a new page
        /// already passes the port check in CanGoNext.
        /// </summary>
        public MySqlConnectionModel(Action<Action<ParameterInfo2>, string> selectParameterFn, Action<AdvancedOptionsModel, string?> advancedOptions, DbProviderFactory factory, IEnumerable<ParameterItem>? parameters)
            : base(factory.CreateConnectionStringBuilder(), selectParameterFn, advancedOptions, parameters)
        {
            InitCommands();

            Port = DefaultPort;

            HidePassword = true;
        }

        private void InitCommands()
        {
            // For each field, the command passes a label for that field and a callback to
            // SelectParameterFn; when the callback is invoked, the chosen parameter's DisplayValue
            // is written into the matching property. An enum value outside the five gives an empty
            // label, and the callback then changes nothing.
            SelectParameterCommand = new DelegateCommand<MySqlProperties>(prop =>
            {
                var name = prop switch
                {
                    MySqlProperties.Server => ServerKey,
                    MySqlProperties.DataBase => "DataBase",
                    MySqlProperties.Port => PortKey,
                    MySqlProperties.User => nameof(User),
                    MySqlProperties.Password => nameof(Password),
                    _ => string.Empty
                };
                SelectParameterFn(parameter =>
                {
                    switch (prop)
                    {
                        case MySqlProperties.Server:
                            Server = parameter.DisplayValue;
                            break;
                        case MySqlProperties.DataBase:
                            Database = parameter.DisplayValue;
                            break;
                        case MySqlProperties.Port:
                            Port = parameter.DisplayValue;
                            break;
                        case MySqlProperties.User:
                            User = parameter.DisplayValue;
                            break;
                        case MySqlProperties.Password:
                            Password = parameter.DisplayValue;
                            // Must follow the Password assignment, since the Password setter has
                            // just forced HidePassword back to true.
                            HidePassword = false;
                            break;
                    }
                }, name);
            });
        }

        public IDelegateCommand SelectParameterCommand { get; private set; } = null!;
        /// <summary>
        /// Gets or sets the server with data for the connection.
        /// </summary>
        public string? Server { get => _server; set => SetBuildProperty(() => Server, ref _server, value); }

        /// <summary>
        /// Gets or sets the server port to connect.
        /// </summary>
        public string? Port { get => _port; set => SetBuildProperty(() => Port, ref _port, value); }

        /// <summary>
        /// Gets or sets the name of the database for the connection.
        /// </summary>
        public string? Database { get => _database; set => SetBuildProperty(() => Database, ref _database, value); }

        /// <summary>
        /// Gets or sets the user for the connection.
        /// </summary>
        public string? User { get => _user; set => SetBuildProperty(() => User, ref _user, value); }

        /// <summary>
        /// Gets or sets the password for the connection.
        /// </summary>
        public string? Password
        {
            get => _password;
            set
            {
                SetBuildProperty(() => Password, ref _password, value);
                // Setting a new password by any path other than a parameter hides it again.
                HidePassword = true;
            }
        }

        /// <inheritdoc/>
        public override bool CanGoNext => !string.IsNullOrWhiteSpace(_server)
            && !string.IsNullOrEmpty(_port) && !string.IsNullOrWhiteSpace(_database)
            && !string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_password);

        /// <inheritdoc/>
        protected override void Build()
        {
            Builder[ServerKey] = Server;
            // For example a Port of "3306" or an empty Port writes no Port key, while "3307" sets
            // the Port key to "3307".
            if (!string.IsNullOrEmpty(Port) && Port != DefaultPort)
            {
                Builder[PortKey] = Port as object;
            }

            Builder[DatabaseKey] = Database;
            Builder[UserKey] = User;
            Builder[PasswordKey] = Password;
            // Advanced options are written last, so one named Port, which the option list allows,
            // overrides the value set above.
            foreach (var option in AdvancedOptions.Keys)
            {
                Builder[option.Name] = option.Value;
            }
        }

        protected override string[] GetAvailableOptions() => _availableOptions;

        internal enum MySqlProperties
        {
            Server,
            DataBase,
            User,
            Password,
            Port
        }
    }
}
