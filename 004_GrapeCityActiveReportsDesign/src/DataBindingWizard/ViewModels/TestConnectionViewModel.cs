/*
 * Drives the wizard's test-connection step. The command starts an asynchronous test, which reads
 * the current connection settings from a supplied delegate. It then asks the wizard service to
 * connect and records the outcome in ConnectionState and ConnectionError. While a test runs, the
 * command cannot execute and the busy indicator is raised through the state updater.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class TestConnectionViewModel : ActiveModel
    {
        public bool TestConnectionButtonVisible
        {
            get => _testConnectionButtonVisible;
            set => SetProperty(() => TestConnectionButtonVisible, ref _testConnectionButtonVisible, value);
        }

        public string ConnectionError
        {
            get => _connectionError;
            set => SetProperty(() => ConnectionError, ref _connectionError, value);
        }

        public ConnectionState ConnectionState
        {
            get => _connectionState;
            set => SetProperty(() => ConnectionState, ref _connectionState, value);
        }

        public IDelegateCommand TestConnectionCommand { get; private set; }

        public TestConnectionViewModel(IReportWizardService dataWizardService, IStateUpdater stateUpdater, Func<WizardManager.TestConnectionSettings> getConnection, IValidator validator)
        {
            _dataWizardService = dataWizardService;
            _stateUpdater = stateUpdater;
            _getConnection = getConnection;
            // The can-execute check stops a second test from starting while one is in progress.
            TestConnectionCommand = new DelegateCommand(async () => await TestConnectionAsync(), () => ConnectionState != ConnectionState.InProgress);
            _validator = validator;
        }

        public async Task TestConnectionAsync()
        {
            // SetState returns true only when this call set the busy flag. Passing that value to
            // the later SetState calls means the busy flag is released only in that case.
            var restoreState = SetState(ConnectionState.InProgress);
            WizardManager.TestConnectionSettings settings;
            try
            {
                settings = _getConnection.Invoke();
            }
            catch (Exception e)
            {
                ConnectionError = e.Message;
                SetState(ConnectionState.Error, restoreState);
                return;
            }
            var connectionResult = await _dataWizardService.TestConnectionAsync(settings.DataSource.Provider, settings.ConnectionString);

            if (connectionResult.IsSuccess)
                SetState(ConnectionState.Connected, restoreState);
            else
            {
                ConnectionError = connectionResult.ErrorMessage;
                SetState(ConnectionState.Error, restoreState);
            }
        }

        /// <summary>
        /// Always updates ConnectionState. The busy flag is set to true for InProgress and false
        /// for any other state, but only when updateState is true.
        /// </summary>
        private bool SetState(ConnectionState state, bool updateState = true)
        {
            ConnectionState = state;
            return updateState && _stateUpdater.SetBusyState(state == ConnectionState.InProgress);
        }

        private readonly IReportWizardService _dataWizardService;
        private readonly IStateUpdater _stateUpdater;
        private readonly Func<WizardManager.TestConnectionSettings> _getConnection;
        private bool _testConnectionButtonVisible;
        private string _connectionError;
        private ConnectionState _connectionState;
        private IValidator _validator;
    }
}
