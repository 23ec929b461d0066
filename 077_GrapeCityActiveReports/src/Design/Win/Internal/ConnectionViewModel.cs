/*
 * Runs a connection test for the data binding wizard and exposes the result as bindable
 * properties. The command and TestConnectionAsync both read the current settings through the
 * supplied delegate. They pass the provider and connection string, with the validator, to the
 * wizard data service. ConnectionState then moves from InProgress to Connected or Error, and any
 * message is stored in ConnectionError. The busy indicator is raised at the start and lowered at
 * the end only when raising it returned true.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionViewModel : ActiveModel
	{
		private readonly IWizardDataService _dataWizardService;
		private readonly BusyStateUpdater _stateUpdater;
		private readonly Func<WizardModel2.TestConnectionSettings> _getConnection;
		private IDataSetValidator _validator;

		public ConnectionViewModel(IWizardDataService dataWizardService, BusyStateUpdater stateUpdater, Func<WizardModel2.TestConnectionSettings> getConnection, IDataSetValidator validator)
		{
			_dataWizardService = dataWizardService;
			_stateUpdater = stateUpdater;
			_getConnection = getConnection;
			// The command can execute only while ConnectionState is not InProgress.
			TestConnectionCommand = new DelegateCommand(TestConnection, () => ConnectionState != ConnectionState.InProgress);
			_validator = validator;
		}

		private bool _testConnectionButtonVisible;

		public bool TestConnectionButtonVisible
		{
			get => _testConnectionButtonVisible;
			set => SetProperty(() => TestConnectionButtonVisible, ref _testConnectionButtonVisible, value);
		}

		private string _connectionError;

		public string ConnectionError
		{
			get => _connectionError;
			set => SetProperty(() => ConnectionError, ref _connectionError, value);
		}

		private ConnectionState _connectionState;

		public ConnectionState ConnectionState
		{
			get => _connectionState;
			set => SetProperty(() => ConnectionState, ref _connectionState, value);
		}

		public IDelegateCommand TestConnectionCommand { get; private set;}

		public async Task TestConnectionAsync()
		{
			// prevState holds the SetBusyState(true) result, and the later SetState calls lower
			// the busy state only when it is true.
			var prevState = SetState(ConnectionState.InProgress, true);

			WizardModel2.TestConnectionSettings connection = null;
			try
			{
				// A throwing settings delegate is reported as a connection error instead of
				// escaping the method.
				connection = _getConnection();
			}
			catch (Exception ex)
			{
				ConnectionError = ex.Message;
				SetState(ConnectionState.Error, prevState);
				return;
			}

			var result = await _dataWizardService.TestConnectionAsync(connection.DataSource.Provider, connection.ConnectionString, _validator);

			if (result.IsSuccess)
			{
				SetState(ConnectionState.Connected, prevState);
				return;
			}

			ConnectionError = result.ErrorMessage;
			SetState(ConnectionState.Error, prevState);
		}

		private bool SetState(ConnectionState connectionState, bool wasBusy)
		{
			ConnectionState = connectionState;
			// The busy updater is called only when wasBusy is true; otherwise the method returns
			// false.
			return wasBusy && _stateUpdater.SetBusyState(connectionState == ConnectionState.InProgress);
		}

		private async void TestConnection()
		{
			await TestConnectionAsync();
		}
	}
}
