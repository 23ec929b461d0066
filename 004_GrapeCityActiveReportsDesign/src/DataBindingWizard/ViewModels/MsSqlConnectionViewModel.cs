/*
 * Collects SQL Server connection settings for the data binding wizard and writes them into a
 * shared connection string builder. Server, database, authentication mode, user and password are
 * edited through properties or filled from report parameters by SelectParameterCommand. Build
 * copies them into the builder, then writes the advanced options, with short names mapped to full
 * keywords by ReplaceAlias. CanGoNext holds the wizard back until the required fields are set, and
 * the static constructor fixes the advanced option names offered to the user.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Viewer.Common;
using Sys = System;
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	//===================================
	// File: MsSqlConnectionViewModel.cs
	//===================================
	internal class MsSqlConnectionViewModel :
		ConnectionViewModel,
		ISupportWindowsAuthentication
	{
		/// <summary>
		/// HidePassword is set with SetProperty rather than SetBuildProperty, and Build never reads
		/// it, so it only affects how the password is shown.
		/// </summary>
		private bool _hidePassword;
		public bool HidePassword { get => _hidePassword; set => SetProperty(() => HidePassword, ref _hidePassword, value); }
		public MsSqlConnectionViewModel(
			DbConnectionStringBuilder connectionStringBuilder,
			Action<Action<ParameterInfo>, string> setParameter,
			Action<ConnectionStringKeysViewModel, string> advancedOptions,
			IEnumerable<ParameterViewModel> parameters)
			: base(connectionStringBuilder, setParameter, advancedOptions, parameters)
		{
			// Commands are created first; the next two assignments make SQL Server authentication
			// with a hidden password the starting state.
			InitCommands();
			IsWindowsAuth = false;
			HidePassword = true;
		}

		private void InitCommands()
		{
			// Команда для выбора аутентификации Windows.
			SelectWindowsAuth = new DelegateCommand(() =>
			{
				IsWindowsAuth = true;
			});
			// Команда для выбора SQL Server Authentication.
			SelectSqlAuth = new DelegateCommand(() =>
			{
				IsWindowsAuth = false;
			});

			// The command parameter names the field to fill. GetOptionName gives the name passed
			// to SelectParameterFn, and the callback writes the chosen parameter's DisplayValue
			// into the matching property; an unlisted value gets an empty name and the callback
			// assigns nothing.
			SelectParameterCommand = new DelegateCommand<MsSqlProperties>(prop =>
			{
				string GetOptionName(MsSqlProperties p) => p switch
				{
					MsSqlProperties.Server => "Server",
					MsSqlProperties.DataBase => "DataBase",
					MsSqlProperties.User => "User",
					MsSqlProperties.Password => "Password",
					_ => string.Empty,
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
						// Password is assigned before HidePassword is cleared because the Password
						// setter sets HidePassword to true; swapping the two lines would leave a
						// parameter-bound password hidden.
						case MsSqlProperties.Password:
							Password = parameter.DisplayValue;
							HidePassword = false;
							break;
					}
				}, GetOptionName(prop));
			});
		}

		public IDelegateCommand SelectWindowsAuth { get; private set; }

		public IDelegateCommand SelectSqlAuth { get; private set; }
		public IDelegateCommand SelectParameterCommand { get; private set; }

		private string _server;
		public string Server
		{
			get => _server;
			set => SetBuildProperty(() => Server, ref _server, value);
		}
		private string _database;
		public string DataBase
		{
			get => _database;
			set => SetBuildProperty(() => DataBase, ref _database, value);
		}
		private bool _isWindowsAuth;
		public bool IsWindowsAuth
		{
			get => _isWindowsAuth;
			set => SetBuildProperty(() => IsWindowsAuth, ref _isWindowsAuth, value);

		}
		private string _user;
		public string User
		{
			get => _user;
			set => SetBuildProperty(() => User, ref _user, value);
		}
		private string _password;
		public string Password
		{
			get => _password;
			// Any direct edit hides the password again, so only the parameter path in InitCommands
			// leaves it visible.
			set
			{
				SetBuildProperty(() => Password, ref _password, value);
				HidePassword = true;
			}
		}

		/// <summary>
		/// Server and database need non-space text; user and password are required only without
		/// Windows authentication. Example: Server "srv", DataBase "db", IsWindowsAuth false, User
		/// "sa", Password "" gives false; setting IsWindowsAuth to true gives true.
		/// </summary>
		public override bool CanGoNext => !String.IsNullOrWhiteSpace(_server) && !String.IsNullOrWhiteSpace(_database) &&
			(_isWindowsAuth || (!string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_password)));

		protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.MSSQLConnectionTitle;

		/// <summary>
		/// Maps a short option name to its full keyword, ignoring case, and returns any other name
		/// unchanged: "timeout" becomes "Connect Timeout", "Encrypt" stays "Encrypt".
		/// </summary>
		protected override string ReplaceAlias(string option) => _aliases.TryGetValue(option, out var actual) ? actual : option;

		/// <summary>
		/// IntegratedSecurity is written on every call. User and password are written only in SQL
		/// authentication mode and, like server and database, only when they hold non-space text.
		/// Advanced options are written last, so one whose key matches a key set above replaces
		/// that value.
		/// </summary>
		protected override void Build()
		{
			Builder["IntegratedSecurity"] = IsWindowsAuth;
			if (!IsWindowsAuth)
			{
				if (!String.IsNullOrWhiteSpace(User))
					Builder["UserID"] = User;
				if (!String.IsNullOrWhiteSpace(Password))
					Builder["Password"] = Password;
			}
			if (!string.IsNullOrWhiteSpace(Server))
				Builder["DataSource"] = Server;
			if (!string.IsNullOrWhiteSpace(DataBase))
				Builder["InitialCatalog"] = DataBase;

			foreach (var item in AdvancedOptions.Keys)
			{
				var key = ReplaceAlias(item.Name);
				Builder[key] = item.Value;
			}
		}

		/// <summary>
		/// Case-insensitive map from alternative option names to the keyword Build writes; two
		/// names can share a target, as "Network" and "Net" both map to "Network Library".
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
			{ "WSID", "Workstation ID" },
		};

		/// <summary>
		/// Built once from the keys of _availableOptions, so every GetAvailableOptions call returns
		/// the same array.
		/// </summary>
		private static readonly string[] _availableOptionsKeys;
		private static readonly Dictionary<string, List<string>> _availableOptions;

		/// <summary>
		/// Runs once before the type is first used. Each option name maps to a list of accepted
		/// values, or to null where none is listed; several lists are shared between entries.
		/// </summary>
		static MsSqlConnectionViewModel()
		{
			var truefalse = new List<string> { "true", "false" };
			var yesno = new List<string> { "true", "false", "yes", "no" };
			var yesno10 = new List<string> { "true", "false", "yes", "no", "1", "0" };
			var networks = new List<string> { "dbnmpntw", "dbmsrpcn", "dbmsadsn", "dbmsgnet", "dbmslpcn", "dbmsspxn", "dbmssocn", "Dbmsvinn" };
			_availableOptions = new Dictionary<string, List<string>>
			{
				{ "App", null },
				{ "Application Name", null },
				{ "ApplicationIntent", new List<string> { "ReadWrite", "ReadOnly" }},
				{ "Asynchronous Processing", yesno },
				{ "Async", yesno },
				{ "AttachDBFilename", null },
				{ "Extended Properties", null },
				{ "Initial File Name", null },
				{ "Authentication", new List<string> { "Active Directory Integrated", "Active Directory Password", "Sql Password" }},
				{ "Column Encryption Setting", new List<string> { "enabled", "disabled", "enabledwithoutkeycreation" }},
				{ "Connect Timeout", null },
				{ "Timeout", null },
				{ "Connection Lifetime", null },
				{ "Load Balance Timeout", null },
				{ "ConnectRetryCount", null },
				{ "ConnectRetryInterval", null },
				{ "Context Connection", truefalse },
				{ "Current Language", null },
				{ "Language", null },
				{ "Encrypt", yesno },
				{ "Enlist", truefalse },
				{ "Failover Partner", null },
				{ "Max Pool Size", null },
				{ "Min Pool Size", null },
				{ "MultipleActiveResultSets", truefalse },
				{ "MultiSubnetFailover", yesno10 },
				{ "Network Library", networks },
				{ "Network", networks },
				{ "Net", networks },
				{ "Packet Size", null },
				{ "Persist Security Info", yesno },
				{ "PersistSecurityInfo", yesno },
				{ "PoolBlockingPeriod", null },
				{ "Pooling", yesno },
				{ "Replication", truefalse },
				{ "Transaction Binding", new List<string> { "Implicit Unbind", "Explicit Unbind" }},
				{ "TransparentNetworkIPResolution", yesno },
				{ "TrustServerCertificate", yesno },
				{ "Type System Version", new List<string> { "SQL Server 2012", "SQL Server 2008", "SQL Server 2005", "Latest" }},
				{ "User Instance", truefalse },
				{ "Workstation ID", null },
				{ "WSID", null },
			};
			_availableOptionsKeys = _availableOptions.Keys.ToArray();
		}

		protected override string[] GetAvailableOptions() => _availableOptionsKeys;
	}
}
