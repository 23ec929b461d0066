/*
 * Edits the database part of a SQL Server connection: a named catalog, or a database file with a
 * logical name, and a background list of the catalogs on the server. Local fields keep the
 * catalog, file and logical name, so switching UseFileDb back and forth restores what was typed
 * before. The constructor and OnConnectionStringSet copy these values from the builder, and the
 * property setters write them back. Changes to the server or login settings start a new catalog
 * lookup. A request id taken under a lock makes sure only the newest lookup can publish its names.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class SqlConnectionDataBaseViewModel : ActiveModel
	{
		private readonly SqlConnectionBuilder _builder;
		private readonly MsSqlConnectionViewModel _connectionViewModel;
		/// <summary>
		/// True when the connection points at a database file instead of a named catalog.
		/// </summary>
		private bool _useFileDb;
		private string[] _dbNames = Array.Empty<string>();
		private readonly object _syncObj = new object();
		private bool _dbNamesEnabled = true;
		private Guid _dbNamesRequestId;
		private string _initialCatalog;
		private string _databaseFile;
		private string _logicalName;
		private readonly ISqlServerBrowser _sqlServerBrowser;

		public SqlConnectionDataBaseViewModel(
			SqlConnectionBuilder builder,
			MsSqlConnectionViewModel connectionViewModel,
			ISqlServerBrowser sqlServerBrowser)
		{
			_builder = builder;
			_connectionViewModel = connectionViewModel;
			_sqlServerBrowser = sqlServerBrowser;
			// Copies the builder's current values so both modes start from the loaded connection
			// string.
			_initialCatalog = _builder.InitialCatalog;
			_databaseFile = _builder.AttachDbFile;
			_logicalName = _builder.WorkstationId;
			// File mode is on when either the file path or the logical name is already set.
			_useFileDb = !string.IsNullOrEmpty(_databaseFile) || !string.IsNullOrEmpty(_logicalName);
			// Each server or login change can change which catalogs are visible, so each one
			// starts a new lookup.
			_connectionViewModel.Listen(x => x.Server, _ => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.UserId, _ => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.Password, _ => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.UseWindowsAuthentication, _ => UpdateDatabaseListInBackground());
			_connectionViewModel.LoginPassword.Listen(x => x.UseSqlAuthentication, _ => UpdateDatabaseListInBackground());
			_builder.Listen(x => x.InitialCatalog, () => RaisePropertyChanged(nameof(InitialCatalog)));
			UpdateDatabaseListInBackground();
		}

		/// <summary>
		/// Must run after the builder gets a new connection string; it copies the values again and
		/// raises a change for each of the four bound properties.
		/// </summary>
		public void OnConnectionStringSet()
		{
			_initialCatalog = _builder.InitialCatalog;
			_databaseFile = _builder.AttachDbFile;
			_logicalName = _builder.WorkstationId;
			_useFileDb = !string.IsNullOrEmpty(DatabaseFile) || !string.IsNullOrEmpty(LogicalName);
			RaisePropertyChanged(nameof(InitialCatalog));
			RaisePropertyChanged(nameof(DatabaseFile));
			RaisePropertyChanged(nameof(LogicalName));
			RaisePropertyChanged(nameof(UseFileDb));
		}

		public string InitialCatalog
		{
			get
			{
				// An expression connection string has no fixed catalog, so an empty one is shown.
				if(!_connectionViewModel.IsConnectionStringConstant)
				{
					return string.Empty;
				}
				return _initialCatalog;
			}
			set
			{
				if (_initialCatalog == value)
				{
					return;
				}
				_initialCatalog = value;
				_builder.InitialCatalog = value;
			}
		}

		public string DatabaseFile
		{
			get => _databaseFile;
			set => SetProperty(ref _databaseFile, value, a => _builder.AttachDbFile = a);
		}

		public string LogicalName
		{
			get => _logicalName;
			set => SetProperty(ref _logicalName, value, a => _builder.WorkstationId = a);
		}

		public bool UseFileDb
		{
			get => _useFileDb;
			set
			{
				if (_useFileDb == value)
				{
					return;
				}

				_useFileDb = value;
				// Turning file mode on moves the kept file and logical name into the builder and
				// clears its catalog; turning it off does the reverse. The local fields are left
				// as they are, so switching back brings back the earlier entries.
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
				// Identical or element-wise equal lists raise no change event, so a reload with
				// the same names leaves bindings alone.
				if (Equals(value, _dbNames))
				{
					return;
				}

				if (value != null && _dbNames != null && value.SequenceEqual(_dbNames))
				{
					return;
				}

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
				{
					return;
				}

				_dbNamesEnabled = value;
				RaisePropertyChanged(nameof(DbNamesEnabled));
			}
		}

		/// <summary>
		/// Starts the lookup without awaiting it; failures are caught inside
		/// InvalidateDatabaseList.
		/// </summary>
		private void UpdateDatabaseListInBackground() => InvalidateDatabaseList();

		private async Task InvalidateDatabaseList()
		{
			// Read as text; anything but "true" or "SSPI" falls back to user and password
			// authentication.
			var useIntegratedSecurity = _builder["Integrated Security"];
			var server = _connectionViewModel.Server;
			var userId = _connectionViewModel.LoginPassword.UserId;
			var password = _connectionViewModel.LoginPassword.Password;
			// With no server there is nothing to query; clearing the id makes any lookup still
			// running discard its result.
			if (string.IsNullOrEmpty(server))
			{
				_dbNamesRequestId = Guid.Empty;
				return;
			}

			SqlServerBrowser.AuthenticationMode mode;
			// For example, "True" and "sspi" both choose trusted authentication, while "False", an
			// empty value or a missing key fall through to user and password authentication.
			if ((bool.TryParse(useIntegratedSecurity, out var useWindowsAuthentication) && useWindowsAuthentication)
				|| string.Equals(useIntegratedSecurity, "SSPI", StringComparison.OrdinalIgnoreCase))
			{
				mode = SqlServerBrowser.AuthenticationMode.TrustedAuthentication;
			}
			else
			{
				// User and password authentication without a user name skips the lookup, and any
				// lookup still running is dropped through the cleared id.
				if (string.IsNullOrEmpty(userId))
				{
					_dbNamesRequestId = Guid.Empty;
					return;
				}

				mode = SqlServerBrowser.AuthenticationMode.UserPassword;
			}

			Guid requestId;
			lock (_syncObj)
			{
				requestId = Guid.NewGuid();
				_dbNamesRequestId = requestId;
				// The list is disabled while the lookup runs.
				DbNamesEnabled = false;
			}

			string[] dbNames;
			try
			{
				dbNames = await _sqlServerBrowser.GetDbNames(server, mode, userId, password, CancellationToken.None);
			}
			catch
			{
				// A failed lookup shows as an empty list and enables the selector again.
				dbNames = Array.Empty<string>();
			}

			lock (_syncObj)
			{
				// A newer lookup or an early return changed the id, so this result is stale and is
				// dropped.
				if (_dbNamesRequestId != requestId)
					return;
				DbNames = dbNames;
				DbNamesEnabled = true;
				_dbNamesRequestId = Guid.Empty;
			}
		}
	}
}
