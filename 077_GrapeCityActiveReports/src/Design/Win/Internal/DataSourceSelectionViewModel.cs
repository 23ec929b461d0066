using System.Collections.Generic;
using System.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Selects whether the connection string comes from the configuration or is entered manually.
	/// </summary>
	/// <typeparam name="T">The data source view model type.</typeparam>
	internal class DataSourceSelectionViewModel<T> : ActiveModel
		where T : IConnectionSettings
	{
		#region fields
		private bool _isConnectionStringFromConfig;
		private IList<ConnectionStringSettings> _settings;
		private string _connectionName;
		private IPackageService _packageService;
		#endregion

		#region ctor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dataSource">The data source view model.</param>
		/// <param name="packageService">The package service.</param>
		/// <param name="settingsAllowsStringsFromConfig">Whether connection strings from the configuration are allowed.</param>
		public DataSourceSelectionViewModel(T dataSource,IPackageService packageService
			,bool settingsAllowsStringsFromConfig)
		{
			this.DataSourceViewModel = dataSource;
			SettingsAllowsStringsFromConfig = settingsAllowsStringsFromConfig;
			this._packageService = packageService;
			// The commands are created before the flag is set, so the initial mode matches whether
			// strings from the configuration are allowed at all.
			InitCommand();
			// The dialog starts in configuration mode only when the settings allow it. Otherwise
			// it starts in manual entry.
			this.IsConnectionStringFromConfig = settingsAllowsStringsFromConfig;
		}

		/// <summary>
		/// Init command.
		/// </summary>
		private void InitCommand()
		{
			// These commands only switch modes. They do not check SettingsAllowsStringsFromConfig,
			// so the view has to hide the option when it is not allowed.
			SelectExist = new DelegateCommand(() => IsConnectionStringFromConfig = true);
			SelectManually = new DelegateCommand(() => IsConnectionStringFromConfig = false);
	    }
		#endregion

		#region property

		/// <summary>
		/// Gets the SelectExist.
		/// </summary>
		public IDelegateCommand SelectExist { get; private set; }

		/// <summary>
		/// Gets the SelectManually.
		/// </summary>
		public IDelegateCommand SelectManually { get; private set; }

		/// <summary>
		/// Gets if is kind of existing ConnectionString.
		/// </summary>
		public bool IsConnectionStringFromConfig
		{
			get { return _isConnectionStringFromConfig; }
			set { SetProperty(ref _isConnectionStringFromConfig, value); }
		}

		/// <summary>
		/// Gets the ConnectionStrings.
		/// </summary>
		public IList<ConnectionStringSettings> ConnectionStrings
		{
			get
			{
				// The list is loaded on first read and then cached. Changes made to the stored
				// settings later are not picked up.
				if (_settings == null)
				{
					_settings = GetConnectionStringSettings();
				}

				return _settings;
			}
		}

		/// <summary>
		/// Gets or Sets the ConnectionName.
		/// </summary>
		public string ConnectionName
		{
			get { return _connectionName; }
			set { SetProperty(ref _connectionName, value); }
		}

		/// <summary>
		/// Get All ConnectionSettings.
		/// </summary>
		/// <returns>All ConnectionSettings.</returns>
		private IList<ConnectionStringSettings> GetConnectionStringSettings()
		{
			// Without a package service, or if it returns null, an empty list is used, so callers
			// never see null.
			return _packageService?.GetConnectionStringSettings() ??
			       new List<ConnectionStringSettings>();
		}

		/// <summary>
		/// Gets the data source.
		/// </summary>
		public T DataSourceViewModel { get; }

		/// <summary>
		/// Gets If has valid connection string.
		/// </summary>
		public bool SettingsAllowsStringsFromConfig { get; }

		#endregion
	}
}
