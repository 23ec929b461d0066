/*
 * Backs the PostgreSQL connection page of the data binding wizard in the same way as its MySQL
 * counterpart. It offers five bindable fields for host, port, database, user and password, a
 * CanGoNext check that all of them are filled, and a Build step that writes them plus any advanced
 * options into the provider's connection string builder. Fields can also be filled from report
 * parameters through SelectParameterCommand. HidePassword follows the same rules: it is on by
 * default, off after a parameter supplies the password, and on again after any other password
 * change.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.Viewer.Common;
    /// <summary>
    /// ViewModel for the wizard page with PostgreSQL connection settings.
    /// </summary>
    internal class PostgreSqlConnectionModel : ConnectionStringModelBase
    {
        private string? _server;
        private string? _port;
        private string? _user;
        private string? _password;
        private string? _database;

        /// <summary>
        /// Builder keys used by Build; the server value goes under Host rather than a Server key.
        /// </summary>
        private const string UserKey = "Username";
        private const string PasswordKey = "Password";
        private const string DatabaseKey = "Database";
        private const string PortKey = "Port";
        private const string HostKey = "Host";
        private const string _defaultPort = "5432";

        /// <summary>
        /// Advanced option names offered through GetAvailableOptions; picked options are copied
        /// into the builder under these names, including the ones that contain spaces.
        /// </summary>
        private static readonly string[] _availableOptions = new[]
        {
            "ConnectionLifetime", "Timeout", "CommandTimeout", "Protocol", "SSL", "SslMode", "Minimum Pool Size", "Maximum Pool Size",
            "Pooling"
        };

        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.PostgreSQLConnectionTitle;

        private bool _hidePassword;
        /// <summary>
        /// Gets or sets a value defining whether the password string is hidden or not.
        /// </summary>
        public bool HidePassword { get => _hidePassword; set => SetProperty(ref _hidePassword, value); }

        /// <inheritdoc/>
        public PostgreSqlConnectionModel(Action<Action<ParameterInfo2>, string> selectParameterFn, Action<AdvancedOptionsModel, string?> advancedOptions, DbProviderFactory factory, IEnumerable<ParameterItem>? parameters)
            : base(factory.CreateConnectionStringBuilder(), selectParameterFn, advancedOptions, parameters)
        {
            // Commands are built before the default port is assigned, so a fresh page has Port
            // 5432 and only server, database, user and password are left for CanGoNext to require.
            InitCommands();
            Port = _defaultPort;

            HidePassword = true;
        }

        private void InitCommands()
        {
            SelectParameterCommand = new DelegateCommand<PgSqlProperties>(prop =>
            {
                // Label passed to SelectParameterFn alongside the callback; an unknown enum value
                // yields an empty label, and the callback then leaves every field unchanged.
                var name = prop switch
                {
                    PgSqlProperties.Server => nameof(Server),
                    PgSqlProperties.DataBase => "DataBase",
                    PgSqlProperties.User => nameof(User),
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
                        case PgSqlProperties.Password:
                            Password = parameter.DisplayValue;
                            // Set after Password because the Password setter has just forced
                            // HidePassword to true.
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
                // Any password change hides the text again, except the parameter path, which
                // overrides this right after.
                HidePassword = true;
            }
        }

        /// <inheritdoc/>
        public override bool CanGoNext =>
            !string.IsNullOrWhiteSpace(_server)
            && !string.IsNullOrEmpty(_port)
            && !string.IsNullOrWhiteSpace(_database)
            && !string.IsNullOrEmpty(_user)
            && !string.IsNullOrEmpty(_password);

        /// <inheritdoc/>
        protected override void Build()
        {
            // Server is written even when null or empty; CanGoNext is what keeps the wizard from
            // moving on without it.
            Builder[HostKey] = Server;
            // Unlike the MySQL model, the default port is written too: a Port of "5432" still sets
            // the Port key, and only an empty Port leaves it out.
            if (!string.IsNullOrEmpty(Port))
            {
                Builder[PortKey] = Port;
            }

            Builder[DatabaseKey] = Database;
            Builder[UserKey] = User;
            Builder[PasswordKey] = Password;
            // Advanced options come last and overwrite any key set above that has the same name.
            foreach (var option in AdvancedOptions.Keys)
            {
                Builder[option.Name] = option.Value;
            }
        }

        protected override string[] GetAvailableOptions() => _availableOptions;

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
