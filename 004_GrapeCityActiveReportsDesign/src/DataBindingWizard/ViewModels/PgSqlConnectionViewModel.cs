/*
 * Collects PostgreSQL connection settings for the data binding wizard and writes them into a
 * connection string builder made by the supplied provider factory. The user edits server, port,
 * database, user and password directly or binds them to report parameters through
 * SelectParameterCommand. Build writes them under PostgreSQL keywords and then writes each
 * advanced option by name. CanGoNext keeps the wizard from advancing until all five fields are
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class PgSqlConnectionViewModel : ConnectionViewModel
    {
        #region fields
        private string _server;
        private string _port;
        private string _user;
        private string _password;
        private string _database;
        /// <summary>
        /// These are the keywords Build writes. The server is stored under Host and the user under
        /// Username, while parameter selection offers them as "Server" and "User".
        /// </summary>
        private const string UserKey = "Username";
        private const string PasswordKey = "Password";
        private const string DatabaseKey = "Database";
        private const string PortKey = "Port";
        private const string HostKey = "Host";
        private const string _defaultPort = "5432";

        private static readonly string[] _availableOptions;

        #endregion

        #region properties
        private bool _hidePassword;

        /// <summary>
        /// Only controls whether the password is shown; Build never reads it.
        /// </summary>
        public bool HidePassword
        {
            get => _hidePassword;
            set => SetProperty(ref _hidePassword, value);
        }

        public IDelegateCommand SelectParameterCommand { get; private set; }
        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.PostgreSQLConnectionTitle;
        #endregion

        #region constructors
        static PgSqlConnectionViewModel()
        {
            _availableOptions = new string[]
            {
                "ConnectionLifetime",
                "Timeout",
                "CommandTimeout",
                "Protocol",
                "SSL",
                "SslMode",
                "Minimum Pool Size",
                "Maximum Pool Size",
                "Pooling",
            };
        }

        /// <summary>
        /// Commands are created first, then the port starts at 5432 and the password starts hidden.
        /// </summary>
        public PgSqlConnectionViewModel(
            Action<Action<ParameterInfo>, string> selectParameterFn,
            Action<ConnectionStringKeysViewModel, string> advancedOptions,
            DbProviderFactory factory,
            IEnumerable<ParameterViewModel> parameters)
            : base(factory.CreateConnectionStringBuilder(), selectParameterFn, advancedOptions, parameters)
        {
            InitCommands();
            Port = _defaultPort;
            HidePassword = true;
        }
        #endregion

        #region methods
        private void InitCommands()
        {
            // The command parameter picks the field. The callback passed to SelectParameterFn
            // writes the chosen parameter's DisplayValue there; a value not listed gets an empty
            // name and no assignment.
            SelectParameterCommand = new DelegateCommand<PgSqlProperties>(prop =>
            {
                string GetOptionName(PgSqlProperties p) => p switch
                {
                    PgSqlProperties.Server => "Server",
                    PgSqlProperties.DataBase => "DataBase",
                    PgSqlProperties.User => "User",
                    PgSqlProperties.Password => PasswordKey,
                    PgSqlProperties.Port => PortKey,
                    _ => string.Empty,
                };

                SelectParameterFn(parameter =>
                {
                    switch (prop)
                    {
                        case PgSqlProperties.Server:
                            Server = parameter.DisplayValue;
                            break;
                        case PgSqlProperties.DataBase:
                            Database = parameter.DisplayValue;
                            break;
                        case PgSqlProperties.User:
                            User = parameter.DisplayValue;
                            break;
                        case PgSqlProperties.Port:
                            Port = parameter.DisplayValue;
                            break;
                        // Order matters: the Password setter hides the password again, so
                        // HidePassword is cleared after it to show a parameter-bound value.
                        case PgSqlProperties.Password:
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
            set
            {
                SetBuildProperty(() => Password, ref _password, value);
                HidePassword = true;
            }
        }

        /// <summary>
        /// Server and database need non-space text; port, user and password need any non-empty
        /// text. Example: port "5432", server "db1", database "sales", user "app" and a null
        /// password gives false.
        /// </summary>
        public override bool CanGoNext => !string.IsNullOrWhiteSpace(_server)
            && !string.IsNullOrEmpty(_port)
            && !string.IsNullOrWhiteSpace(_database)
            && !string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_password);
        #endregion

        #region override methods
        /// <summary>
        /// The port is written whenever it is non-empty, including the default 5432. Server,
        /// database, user and password are written every time, even if empty. Advanced options come
        /// last under their own names, so a matching key would replace a value set above.
        /// </summary>
        protected override void Build()
        {
            Builder[HostKey] = Server;
            if (!string.IsNullOrEmpty(Port))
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
        /// Identifies which field SelectParameterCommand fills.
        /// </summary>
        internal enum PgSqlProperties
        {
            Server,
            DataBase,
            User,
            Password,
            Port
        }
    }
}
