/*
 * Edits the database part of a SQL Server connection: either a catalog picked from the server's
 * list, or an attached database file with a logical name. Local copies of the catalog, file and
 * logical name let UseFileDb write the active side into the builder and restore the other side
 * when switched back. Changes to the server or login fetch the catalog names again in the
 * background. A Guid taken under a lock lets only the newest fetch publish its result and turn the
 * list back on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class SqlConnectionDataBaseViewModel : ActiveModel
	{
		private readonly SqlConnectionBuilder _builder;
		private readonly MsSqlConnectionViewModel _connectionViewModel;
		private string[] _dbNames = Array.Empty<string>();
		private bool _useFileDb;
		private string _initialCatalog;
		private string _databaseFile;
		private string _logicalName;
		private readonly object _syncObj = new object();
		/// <summary>
		/// The list starts enabled and is only disabled while a fetch is running.
		/// </summary>
		private bool _dbNamesEnabled = true;
		private Guid _dbNamesRequestId;
		private readonly ISqlServerBrowser _sqlServerBrowser;


		public SqlConnectionDataBaseViewModel(SqlConnectionBuilder builder, MsSqlConnectionViewModel connectionViewModel, ISqlServerBrowser sqlServerBrowser)
		{
			_builder = builder;
			_connectionViewModel = connectionViewModel;
			_sqlServerBrowser = sqlServerBrowser;
			_initialCatalog = _builder.InitialCatalog;
			_databaseFile = _builder.AttachDbFile;
			_logicalName = _builder.WorkstationId;
			// File mode is on if either the file or the logical name is set.
			_useFileDb = !string.IsNullOrEmpty(_databaseFile) || !string.IsNullOrEmpty(_logicalName);
			// Any change to the server, user, password or authentication mode fetches the list
			// again.
			_connectionViewModel.Listen(x => x.Server, d => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.UserId, e => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.Password, f => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.UseWindowsAuthentication, g => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.UseSqlAuthentication, h => UpdateDatabaseListInBackground());
			_builder.Listen(x => x.InitialCatalog, () => RaisePropertyChanged(nameof(InitialCatalog)));
			UpdateDatabaseListInBackground();
		}

		/// <summary>
		/// Reloads the local copies from the builder after the connection string is replaced, then
		/// raises all four notices.
		/// </summary>
		public void OnConnectionStringSet()
		{
			_initialCatalog = _builder.InitialCatalog;
			_databaseFile = _builder.AttachDbFile;
			_logicalName = _builder.WorkstationId;
			_useFileDb = !string.IsNullOrEmpty(DatabaseFile) || !string.IsNullOrEmpty(_logicalName);

			RaisePropertyChanged(nameof(InitialCatalog));
			RaisePropertyChanged(nameof(DatabaseFile));
			RaisePropertyChanged(nameof(LogicalName));
			RaisePropertyChanged(nameof(UseFileDb));
		}

		public string InitialCatalog
		{
			get
			{
				// While the connection string is not constant, the catalog reads as empty, but the
				// stored value is kept.
				if (!_connectionViewModel.IsConnectionStringConstant) return string.Empty;
				return _initialCatalog;
			}

			set
			{
				// The setter raises no notice itself. The notice comes back through the builder
				// listener registered in the constructor.
				if (_initialCatalog == value)
					return;
				_initialCatalog = value;
				_builder.InitialCatalog = value;
			}
		}

		public string DatabaseFile
		{
			get => _databaseFile;
			set => SetProperty(ref _databaseFile, value, (a) => _builder.AttachDbFile = a);
		}

		public string LogicalName
		{
			get => _logicalName;
			set => SetProperty(ref _logicalName, value, (a) => _builder.WorkstationId = a);
		}

		public bool UseFileDb
		{
			get => _useFileDb;
			set
			{
				if (_useFileDb == value)
					return;
				_useFileDb = value;

				// Switching to file mode writes the saved file and logical name and clears the
				// catalog. Switching back clears both file keys and restores the saved catalog, so
				// the builder holds only one side.
				if (value)
				{
					_builder.AttachDbFile = _databaseFile;
					_builder.WorkstationId = _logicalName;
					_builder.InitialCatalog = string.Empty;
				}
				else
				{
					_builder.AttachDbFile = string.Empty;
					_builder.WorkstationId = string.Empty;
					_builder.InitialCatalog = _initialCatalog;
				}
			}
		}

		public string[] DbNames
		{
			get => _dbNames;
			private set
			{
				if (Equals(value, _dbNames))
					return;
				// Same-content arrays raise no notice. Null is compared by Equals only.
				if (value != null && _dbNames != null && value.SequenceEqual(_dbNames))
					return;
				_dbNames = value;
				RaisePropertyChanged(nameof(DbNames));
			}
		}

		public bool DbNamesEnabled
		{
			get => _dbNamesEnabled;
			private set
			{
				if (value == _dbNamesEnabled)
					return;
				_dbNamesEnabled = value;
				RaisePropertyChanged(nameof(DbNamesEnabled));
			}
		}

		private void UpdateDatabaseListInBackground()
		{
			#pragma warning disable 4014
			InvalidateDatabaseList();
			#pragma warning restore 4014
		}

		private async Task InvalidateDatabaseList()
		{
			// A value parsing as boolean true, or "SSPI", selects trusted authentication; any
			// other value falls back to user and password.
			var integratedSecurity = _builder["Integrated Security"];
			var server = _connectionViewModel.Server;
			var user = _connectionViewModel.LoginPassword.UserId;
			var pass = _connectionViewModel.LoginPassword.Password;

			SqlServerBrowser.AuthenticationMode mode;
			// Without a server nothing is fetched. Clearing the id also makes any reply still
			// pending be discarded.
			if (string.IsNullOrEmpty(server))
			{
				_dbNamesRequestId = Guid.Empty;
				return;
			}

			if ((bool.TryParse(integratedSecurity, out var useIntegratedSecurity) && useIntegratedSecurity)
				|| string.Equals(integratedSecurity, "SSPI", StringComparison.OrdinalIgnoreCase))
			{
				mode = SqlServerBrowser.AuthenticationMode.TrustedAuthentication;
			}
			else
			{
				// In user/password mode with no user name, no fetch is made. For example, "false"
				// or "yes" as the integrated-security value lands here.
				if (string.IsNullOrEmpty(user))
				{
					_dbNamesRequestId = Guid.Empty;
					return;
				}
				mode = SqlServerBrowser.AuthenticationMode.UserPassword;
			}

			Guid requestId;
			lock (_syncObj)
			{
				_dbNamesRequestId = Guid.NewGuid();
				requestId = _dbNamesRequestId;
				DbNamesEnabled = false;
			}

			string[] results;
			try
			{
				// The request is never cancelled. Replies that arrive too late are dropped by the
				// id check below.
				results = await _sqlServerBrowser.GetDbNames(server, mode, user, pass, System.Threading.CancellationToken.None);
			}
			catch
			{
				results = Array.Empty<string>();
			}

			lock (_syncObj)
			{
				// A newer request has taken over, so this result is not applied.
				if (_dbNamesRequestId != requestId)
					return;
				DbNames = results;
				DbNamesEnabled = true;
				_dbNamesRequestId = Guid.Empty;
			}
		}
	}
}
