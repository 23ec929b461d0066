using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// ViewModel for MySQL connection string builder.
	/// </summary>
	internal class MySqlConnectionViewModel : ConnectionModelBase
	{
		#region Constants
		/// <summary>
		/// Key names used when writing the connection string through the provider's builder.
		/// </summary>
		private const string UserKey = "Uid";
		private const string PasswordKey = "Pwd";
		private const string DatabaseKey = "Database";
		private const string ServerKey = "Server";
		private const string PortKey = "Port";
		#endregion

		#region Fields
		private string _server;
		private string _database;
		private string _port;
		private string _user;
		private string _password;

		/// <summary>
		/// The default port is preset in the constructor and is left out of the connection string
		/// when unchanged.
		/// </summary>
		private const string DefaultPort = "3306";

		/// <summary>
		/// Suggestions only, passed as is; MySQL options are not alias-mapped before being written.
		/// </summary>
		private static readonly string[] _availableOptions =
		{
			"Port",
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
			"UseXaTransactions"
		};
		#endregion

		#region Properties
		/// <summary>
		/// The property Server is used to access the name of the server.
		/// </summary>
		public string Server
		{
			get { return _server; }
			set { SetBuildProperty(() => Server, ref _server, value); }
		}

		/// <summary>
		/// The property Port is used to access the port number.
		/// </summary>
		public string Port
		{
			get { return _port; }
			set { SetBuildProperty(() => Port, ref _port, value); }
		}

		/// <summary>
		/// The property DataBase is used to access the name of the database.
		/// </summary>
		public string Database
		{
			get { return _database; }
			set { SetBuildProperty(() => Database, ref _database, value); }
		}

		/// <summary>
		/// The property User is used to access the name of the user.
		/// </summary>
		public string User
		{
			get { return _user; }
			set { SetBuildProperty(() => User, ref _user, value); }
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
				// Any new password is masked again; linking a parameter unmasks it afterwards.
				HidePassword = true;
			}
		}

		/// <summary>
		/// Gets command that selects parameter
		/// </summary>
		public IDelegateCommand SelectParameterCommand
		{
			get;
			private set;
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
		/// <param name="onError">Display error.</param>
		/// <param name="mySqlProvider">Data provider to work with MySQL</param>
		public MySqlConnectionViewModel(Action<Action<ParameterInfo2>, string> selectParameterFn, Action<ConnectionKeyEditor, string> onError, System.Data.Common.DbProviderFactory mySqlProvider, IEnumerable<ParameterViewModel2> editingProviders)
			: base(mySqlProvider.CreateConnectionStringBuilder(), selectParameterFn, onError, editingProviders)
		{
			InitCommands();
			// Preset so CanGoNext's port check passes until the user clears the field.
			Port = DefaultPort;

			HidePassword = true;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Init commands
		/// </summary>
		private void InitCommands()
		{
			SelectParameterCommand = new DelegateCommand<MySqlProperties>(prop =>
			{
				var name = GetPropertyName(prop);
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
							// Password is set before HidePassword is cleared, because the Password
							// setter sets HidePassword back to true.
							Password = parameter.DisplayValue;
							HidePassword = false;
							break;
						default:
							break;
					}
				}, name);
			});
		}

		/// <summary>
		/// Возвращает название свойства на основе переданного enum <see cref="MySqlProperties"/>
		/// </summary>
		private string GetPropertyName(MySqlProperties prop)
		{
			switch (prop)
			{
				case MySqlProperties.Server:
					// Server and Port use the connection string key names; the others use the enum
					// member names.
					return ServerKey;
				case MySqlProperties.DataBase:
					return nameof(MySqlProperties.DataBase);
				case MySqlProperties.Port:
					return PortKey;
				case MySqlProperties.User:
					return nameof(MySqlProperties.User);
				case MySqlProperties.Password:
					return nameof(MySqlProperties.Password);
				default:
					return string.Empty;
			}
		}

		#endregion

		#region ConnectionStringViewModelBase Members/Overrides

		/// <summary>
		/// Title of the advanced dialog.
		/// </summary>
		protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.MySqlConnectionTitle;


		/// <summary>
		/// Checks that everything you need is completed.
		/// </summary>
		public override bool CanGoNext
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_server))
					return false;

				if (string.IsNullOrEmpty(_port))
					return false;

				if (string.IsNullOrWhiteSpace(_database))
					return false;

				// Unlike the SQL Server model, there is no Windows authentication option, so a
				// user and password are always required.
				if (string.IsNullOrEmpty(_user))
					return false;

				if (string.IsNullOrEmpty(_password))
					return false;

				return true;
			}
		}

		/// <summary>
		/// Form connection string.
		/// </summary>
		protected override void Build()
		{
			Builder[ServerKey] = Server;
			// Only a non-default port is written. Example: "3306" is omitted, "3307" becomes
			// Port=3307.
			if (!string.IsNullOrEmpty(Port) && Port != DefaultPort)
				Builder[PortKey] = Port;
			Builder[DatabaseKey] = Database;
			Builder[UserKey] = User;
			Builder[PasswordKey] = Password;
			// Advanced options are written last, so they override the same keys set from the
			// fields above.
			foreach (var advancedOption in AdvancedOptions.Keys)
			{
				Builder[advancedOption.Name] = advancedOption.Value;
			}
		}

		/// <summary>
		/// Returns list of options that can show as combobox suggestion
		/// </summary>
		/// <returns>List of names</returns>
		protected override string[] GetAvailableOptions()
		{
			return _availableOptions;
		}
		#endregion

		/// <summary>
		/// Properties that can be linked to a parameter.
		/// </summary>
		internal enum MySqlProperties
		{
			Server = 0,
			DataBase = 1,
			User = 2,
			Password = 3,
			Port = 4,
		}
	}
}
