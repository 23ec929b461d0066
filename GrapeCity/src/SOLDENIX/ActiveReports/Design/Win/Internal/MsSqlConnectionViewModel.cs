/*
 * Holds the fields of a SQL Server connection form (server, database, authentication mode, user
 * and password) and turns them into keys of the SqlConnectionStringBuilder handed to the base
 * class. Every connection property is assigned through the base class's SetBuildProperty. Build
 * writes the fields and then each advanced option into Builder, with option names first mapped
 * through ReplaceAlias. Commands switch the authentication mode or link a field to a report
 * parameter through the supplied callback, which writes the parameter's display value back into
 * the chosen property. CanGoNext reports whether the required fields are filled in.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// ViewModel for the <see cref="SqlConnectionStringBuilder"/>.
    /// </summary>
    internal class MsSqlConnectionViewModel : ConnectionModelBase, ICredentialsOptions
    {
        /// <summary>
        /// Backing fields for the connection properties; CanGoNext reads these directly rather than
        /// through the properties.
        /// </summary>
        private string _server;
        private string _database;
        private bool _isWindowsAuth;
        private string _user;
        private string _password;

        /// <summary>
        /// Filled once by the static constructor and handed out as the same array instance on every
        /// GetAvailableOptions call.
        /// </summary>
        private static readonly string[] _availableOptionsKeys;
        /// <summary>
        /// Maps each suggested keyword to its suggested values, or to null where the value is free
        /// text; both alias and canonical spellings are listed as separate keys. Within this class
        /// only its keys are read.
        /// </summary>
        private static readonly Dictionary<string, List<string>> _availableOptions = new Dictionary<string, List<string>>
        {
            {"App", null },
            {"Application Name", null },
            { "ApplicationIntent", new List<string> { "ReadWrite", "ReadOnly"} },
            { "Asynchronous Processing", new List<string> { "true", "false", "yes", "no"} },
            { "Async", new List<string> { "true", "false", "yes", "no"} },
            { "AttachDBFilename", null },
            { "Extended Properties", null },
            { "Initial File Name", null },
            { "Authentication", new List<string> { "Active Directory Integrated", "Active Directory Password", "Sql Password"} },
            { "Column Encryption Setting", new List<string> { "enabled", "disabled", "enabledwithoutkeycreation"} },
            { "Connect Timeout", null },
            { "Timeout", null },
            { "Connection Lifetime", null },
            { "Load Balance Timeout", null },
            { "ConnectRetryCount", null },
            { "ConnectRetryInterval", null },
            { "Context Connection", new List<string> { "true", "false"} },
            { "Current Language", null },
            { "Language", null },
            { "Encrypt", new List<string> { "true", "false", "yes", "no"} },
            { "Enlist", new List<string> { "true", "false"} },
            { "Failover Partner", null },
            { "Max Pool Size", null },
            { "Min Pool Size", null },
            { "MultipleActiveResultSets", new List<string> { "true", "false"} },
            { "MultiSubnetFailover", new List<string> { "true", "false", "yes", "no", "1", "0"} },
            { "Network Library", new List<string> { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn"} },
            { "Network", new List<string> { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn"} },
            { "Net", new List<string> { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn"} },
            { "Packet Size", null },
            { "Persist Security Info", new List<string> { "true", "false", "yes", "no"} },
            { "PersistSecurityInfo", new List<string> { "true", "false", "yes", "no"} },
            { "PoolBlockingPeriod", null },
            { "Pooling", new List<string> { "true", "false", "yes", "no"} },
            { "Replication", new List<string> { "true", "false"} },
            { "Transaction Binding", new List<string> { "Implicit Unbind", "Explicit Unbind" } },
            { "TransparentNetworkIPResolution", new List<string> { "true", "false", "yes", "no"} },
            { "TrustServerCertificate", new List<string> { "true", "false", "yes", "no"} },
            { "Type System Version", new List<string> { "SQL Server 2012", "SQL Server 2008", "SQL Server 2005", "Latest"} },
            { "User Instance", new List<string> { "true", "false"} },
            { "Workstation ID", null },
            { "WSID", null }
        };

        /// <summary>
        /// Static field initializers run before this body, so _availableOptions is already
        /// populated when its keys are copied.
        /// </summary>
        static MsSqlConnectionViewModel()
        {
            // Snapshots the key names into an array so each suggestion request does not rebuild
            // the list.
            _availableOptionsKeys = _availableOptions.Keys.ToArray();
        }

        /// <summary>
        /// The aliases for available options
        /// </summary>
        private readonly Dictionary<string, string> _aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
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
            { "WSID", "Workstation ID" }
        };

        /// <summary>
        /// Title of the advanced dialog.
        /// </summary>
        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.MSSQLConnectionTitle;

        #region Properties
        /// <summary>
        /// Gets command that selects Windows authentication
        /// </summary>
        public IDelegateCommand SelectWindowsAuth
        {
            // Assigned only by InitCommands, which the constructor calls.
            get;
            private set;
        }

        /// <summary>
        /// Gets command that selects MS Sql authentication
        /// </summary>
        public IDelegateCommand SelectSqlAuth
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command that selects parameter
        /// </summary>
        public IDelegateCommand SelectParameterCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The property Server is used to access the name of the server.
        /// </summary>
        public string Server
        {
            get { return _server; }
            set
            {
                // Each connection field goes through SetBuildProperty rather than plain
                // SetProperty, unlike HidePassword.
                SetBuildProperty(() => Server, ref _server, value);
            }
        }

        /// <summary>
        /// The property DataBase is used to access the name of the database.
        /// </summary>
        public string DataBase
        {
            get { return _database; }
            set
            {
                SetBuildProperty(() => DataBase, ref _database, value);
            }
        }

        /// <summary>
        /// The property IsWindowsAuth is used to access the type of authorization, true - Windows, false - MSSQL.
        /// </summary>
        public bool IsWindowsAuth
        {
            get { return _isWindowsAuth; }
            set
            {
                SetBuildProperty(() => IsWindowsAuth, ref _isWindowsAuth, value);
            }
        }

        /// <summary>
        /// The property User is used to access the name of the user.
        /// </summary>
        public string User
        {
            get { return _user; }
            set
            {
                SetBuildProperty(() => User, ref _user, value);
            }
        }

        /// <summary>
        /// The property Password is used to access the value of the password.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                SetBuildProperty(() => Password, ref _password, value);
                // Any new password, typed or linked, is masked again; the parameter path then
                // unmasks it after this setter has run.
                HidePassword = true;
            }
        }

        private bool _hidePassword;

        public bool HidePassword
        {
            get => _hidePassword;
            set => SetProperty(() => HidePassword, ref _hidePassword, value);
        }

        #endregion

        #region Constructor
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="selectParameterFn">Link parameter. First parameter returns selected parameter, second - initial parameter name</param>
        /// <param name="errorHandler">Handles errors.</param>
        /// <param name="editingProviders">List of not system data providers list who will be shown in combobox in connection strings window.
        ///  It can be empty.</param>
        public MsSqlConnectionViewModel(Action<Action<ParameterInfo2>, string> selectParameterFn, Action<ConnectionKeyEditor, string> errorHandler, IEnumerable<ParameterViewModel2> editingProviders) 
            : base(new SqlConnectionStringBuilder(), selectParameterFn, errorHandler, editingProviders)
        {
            InitCommands();
            // Starts in SQL authentication mode, so CanGoNext requires a user and a password until
            // Windows authentication is chosen.
            IsWindowsAuth = false;
            
            HidePassword = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Init commands
        /// </summary>
        private void InitCommands()
        {
            // Both authentication commands only flip IsWindowsAuth; neither one clears the user or
            // the password.
            SelectWindowsAuth = new DelegateCommand(() =>
            {
                IsWindowsAuth = true;
            });

            SelectSqlAuth = new DelegateCommand(() =>
            {
                IsWindowsAuth = false;
            });

            // The enum argument picks the target property, and its name is passed as the initial
            // parameter name. When the callback fires, the parameter's DisplayValue replaces that
            // property. An enum value not listed below passes an empty name and changes nothing.
            SelectParameterCommand = new DelegateCommand<MsSqlProperties>(prop =>
            {
                var name = GetPropertyName(prop);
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
                            // Must come after the Password assignment, whose setter sets
                            // HidePassword to true; this line leaves the linked value shown in
                            // clear text.
                            HidePassword = false;
                            break;
                        default:
                            break;
                    }
                }, name);
            });
        }

        /// <summary>
        /// Возвращает название свойства на основе переданного enum <see cref="MsSqlProperties"/>
        /// </summary>
        private string GetPropertyName(MsSqlProperties prop)
        {
            // Returns the enum member's own spelling, so DataBase yields "DataBase", not
            // "Database"; any other value yields an empty string.
            switch (prop)
            {
                case MsSqlProperties.Server:
                    return nameof(MsSqlProperties.Server);
                case MsSqlProperties.DataBase:
                    return nameof(MsSqlProperties.DataBase);
                case MsSqlProperties.User:
                    return nameof(MsSqlProperties.User);
                case MsSqlProperties.Password:
                    return nameof(MsSqlProperties.Password);
                default:
                    return string.Empty;
            }

        }
        #endregion

        #region ConnectionStringViewModelBase Members/Overrides

        /// <summary>
        /// Checks that everything you need is completed.
        /// </summary>
        /// <returns>Result of checking.</returns>
        public override bool CanGoNext
        {
            get
            {
                // Server and database must contain non-whitespace text, whereas user and password
                // below only need to be non-empty.
                if (string.IsNullOrWhiteSpace(_server))
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(_database))
                {
                    return false;
                }

                // The credentials are checked only under SQL authentication. For example, server
                // "srv" and database "db" with user "sa" and an empty password give false, but
                // with IsWindowsAuth true the same values give true.
                if (!_isWindowsAuth && (string.IsNullOrEmpty(_user) || string.IsNullOrEmpty(_password)))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns known alias
        /// </summary>
        /// <param name="a">Initial name</param>
        /// <returns>Canonical name</returns>
        protected override string ReplaceAlias(string a)
        {
            // The lookup ignores case, so "ASYNC" maps to "Asynchronous Processing"; an unknown
            // name is returned unchanged, and a null name makes TryGetValue throw.
            if (_aliases.TryGetValue(a, out string alias))
            {
                return alias;
            }
            return a;
        }

        /// <summary>
        /// Form connection string.
        /// </summary>
        protected override void Build()
        {
            // Written on every build, true or false, before the credentials are considered.
            Builder["IntegratedSecurity"] = IsWindowsAuth;

            if (!IsWindowsAuth)
            {
                // The user and password are written only under SQL authentication and only when
                // they contain non-whitespace text.
                if (!string.IsNullOrWhiteSpace(User))
                {
                    Builder["UserID"] = User;
                }

                if (!string.IsNullOrWhiteSpace(Password))
                {
                    Builder["Password"] = Password;
                }
            }

            // Server and database are written only when they contain non-whitespace text.
            if (!string.IsNullOrWhiteSpace(Server))
            {
                Builder["DataSource"] = Server;
            }

            if (!string.IsNullOrWhiteSpace(DataBase))
            {
                Builder["InitialCatalog"] = DataBase;
            }

            // Advanced options are applied after the form fields, so an option written to a key
            // the form also sets replaces the form's value. For example, an option named "Timeout"
            // with value 30 is written as Builder["Connect Timeout"] = 30.
            foreach (var ao in AdvancedOptions.Keys)
            {
                var availableName = ReplaceAlias(ao.Name);
                Builder[availableName] = ao.Value;
            }
        }

        /// <summary>
        /// Returns list of options that can show as combobox suggestion
        /// </summary>
        /// <returns>List of names</returns>
        protected override string[] GetAvailableOptions()
        {
            // Returns the shared static array, so a caller that modifies it changes the
            // suggestions for every instance.
            return _availableOptionsKeys;
        }
        #endregion
    }
}
