/*
 * Collects MySQL connection settings for the data binding wizard and writes them into a connection
 * string builder created by the supplied provider factory. Server, port, database, user and
 * password are set through properties or from report parameters via SelectParameterCommand. Build
 * copies them under the provider's keywords, then writes each advanced option under its own name.
 * CanGoNext requires all five fields, and the static constructor fixes the advanced option names
 * offered to the user.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    //====================================
    // File: MySqlConnectionViewModel.cs
    //====================================
    internal class MySqlConnectionViewModel : ConnectionViewModel
    {
        #region fields
        private string _server;
        private string _database;
        private string _port;
        private string _user;
        private string _password;
        /// <summary>
        /// These keywords are what Build writes into the builder; parameter selection uses the
        /// names from GetOptionName instead, so user and password are offered as "User" and
        /// "Password" but stored as Uid and Pwd.
        /// </summary>
        private const string UserKey = "Uid";
        private const string PasswordKey = "Pwd";
        private const string DatabaseKey = "Database";
        private const string ServerKey = "Server";
        private const string PortKey = "Port";
        /// <summary>
        /// Serves as the starting port and is also checked in Build, which leaves the port out of
        /// the connection string while it equals this value.
        /// </summary>
        private const string DefaultPort = "3306";

        private static readonly string[] _availableOptions;
        #endregion

        #region properties
        public IDelegateCommand SelectParameterCommand { get; private set; }
        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.MySqlConnectionTitle;
        private bool _hidePassword;
        public bool HidePassword { get => _hidePassword; set => SetProperty(() => HidePassword, ref _hidePassword, value); }
        #endregion

        #region constructors
        static MySqlConnectionViewModel()
        {
            // Names offered in the advanced options dialog. Port is among them, and Build writes
            // advanced options last, so a Port entered there replaces the one from the Port
            // property.
            _availableOptions = new string[]
            {
                PortKey,
                "LoadBalance",
                "Protocol",
                "ConnectionProtocol",
                "PipeName",
                "SslMode",
                "CertificateFile",
                "CertificatePassword",
                "CertificateStoreLocation",
                "CertificateThumbprint",
                "SslCert",
                "SslKey",
                "CACertificateFile",
                "SslCa",
                "TlsVersion",
                "TlsCipherSuites",
                "SslCa",
                "Pooling",
                "ConnectionLifeTime",
                "ConnectionReset",
                "DeferConnectionReset",
                "ConnectionIdleTimeout",
                "MinimumPoolSize",
                "MaximumPoolsize",
                "DnsCheckInterval",
                "AllowLoadLocalInfile",
                "AllowPublicKeyRetrieval",
                "AllowUserVariables",
                "AllowZeroDateTime",
                "ApplicationName",
                "AutoEnlist",
                "CancellationTimeout",
                "CharacterSet",
                "ConnectionTimeout",
                "ConvertZeroDateTime",
                "DateTimeKind",
                "DefaultCommandTimeout",
                "GuidFormat",
                "IgnoreCommandTransaction",
                "IgnorePrepare",
                "InteractiveSession",
                "Keepalive",
                "NoBackslashEscapes",
                "PersistSecurityInfo",
                "Pipelining",
                "ServerRedirectionMode",
                "ServerRsaPublicKeyFile",
                "ServerSPN",
                "TreatTinyAsBoolean",
                "UseAffectedRows",
                "UseCompression",
                "UseXaTransactions",
            };
        }

        /// <summary>
        /// The builder passed to the base class comes from the factory, so the keywords Build
        /// writes are interpreted by that provider's builder. Commands are created first, then the
        /// port defaults to 3306 and the password starts hidden.
        /// </summary>
        public MySqlConnectionViewModel(
            Action<Action<ParameterInfo>, string> selectParameterFn,
            Action<ConnectionStringKeysViewModel, string> advancedOptions,
            DbProviderFactory factory,
            IEnumerable<ParameterViewModel> parameters)
            : base(factory.CreateConnectionStringBuilder(), selectParameterFn, advancedOptions, parameters)
        {
            InitCommands();
            Port = DefaultPort;
            HidePassword = true;
        }
        #endregion

        #region methods
        private void InitCommands()
        {
            // The command parameter says which field to fill. The callback given to
            // SelectParameterFn copies the chosen parameter's DisplayValue into that property; a
            // value outside the listed cases gets an empty name and changes nothing.
            SelectParameterCommand = new DelegateCommand<MySqlProperties>(prop =>
            {
                string GetOptionName(MySqlProperties p) => p switch
                {
                    MySqlProperties.Server => ServerKey,
                    MySqlProperties.DataBase => "DataBase",
                    MySqlProperties.Port => PortKey,
                    MySqlProperties.User => "User",
                    MySqlProperties.Password => "Password",
                    _ => string.Empty,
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
                        // Password is set before HidePassword is cleared because the Password
                        // setter hides it again; this order leaves a parameter-bound password
                        // visible.
                        case MySqlProperties.Password:
                            Password = parameter.DisplayValue;
                            HidePassword = false;
                            break;
                    }
                }, GetOptionName(prop));
            });
        }
        #endregion

        #region public properties
        public string Server
        {
            get => _server;
            set => SetBuildProperty(() => Server, ref _server, value);
        }
        public string Port
        {
            get => _port;
            set => SetBuildProperty(() => Port, ref _port, value);
        }
        public string Database
        {
            get => _database;
            set => SetBuildProperty(() => Database, ref _database, value);
        }
        public string User
        {
            get => _user;
            set => SetBuildProperty(() => User, ref _user, value);
        }
        public string Password
        {
            get => _password;
            // Every direct edit hides the password again; only the parameter path in InitCommands
            // shows it.
            set
            {
                SetBuildProperty(() => Password, ref _password, value);
                HidePassword = true;
            }
        }

        /// <summary>
        /// All five fields are required. Server and database must hold non-space text, and port,
        /// user and password must be non-empty. Example: the default port "3306" with server,
        /// database and user set but an empty password gives false.
        /// </summary>
        public override bool CanGoNext => !string.IsNullOrWhiteSpace(_server)
            && !string.IsNullOrEmpty(_port)
            && !string.IsNullOrWhiteSpace(_database)
            && !string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_password);
        #endregion

        #region override methods
        /// <summary>
        /// Server, database, user and password are written on every call, even when empty. Port is
        /// written only when it is non-empty and not the default: "3306" is left out, "3307" is
        /// written. Advanced options follow under their names as entered, with no alias mapping.
        /// </summary>
        protected override void Build()
        {
            Builder[ServerKey] = Server;
            if (!string.IsNullOrEmpty(Port) && Port != DefaultPort)
                Builder[PortKey] = Port;
            Builder[DatabaseKey] = Database;
            Builder[UserKey] = User;
            Builder[PasswordKey] = Password;

            foreach (var option in AdvancedOptions.Keys)
            {
                Builder[option.Name] = option.Value;
            }
        }

        protected override string[] GetAvailableOptions() => _availableOptions;
        #endregion
        /// <summary>
        /// Identifies the field SelectParameterCommand fills; each member matches one property and
        /// one name in GetOptionName.
        /// </summary>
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
