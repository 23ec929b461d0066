/*
 * Backs a page where the user either picks a named connection string from configuration or enters
 * one by hand through DataSourceViewModel. The two commands only switch
 * IsConnectionStringFromConfig, which starts equal to the settings flag. ConnectionStrings asks
 * the wizard service again on each read.
 */
using System.Collections.Generic;
using System.Configuration;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IDataWizardService = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IDataWizardService;
	/// <summary>
	/// Base class for ViewModel of ConnectionStringPage and CredentialsPage
	/// </summary>
	internal class DataSourceSelectionModel<T0> : ActiveModel where T0 : ConnectionSourceModel
	{
		private bool _isConnectionStringFromConfig;
		private string _connectionName;
		private readonly IDataWizardService _wizardService;

		public DataSourceSelectionModel(T0 dataSourceViewModel, IDataWizardService wizardService, bool settingsAllowsStringsFromConfig)
		{
			DataSourceViewModel = dataSourceViewModel;
			SettingsAllowsStringsFromConfig = settingsAllowsStringsFromConfig;
			_wizardService = wizardService;
			// The commands are created before the first IsConnectionStringFromConfig assignment,
			// so they already exist when its change notification is raised.
			InitCommand();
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
			get => _isConnectionStringFromConfig;
			set => SetProperty(ref _isConnectionStringFromConfig, value, null, nameof(IsConnectionStringFromConfig));
		}

		/// <summary>
		/// Not cached: each read calls the wizard service.
		/// </summary>
		public IReadOnlyCollection<ConnectionStringSettings> ConnectionStrings => _wizardService.GetConnectionStringSettings();

		public string ConnectionName
		{
			get => _connectionName;
			set => SetProperty(() => ConnectionName, ref _connectionName, value);
		}

		public T0 DataSourceViewModel { get; }

		/// <summary>
		/// Records whether configuration strings were allowed at construction; it stays fixed while
		/// IsConnectionStringFromConfig can change.
		/// </summary>
		public bool SettingsAllowsStringsFromConfig { get; }
	}
}
