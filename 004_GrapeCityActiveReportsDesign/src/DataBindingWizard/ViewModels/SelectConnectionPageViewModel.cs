/*
 * Backs a page where the user either picks a named connection string from configuration or sets up
 * a connection manually through DataSourceViewModel. IsConnectionStringFromConfig selects between
 * the two, starts at settingsAllowsStringsFromConfig, and is switched by the SelectExist and
 * SelectManually commands. ConnectionName holds the chosen name.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;
using System.Configuration;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class SelectConnectionPageViewModel<TDsViewModel> : ActiveModel where TDsViewModel : IConnectionViewModel
	{
		private bool _isConnectionStringFromConfig;

		private string _connectionName;

		private readonly IReportWizardService _wizardService;

		public IDelegateCommand SelectExist { get; private set; }

		public IDelegateCommand SelectManually { get; private set; }

		public bool IsConnectionStringFromConfig
		{
			get
			{
				return _isConnectionStringFromConfig;
			}
			set
			{
				SetProperty(ref _isConnectionStringFromConfig, value, null, "IsConnectionStringFromConfig");
			}
		}

		/// <summary>
		/// Calls the wizard service on every read; nothing is cached here.
		/// </summary>
		public IReadOnlyCollection<ConnectionStringSettings> ConnectionStrings => _wizardService.GetConnectionStringSettings();

		public string ConnectionName
		{
			get
			{
				return _connectionName;
			}
			set
			{
				SetProperty(() => ConnectionName, ref _connectionName, value);
			}
		}

		public TDsViewModel DataSourceViewModel { get; }

		public bool SettingsAllowsStringsFromConfig { get; }

		public SelectConnectionPageViewModel(TDsViewModel dataSourceViewModel, IReportWizardService wizardService, bool settingsAllowsStringsFromConfig)
		{
			DataSourceViewModel = dataSourceViewModel;
			SettingsAllowsStringsFromConfig = settingsAllowsStringsFromConfig;
			_wizardService = wizardService;
			InitCommand();
			// SelectExist later sets this flag without consulting SettingsAllowsStringsFromConfig.
			IsConnectionStringFromConfig = settingsAllowsStringsFromConfig;
		}

		private void InitCommand()
		{
			SelectExist = new DelegateCommand(delegate
			{
				IsConnectionStringFromConfig = true;
			});
			SelectManually = new DelegateCommand(delegate
			{
				IsConnectionStringFromConfig = false;
			});
		}
	}
}
