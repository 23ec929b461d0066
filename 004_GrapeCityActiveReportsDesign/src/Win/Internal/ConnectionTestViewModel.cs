/*
 * Runs a connection test for a view: TestConnectionCommand calls TestConnectionAsync, which gets
 * the settings from the supplied delegate, asks the data wizard service to test the provider and
 * connection string, and stores the outcome in ConnectionState and ConnectionError for binding.
 * The state is InProgress while a test runs, and the command's can-execute check refuses new runs
 * in that state. The busy indicator is raised at the start, and the flag returned then decides
 * whether the final state change lowers it again.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;
using System.Threading.Tasks;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ConnectionTestViewModel : ActiveModel
    {
        private readonly IDataWizardService _dataWizardService;
        private readonly IStateUpdater _stateUpdater;
        private readonly Func<WizardManager.TestConnectionSettings> _getConnection;

        public ConnectionTestViewModel(IDataWizardService dataWizardService, IStateUpdater stateUpdater,
            Func<WizardManager.TestConnectionSettings> getConnection, IValidator validator)
        {
            _dataWizardService = dataWizardService;
            _stateUpdater = stateUpdater;
            _getConnection = getConnection;
            // The can-execute predicate reads ConnectionState, so the command is refused while a
            // test is InProgress.
            TestConnectionCommand = new DelegateCommand(async () => await TestConnectionAsync(), () => ConnectionState != ConnectionState.InProgress);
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
        private IValidator _validator;

        public ConnectionState ConnectionState
        {
            get => _connectionState;
            set => SetProperty(() => ConnectionState, ref _connectionState, value);
        }
        public IDelegateCommand TestConnectionCommand { get; }
        public async Task TestConnectionAsync()
        {
            var busyStateUpdated = SetState(ConnectionState.InProgress, true);
            WizardManager.TestConnectionSettings connection = null;
            try
            {
                // If the settings delegate throws, its message becomes ConnectionError and the
                // state goes to Error before any service call is made.
                connection = _getConnection();
            }
            catch (Exception exception)
            {
                ConnectionError = exception.Message;
                SetState(ConnectionState.Error, busyStateUpdated);
                return;
            }

            var result = await _dataWizardService.TestConnectionAsync(connection.DataSource.Provider, connection.ConnectionString);
            if (result.IsSuccess)
            {
                SetState(ConnectionState.Connected, busyStateUpdated);
            }
            else
            {
                ConnectionError = result.ErrorMessage;
                SetState(ConnectionState.Error, busyStateUpdated);
            }
        }

        /// <summary>
        /// Always sets ConnectionState, but touches the busy indicator only when updateState is
        /// true, passing true for InProgress and false otherwise. The return value is true only if
        /// updateState was true and the updater reported true. At the start it is called with true;
        /// if that returns true, the final call passes true and SetBusyState(false) runs, so the
        /// busy flag is lowered only when this run raised it.
        /// </summary>
        private bool SetState(ConnectionState state, bool updateState)
        {
            ConnectionState = state;
            return updateState && _stateUpdater.SetBusyState(state == ConnectionState.InProgress);
        }
    }
}
