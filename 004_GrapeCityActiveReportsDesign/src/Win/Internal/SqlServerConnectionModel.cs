/*
 * Backs the SQL Server connection page of the data binding wizard, which has two authentication
 * modes. With Windows authentication only server and database are required and no credentials are
 * written; with SQL authentication user and password are required too. Build turns the fields into
 * builder entries, then adds the advanced options after mapping alternative option names to one
 * name through the alias table. The caller passes the builder in instead of the model creating it
 * from a provider factory, and the same password-hiding rules as in the other connection models
 * apply.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IConnectionStringModel = ICredentialsOptions;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
    using GrapeCity.Viewer.Common;
    internal class SqlServerConnectionModel : ConnectionStringModelBase, IConnectionStringModel
    {
        private string? _server;
        private string? _database;
        private bool _isWindowsAuth;
        private string? _user;
        private string? _password;

        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.MSSQLConnectionTitle;

        /// <summary>
        /// Filled by the static constructor from the keys of the option table, and returned by
        /// GetAvailableOptions.
        /// </summary>
        private static readonly string[] _availableOptionsKeys;

        /// <summary>
        /// Advanced option names, each paired with a list of values or with null where no list is
        /// given. Several entries are alternative names for the same setting, which the alias table
        /// resolves when Build runs.
        /// </summary>
        private static readonly Dictionary<string, List<string>?> _availableOptions = new()
        {
            { "App", null },
            { "Application Name", null },
            { "ApplicationIntent", new() { "ReadWrite", "ReadOnly" } },
            { "Asynchronous Processing", new() { "true", "false", "yes", "no" } },
            { "Async", new() { "true", "false", "yes", "no" } },
            { "AttachDBFilename", null },
            { "Extended Properties", null },
            { "Initial File Name", null },
            { "Authentication", new() { "Active Directory Integrated", "Active Directory Password", "Sql Password" } },
            { "Column Encryption Setting", new() { "enabled", "disabled", "enabledwithoutkeycreation" } },
            { "Connect Timeout", null },
            { "Timeout", null },
            { "Connection Lifetime", null },
            { "Load Balance Timeout", null },
            { "ConnectRetryCount", null },
            { "ConnectRetryInterval", null },
            { "Context Connection", new() { "true", "false" } },
            { "Current Language", null },
            { "Language", null },
            { "Encrypt", new() { "true", "false", "yes", "no" } },
            { "Enlist", new() { "true", "false" } },
            { "Failover Partner", null },
            { "Max Pool Size", null },
            { "Min Pool Size", null },
            { "MultipleActiveResultSets", new() { "true", "false" } },
            { "MultiSubnetFailover", new() { "true", "false", "yes", "no", "1", "0" } },
            { "Network Library", new() { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn" } },
            { "Network", new() { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn" } },
            { "Net", new() { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn" } },
            { "Packet Size", null },
            { "Persist Security Info", new() { "true", "false", "yes", "no" } },
            { "PersistSecurityInfo", new() { "true", "false", "yes", "no" } },
            { "PoolBlockingPeriod", null },
            { "Pooling", new() { "true", "false", "yes", "no" } },
            { "Replication", new() { "true", "false" } },
            { "Transaction Binding", new() { "Implicit Unbind", "Explicit Unbind" } },
            { "TransparentNetworkIPResolution", new() { "true", "false", "yes", "no" } },
            { "TrustServerCertificate", new() { "true", "false", "yes", "no" } },
            { "Type System Version", new() { "SQL Server 2012", "SQL Server 2008", "SQL Server 2005", "Latest" } },
            { "User Instance", new() { "true", "false" } },
            { "Workstation ID", null },
            { "WSID", null },
        };

        private bool _hidePassword;
        public bool HidePassword { get => _hidePassword; set => SetProperty(() => HidePassword, ref _hidePassword, value); }

        /// <summary>
        /// Static field initializers run before this body, so the option table is already filled
        /// when its keys are copied.
        /// </summary>
        static SqlServerConnectionModel()
        {
            _availableOptionsKeys = _availableOptions.Keys.ToArray();
        }

        /// <summary>
        /// Maps alternative option names to one name, ignoring case: for example an option picked
        /// as "timeout" or "ConnectionTimeout" is written as "Connect Timeout". Names not listed
        /// pass through ReplaceAlias unchanged.
        /// </summary>
        private readonly Dictionary<string, string> _aliases = new(StringComparer.OrdinalIgnoreCase)
        {
            { "App", "Application Name" },
            { "Async", "Asynchronous Processing" },
            { "ExtendedProperties", "AttachDbFilename" },
            { "InitialFileName", "AttachDbFilename" },
            { "ConnectionTimeout", "Connect Timeout" },
            { "Timeout", "Connect Timeout" },
            { "ConnectionLifetime", "Load Balance Timeout" },
            { "Language", "Current Language" },
            { "Network", "Network Library" },
            { "Net", "Network Library" },
            { "WSID", "Workstation ID" },
        };

        /// <summary>
        /// SQL authentication is the starting mode, so at first CanGoNext also requires a user and
        /// a password.
        /// </summary>
        public SqlServerConnectionModel(DbConnectionStringBuilder connectionStringBuilder, Action<Action<ParameterInfo2>, string> setParameter, Action<AdvancedOptionsModel, string?> advancedOptions, IEnumerable<ParameterItem>? parameters)
            : base(connectionStringBuilder, setParameter, advancedOptions, parameters)
        {
            InitCommands();

            IsWindowsAuth = false;

            HidePassword = true;
        }

        private void InitCommands()
        {
            // The two commands only flip IsWindowsAuth, which changes both what CanGoNext requires
            // and what Build writes.
            SelectWindowsAuth = new DelegateCommand(() => IsWindowsAuth = true);
            SelectSqlAuth = new DelegateCommand(() => IsWindowsAuth = false);
            SelectParameterCommand = new DelegateCommand<MsSqlProperties>(prop =>
            {
                // Label handed to SelectParameterFn; the authentication mode has no parameter
                // path, and an unknown enum value gives an empty label and a callback that changes
                // nothing.
                var name = prop switch
                {
                    MsSqlProperties.Server => nameof(Server),
                    MsSqlProperties.DataBase => nameof(DataBase),
                    MsSqlProperties.User => nameof(User),
                    MsSqlProperties.Password => nameof(Password),
                    _ => string.Empty
                };
                SelectParameterFn(parameter =>
                {
                    switch (prop)
                    {
                        case MsSqlProperties.Server:
                            Server = parameter.DisplayValue;
                            break;
                        case MsSqlProperties.DataBase:
                            DataBase = parameter.DisplayValue;
                            break;
                        case MsSqlProperties.User:
                            User = parameter.DisplayValue;
                            break;
                        case MsSqlProperties.Password:
                            Password = parameter.DisplayValue;
                            // Must come after the Password assignment, whose setter has just set
                            // HidePassword to true.
                            HidePassword = false;
                            break;
                    }
                }, name);
            });
        }

        public IDelegateCommand SelectWindowsAuth { get; private set; } = null!;
        public IDelegateCommand SelectSqlAuth { get; private set; } = null!;
        public IDelegateCommand SelectParameterCommand { get; private set; } = null!;

        public string? Server { get => _server; set => SetBuildProperty(() => Server, ref _server, value); }
        public string? DataBase { get => _database; set => SetBuildProperty(() => DataBase, ref _database, value); }
        public bool IsWindowsAuth { get => _isWindowsAuth; set => SetBuildProperty(() => IsWindowsAuth, ref _isWindowsAuth, value); }
        public string? User { get => _user; set => SetBuildProperty(() => User, ref _user, value); }
        public string? Password
        {
            get => _password;
            set
            {
                SetBuildProperty(() => Password, ref _password, value);
                // Every other password change hides the text again.
                HidePassword = true;
            }
        }

        /// <summary>
        /// Example: Windows authentication with server "srv" and database "db" passes with no user.
        /// SQL authentication also needs a non-empty user and password, and whitespace is accepted
        /// there, unlike for server and database.
        /// </summary>
        public override bool CanGoNext =>
            !string.IsNullOrWhiteSpace(_server)
            && !string.IsNullOrWhiteSpace(_database)
            && (_isWindowsAuth || !string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_password));

        protected override string ReplaceAlias(string option)
        {
            // The lookup ignores case through the comparer given to the alias table.
            if (!_aliases.TryGetValue(option, out string? result))
                return option;

            return result;
        }

        protected override void Build()
        {
            // The mode is always written; under Windows authentication this method writes no user
            // or password.
            Builder["IntegratedSecurity"] = IsWindowsAuth;
            if (!IsWindowsAuth)
            {
                // Blank values are skipped instead of being written as empty entries.
                if (!string.IsNullOrWhiteSpace(User))
                {
                    Builder["UserID"] = User;
                }
                if (!string.IsNullOrWhiteSpace(Password))
                {
                    Builder["Password"] = Password;
                }
            }

            if (!string.IsNullOrWhiteSpace(Server))
            {
                Builder["DataSource"] = Server;
            }

            if (!string.IsNullOrWhiteSpace(DataBase))
            {
                Builder["InitialCatalog"] = DataBase;
            }

            // Each advanced option name goes through ReplaceAlias first, so two aliases of one
            // setting end up on the same builder key, and the later one wins.
            foreach (var option in AdvancedOptions.Keys)
            {
                var name = ReplaceAlias(option.Name);
                Builder[name] = option.Value;
            }
        }

        protected override string[] GetAvailableOptions() => _availableOptionsKeys;
    }
}
