/*
 * Keeps the list of catalogs that the OLE DB source offers, and fetches it again in the background
 * on construction, whenever the builder reports a connection property change, and after a new
 * connection string is set. Each fetch takes a fresh Guid under a lock and turns the catalog
 * choice off. When the browser answers, the result is applied only if no newer fetch has started
 * since, so late replies are dropped. InitialCatalog reads and writes straight through to the
 * builder, so the builder is the only store for it.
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
		private readonly OleDbConnectionBuilder _builder;
		private readonly OleDbConnectionViewModel _connectionViewModel;
		private string[] _availableInitialCatalogs;
		private bool _initialCatalogEnabled;
		private readonly object _syncObj = new object();
		private Guid _dbNamesRequestId;
		private readonly IOleDbBrowser _oleDbBrowser;

		public OleDbConnectionDataBaseViewModel(OleDbConnectionBuilder builder,
			OleDbConnectionViewModel connectionViewModel, IOleDbBrowser oleDbBrowser)
		{
			_builder = builder;
			_connectionViewModel = connectionViewModel;
			_oleDbBrowser = oleDbBrowser;

			// When the builder's InitialCatalog changes, this view model raises its own
			// InitialCatalog notice so that bound views refresh.
			_builder.Listen(x => x.InitialCatalog, () => RaisePropertyChanged(nameof(InitialCatalog)));
			_builder.ConnectionPropertyChanged += (d, e) => UpdateDatabaseListInBackground();

			UpdateDatabaseListInBackground();
		}

		public string InitialCatalog
		{
			get { return _builder.InitialCatalog; }
			set { _builder.InitialCatalog = value; }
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

		public string[] AvailableInitialCatalogs
		{
			get => _availableInitialCatalogs;
			private set
			{
				if (Equals(value, _availableInitialCatalogs))
					return;
				// A new array with the same names in the same order raises nothing. For example,
				// ["a","b"] replaced by a new ["a","b"] is silent, but ["b","a"] raises the
				// notice.
				if (value != null && _availableInitialCatalogs != null && value.SequenceEqual(_availableInitialCatalogs))
					return;
				_availableInitialCatalogs = value;
				RaisePropertyChanged(nameof(AvailableInitialCatalogs));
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
			// Settings and credentials are read before the lock and the await, so the request uses
			// the values from the moment of the call.
			var integratedSecurity = _builder.IntegratedSecurity;
			var user = _connectionViewModel.LoginPassword.UserId;
			var pass = _connectionViewModel.LoginPassword.Password;

			Guid requestId;
			lock (_syncObj)
			{
				// The new id marks this call as the newest request, and any reply from an older
				// call will no longer match it.
				_dbNamesRequestId = Guid.NewGuid();
				requestId = _dbNamesRequestId;
				InitialCatalogEnabled = false;
			}

			string[] results;
			try
			{
				var provider = _builder["Provider"];
				var provsDsRes = _builder["Data Source"];
				results = await _oleDbBrowser.GetInitialCatalogsList(integratedSecurity, provider, provsDsRes, user,
					pass);
			}
			catch
			{
				// A failed lookup gives an empty list, and the choice is still turned back on.
				results = Array.Empty<string>();
			}

			lock (_syncObj)
			{
				// If another call started while this one was awaiting, the ids differ and this
				// result is discarded. The newer call then fills the list and turns the choice
				// back on.
				if (_dbNamesRequestId != requestId)
					return;
				AvailableInitialCatalogs = results;
				InitialCatalogEnabled = true;
				// Guid.Empty means that no request is in flight.
				_dbNamesRequestId = Guid.Empty;
			}
		}

		/// <summary>
		/// Called after the whole connection string is replaced: refreshes InitialCatalog from the
		/// builder and fetches the list again.
		/// </summary>
		public void OnConnectionStringSet()
		{
			RaisePropertyChanged(nameof(InitialCatalog));
			UpdateDatabaseListInBackground();
		}
	}
}
