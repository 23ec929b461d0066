/*
 * Loads the list of database names offered for an OLE DB connection and tracks whether that list
 * can be chosen from yet. The builder supplies the provider, data source and integrated-security
 * setting, and the connection view model supplies the user name and password. A reload starts at
 * construction, whenever the builder reports a connection property change, and from
 * OnConnectionStringSet. Each reload takes a fresh request id under a lock, so only the newest one
 * to finish can publish its names and re-enable the list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class OleDbConnectionDataBaseViewModel : ActiveModel
	{
		/// <summary>
		/// Holds the connection settings; InitialCatalog reads and writes straight through to it.
		/// </summary>
		private readonly OleDbConnectionBuilder _builder;
		private readonly OleDbConnectionViewModel _connectionViewModel;
		private string[] _availableInitialCatalogs;
		private readonly object _syncObj = new object();
		private bool _initialCatalogEnabled;
		/// <summary>
		/// Id of the newest reload; a finished reload whose id no longer matches drops its result.
		/// </summary>
		private Guid _dbNamesRequestId;
		private readonly IOleDbBrowser _oleDbBrowser;

		public OleDbConnectionDataBaseViewModel(
			OleDbConnectionBuilder builder,
			OleDbConnectionViewModel connectionViewModel,
			IOleDbBrowser oleDbBrowser)
		{
			_builder = builder;
			_connectionViewModel = connectionViewModel;
			_oleDbBrowser = oleDbBrowser;
			// Forwards catalog changes made directly on the builder, so bindings to InitialCatalog
			// refresh.
			_builder.Listen(x => x.InitialCatalog, () => RaisePropertyChanged(nameof(InitialCatalog)));
			_builder.ConnectionPropertyChanged += (sender, args) => UpdateDatabaseListInBackground();
			UpdateDatabaseListInBackground();
		}

		public string InitialCatalog
		{
			get => _builder.InitialCatalog;
			set => _builder.InitialCatalog = value;
		}

		public string[] AvailableInitialCatalogs
		{
			get => _availableInitialCatalogs;
			private set
			{
				// The list is left alone when it is the same array or has the same names in the
				// same order, so reloads that return the same names raise no change event.
				if (Equals(value, _availableInitialCatalogs))
				{
					return;
				}

				if (value != null && _availableInitialCatalogs != null && value.SequenceEqual(_availableInitialCatalogs))
				{
					return;
				}

				_availableInitialCatalogs = value;
				RaisePropertyChanged(nameof(AvailableInitialCatalogs));
			}
		}

		public bool InitialCatalogEnabled
		{
			get => _initialCatalogEnabled;
			private set
			{
				if (value == _initialCatalogEnabled)
					return;

				_initialCatalogEnabled = value;
				RaisePropertyChanged(nameof(InitialCatalogEnabled));
			}
		}

		/// <summary>
		/// Starts the reload without awaiting it; lookup failures are caught inside, so the
		/// returned task is simply dropped.
		/// </summary>
		private void UpdateDatabaseListInBackground() => InvalidateDatabaseList();

		private async Task InvalidateDatabaseList()
		{
			// Credentials are captured before the first await, so one request uses one consistent
			// set of values.
			var useIntegratedSecurity = _builder.IntegratedSecurity;
			var userId = _connectionViewModel.LoginPassword.UserId;
			var password = _connectionViewModel.LoginPassword.Password;
			Guid requestId;
			lock (_syncObj)
			{
				requestId = Guid.NewGuid();
				_dbNamesRequestId = requestId;
				// The list stays disabled until a reload finishes and publishes its names.
				InitialCatalogEnabled = false;
			}

			string[] dbNames;
			try
			{
				var provider = _builder["Provider"];
				var dataSource = _builder["Data Source"];
				dbNames = await _oleDbBrowser.GetInitialCatalogsList(useIntegratedSecurity, provider, dataSource, userId, password);
			}
			catch
			{
				// Any lookup failure shows as an empty, enabled list rather than an error.
				dbNames = Array.Empty<string>();
			}

			lock (_syncObj)
			{
				// A reload started later has replaced the id, so this older result is discarded
				// and that newer reload decides the final list.
				if (_dbNamesRequestId != requestId)
					return;
				AvailableInitialCatalogs = dbNames;
				InitialCatalogEnabled = true;
				_dbNamesRequestId = Guid.Empty;
			}
		}

		public void OnConnectionStringSet()
		{
			RaisePropertyChanged(nameof(InitialCatalog));
			UpdateDatabaseListInBackground();
		}
	}
}
