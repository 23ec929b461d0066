/*
 * Lets the user either pick a named connection string supplied by a package service or enter one
 * by hand, for a data source model of type T. Two commands flip IsConnectionStringFromConfig,
 * whose changes are announced through SetProperty. The list of available connection strings is
 * fetched on first read and then kept.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;
using System.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionStringModel2<T> : ActiveModel where T : DataSourceModelBase
	{
		private bool _isConnectionStringFromConfig;

		private IList<ConnectionStringSettings> _settings;
		private string _connectionName;

		private readonly IPackageService _packageService;
		public ConnectionStringModel2(T dataSourceViewModel, IPackageService packageService, bool settingsAllowsStringsFromConfig)
		{
			DataSourceViewModel = dataSourceViewModel;
			SettingsAllowsStringsFromConfig = settingsAllowsStringsFromConfig;
			_packageService = packageService;
			// Commands are created before the first mode change below, so they exist by the time
			// the change notification goes out.
			InitCommand();
			// Starts in config mode only when the settings permit config strings; otherwise manual
			// entry is the initial choice.
			IsConnectionStringFromConfig = settingsAllowsStringsFromConfig;
		}

		private void InitCommand()
		{
			SelectExist = new DelegateCommand(() =>
			{
				IsConnectionStringFromConfig = true;
			});
			SelectManually = new DelegateCommand(() =>
			{
				IsConnectionStringFromConfig = false;
			});
		}

		public IDelegateCommand SelectExist { get; private set; }

		public IDelegateCommand SelectManually { get; private set; }

		public bool IsConnectionStringFromConfig
		{
			get { return _isConnectionStringFromConfig; }
			set { SetProperty(ref _isConnectionStringFromConfig, value); }
		}

		public IList<ConnectionStringSettings> ConnectionStrings
		{
			get
			{
				// Fetched once per instance. When the service is null or returns null, the empty
				// list is cached as well, so the service is not asked again.
				_settings ??= GetConnectionStringSettings();
				return _settings;
			}
		}

		public string ConnectionName
		{
			get { return _connectionName; }
			set { SetProperty(ref _connectionName, value); }
		}

		private IList<ConnectionStringSettings> GetConnectionStringSettings()
		{
			var settings = _packageService?.GetConnectionStringSettings();
			return settings ?? new List<ConnectionStringSettings>();
		}

		public T DataSourceViewModel { get; }
		public bool SettingsAllowsStringsFromConfig { get; }
	}
}
