/*
 * Edits the parts of a PostgreSQL connection string (host, port, database, user, password and
 * advanced options) and writes them into a provider-made connection string builder. Each part can
 * be typed by hand or filled from a report parameter picked through SelectParameterCommand, which
 * stores the parameter's display text in the matching property. HidePassword controls masking: a
 * typed password is masked, while one taken from a parameter stays visible. CanGoNext blocks
 * moving on until the required parts are set.
 */
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PostgreSqlConnectionModel : ConnectionModelBase
	{
		private const string UserKey = "Username";
		private const string PasswordKey = "Password";

		private const string DatabaseKey = "Database";
		private const string PortKey = "Port";
		private const string HostKey = "Host";
		private const string _defaultPort = "5432";
		private string _server;
		private string _port;
		private string _user;
		private string _password;
		private string _database;
		/// <summary>
		/// Advanced option names this provider offers to the base model.
		/// </summary>
		private static readonly string[] _availableOptions = new string[]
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

		private bool _hidePassword;

		public bool HidePassword
		{
			get { return _hidePassword; }
			set { SetProperty(ref _hidePassword, value); }
		}

		public IDelegateCommand SelectParameterCommand { get; private set; }

		private void InitCommands()
		{
			// The command argument chooses both the name string handed to the picker and which
			// property the chosen parameter's display text fills.
			SelectParameterCommand = new DelegateCommand<PgSqlProperties>(prop =>
			{
				string key = new Func<PgSqlProperties, string>(by =>
				{
					switch (by)
					{
						case PgSqlProperties.Server:
							return "Server";
						case PgSqlProperties.DataBase:
							return "DataBase";
						case PgSqlProperties.User:
							return "User";
						case PgSqlProperties.Password:
							return PasswordKey;
						case PgSqlProperties.Port:
							return PortKey;
						default:
							// An unlisted value passes an empty name, and the callback below then
							// changes no property.
							return string.Empty;
					}
				}).Invoke(prop);

				SelectParameterFn(cd =>
				{
					switch (prop)
					{
						case PgSqlProperties.Server:
							Server = cd.DisplayValue;
							break;
						case PgSqlProperties.DataBase:
							Database = cd.DisplayValue;
							break;
						case PgSqlProperties.User:
							User = cd.DisplayValue;
							break;
						case PgSqlProperties.Port:
							Port = cd.DisplayValue;
							break;
						case PgSqlProperties.Password:
							// Password must be set before HidePassword is cleared, because the
							// Password setter sets HidePassword back to true.
							Password = cd.DisplayValue;
							HidePassword = false;
							break;
					}
				}, key);
			});
		}

		public string Server
		{
			get { return _server; }
			set { SetBuildProperty(() => Server, ref _server, value); }
		}

		public string Port
		{
			get { return _port; }
			set { SetBuildProperty(() => Port, ref _port, value); }
		}

		public string Database
		{
			get { return _database; }
			set { SetBuildProperty(() => Database, ref _database, value); }
		}

		public string User
		{
			get { return _user; }
			set { SetBuildProperty(() => User, ref _user, value); }
		}


		public string Password
		{
			get { return _password; }
			// Any password change masks the field again.
			set { SetBuildProperty(() => Password, ref _password, value); HidePassword = true; }
		}

		protected override string AdvancedOptionsTitle { get; } = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.PostgreSQLConnectionTitle;

		public PostgreSqlConnectionModel(Action<Action<ParameterInfo2>, string> selectParameterFn, Action<ConnectionKeyEditor, string> advErrorHandlerFn, DbProviderFactory dbProviderFactory, IEnumerable<ParameterViewModel2> inputParameters)
			: base(dbProviderFactory.CreateConnectionStringBuilder(), selectParameterFn, advErrorHandlerFn, inputParameters)
		{
			// Commands are created first, then the default port is applied, so a new connection
			// starts with port 5432 and a masked password.
			InitCommands();

			Port = _defaultPort;

			HidePassword = true;
		}

		/// <summary>
		/// Server and database reject whitespace-only text, while port, user and password reject
		/// only null or empty. For example, a password of a single space passes.
		/// </summary>
		public override bool CanGoNext =>
			!(string.IsNullOrWhiteSpace(_server)
			|| string.IsNullOrEmpty(_port)
			|| string.IsNullOrWhiteSpace(_database)
			|| string.IsNullOrEmpty(_user)
			|| string.IsNullOrEmpty(_password));

		protected override void Build()
		{
			// The Server value is written under the Host key, and User is written under Username.
			Builder[HostKey] = Server;
			// An empty port is left out of the builder rather than written as an empty value.
			if (!string.IsNullOrEmpty(Port))
				Builder[PortKey] = Port;
			Builder[DatabaseKey] = Database;
			Builder[UserKey] = User;
			Builder[PasswordKey] = Password;
			// Advanced options are written last, so one whose name matches a key above replaces
			// that value.
			foreach (var param in AdvancedOptions.Keys)
				Builder[param.Name] = param.Value;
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
