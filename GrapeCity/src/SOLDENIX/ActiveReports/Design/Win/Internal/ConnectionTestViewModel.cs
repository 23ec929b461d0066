/*
 * Two view models for the connection and query steps of a data-binding wizard.
 * ConnectionTestViewModel tests a connection through a provider host and keeps the outcome in
 * ConnectionState and ConnectionError. QueryValidator checks queries, data-file resources, and
 * data-set and parameter names, and reports the results through ValidationState and an alert host.
 * Both wrap their asynchronous work with a busy indicator. The first SetState call sets busy and
 * returns a flag, and the closing SetState call changes the busy indicator only when that flag is
 * true. For query checks, the current parameters' testing values are wrapped in a small expression
 * context so that parameter expressions can be evaluated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IParameterViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IParameterViewModel;
	/// <summary>
	/// Holds the state of one connection test. The settings come lazily from _getConnection, so
	/// each test uses whatever the wizard holds at that moment.
	/// </summary>
	class ConnectionTestViewModel : ActiveModel
	{
		readonly ProviderFactoryHost _dataWizardService;
		readonly IBusyStateHost _stateUpdater;
		readonly Func<DataSourceWizard.TestConnectionSettings> _getConnection;
		bool _testConnectionButtonVisible;
		String _connectionError;
		GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState _connectionState;
		ParentViewModel _validator;
		public ConnectionTestViewModel(ProviderFactoryHost dataWizardService, IBusyStateHost stateUpdater, Func<DataSourceWizard.TestConnectionSettings> getConnection, ParentViewModel validator)
		{
			_dataWizardService = dataWizardService;
			_stateUpdater = stateUpdater;
			_getConnection = getConnection;
			// The command's can-execute check is false while a test is InProgress, which keeps a
			// second test from starting over a running one.
			TestConnectionCommand = new DelegateCommand(ExecuteTestConnection,
				() => ConnectionState != GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState.InProgress);
			_validator = validator;
		}

		public Boolean TestConnectionButtonVisible
		{
			get { return _testConnectionButtonVisible; }
			set { SetProperty(() => TestConnectionButtonVisible, ref _testConnectionButtonVisible, value); }
		}
        public String ConnectionError
		{
			get { return _connectionError; }
			set { SetProperty(() => ConnectionError, ref _connectionError, value); }
		}

		public GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState ConnectionState
		{
			get { return _connectionState; }
			set { SetProperty(() => ConnectionState, ref _connectionState, value); }
		}

		public IDelegateCommand TestConnectionCommand { get; private set; }

        public async Task TestConnectionAsync()
        {
            // wasBusy is the value SetBusyState(true) returned here. Every later SetState call
            // passes it on, so the busy indicator is cleared only if this call reported setting
            // it.
            var wasBusy = SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState.InProgress, true);

            DataSourceWizard.TestConnectionSettings connection = null;
            try
            {
                // If reading the settings throws, the message becomes ConnectionError and the
                // state becomes Error, without calling the provider.
                connection = _getConnection();
            }
            catch (Exception e)
            {
                ConnectionError = e.Message;
                SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState.Error, wasBusy);
                return;
            }

            // The provider comes from the settings' data source, and the validator given to the
            // constructor goes along with it.
            var result = await _dataWizardService.TestConnectionAsync(connection.DataSource.Provider, connection.ConnectionString, _validator);

            if (result.IsSuccess)
            {
                SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState.Connected, wasBusy);
            }
            else
            {
                ConnectionError = result.ErrorMessage;
                SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState.Error, wasBusy);
            }
        }

        private bool SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState state, bool modifyBusyState)
        {
            ConnectionState = state;
            // The && short-circuits, so SetBusyState is not called at all when modifyBusyState is
            // false. Busy is requested only for InProgress; any other state asks to clear it.
            return modifyBusyState && this._stateUpdater.SetBusyState(state == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ConnectionState.InProgress);
        }

        /// <summary>
        /// Adapts the Task-returning test to the void delegate the command needs.
        /// </summary>
        async void ExecuteTestConnection()
		{
			await TestConnectionAsync();
		}
	}

	/// <summary>
	/// Checks the names and queries entered in the wizard. The outcome is kept in ValidationState,
	/// and the last error text in _validationError, which SetState shows in alerts.
	/// </summary>
	class QueryValidator : ParentViewModel
	{
		readonly ProviderFactoryHost _dataWizardService;
		readonly IWizardData _validationHost; 
		String _validationError;
		readonly IWizardInfoHost _alertManager;
		readonly IBusyStateHost _stateUpdater;
		readonly Func<BindingList<ParameterViewModel2>> _getParameters;
		readonly Func<bool> _getIntegratedSecurity;

        public QueryValidator(IWizardInfoHost alertManager, IBusyStateHost stateUpdater, ProviderFactoryHost dataWizardService, IWizardData validationHost, Func<BindingList<ParameterViewModel2>> getParameters, Func<bool> getIntegratedSecurity)
        {
			this._alertManager = alertManager;
            this._stateUpdater = stateUpdater;
            this._dataWizardService = dataWizardService;
            _validationHost = validationHost;
            _getParameters = getParameters;
            _getIntegratedSecurity = getIntegratedSecurity;
        }

		public GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState ValidationState
		{ get; set; }

		/// <summary>
		/// Returns true only when the service host exists, the name is not blank, a ResourceLocator
		/// service is registered, and it finds a DataFile resource with a non-null Value. Otherwise
		/// it returns false.
		/// </summary>
		public bool ValidateResource(string resourceName)
		{
			if (_dataWizardService == null)
			{
				return false;
			}
            var resourceLocator = _dataWizardService.ServiceProvider.GetService(typeof(GrapeCity.ActiveReports.ResourceLocator)) as GrapeCity.ActiveReports.ResourceLocator;
			if (String.IsNullOrWhiteSpace(resourceName))
				return false;
			var value = resourceLocator?.GetResource(new GrapeCity.ActiveReports.ResourceInfo(resourceName, GrapeCity.ActiveReports.ResourceType.DataFile)).Value;
			if (value == null)
				return false;
			return true;
        }

		public async Task ValidateQueryAsync(DataSourceWizard.QueryValidationSettings settings)
		{
            // A null settings object returns at once, leaving ValidationState and the busy state
            // untouched.
            if (settings == null)
                return;
			var wasBusy = SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.InProgress, true, true);

			OperationResult validationResult;
			try
			{
				// Parameters are keyed by name. Duplicate or null names make ToDictionary throw,
				// and the catch below turns that into an Error state carrying the exception
				// message.
				var paramDictionary = _getParameters().ToDictionary(a => a.Name, a => new ParameterProxy(a.Name, a.TestingValue));
				var evaluationContext = new ExpressionEvaluator(new ParameterDynamicObject(paramDictionary));
				// The integrated-security flag is read at call time, just like the parameters.
				validationResult = await _dataWizardService.ValidateAsync(settings, evaluationContext, _getIntegratedSecurity());
			}
			catch (Exception e)
			{
				_validationError = e.Message;
				SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Error, wasBusy, true);
				return;
			}

			if (validationResult.IsSuccess)
			{
				SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Validated, wasBusy, true);
			}
			else
			{
				_validationError = validationResult.ErrorMessage;
				SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Error, wasBusy, true);
			}
		}

		public void ValidateDataSet(IDataSetItem dataSet)
		{
			// The item being checked is left out by reference, so it never clashes with its own
			// name. A null DataSets collection means there are no names to compare against.
			var dataSetNamesForValidation = _validationHost.DataSets?
				.Where(a => a != dataSet)
				.Select(a => a.DataSetName) ?? Enumerable.Empty<String>();

			ValidateItemName(dataSet.DataSetName, dataSetNamesForValidation);
		}

		public void ValidateParameter(IParameterViewModel parameter, bool errorIfExist)
		{
			var parameterNamesForValidation = _validationHost.Parameters?
				.Where(a => a != parameter)
				.Select(a => a.Name) ?? Enumerable.Empty<String>();

			// errorIfExist only decides whether an alert is shown. Both the invalid-name error and
			// the duplicate-name error still set ValidationState to Error.
			ValidateItemName(parameter.Name, parameterNamesForValidation, errorIfExist);
		}

		/// <summary>
		/// Pairs a parameter's name with its testing value, as the expression context looks it up.
		/// </summary>
		record ParameterProxy(string Name, string Value);

		/// <summary>
		/// Resolves parameter names against the dictionary built in ValidateQueryAsync. An unknown
		/// name yields null rather than an exception.
		/// </summary>
		class ParameterDynamicObject : IDynamicObject
		{
			readonly Dictionary<string, ParameterProxy> _parameters;

            public ParameterDynamicObject(Dictionary<string, ParameterProxy> parameters)
            {
                _parameters = parameters;
            }

			public object GetValue(string name)
			{
				if (!_parameters.TryGetValue(name, out var parameter))
				{
					return null;
				}
				return parameter;
			}

			/// <summary>
			/// The member name is ignored. The first argument's string form is taken as the
			/// parameter name, so Invoke("x", new object[] { "City" }) returns the same as
			/// GetValue("City"). No arguments, or a blank first argument, gives null.
			/// </summary>
			public object Invoke(string name, object[] parameters)
			{
				if (parameters == null || parameters.Count() <= 0)
				{
					return null;
				}
				var paremterName = parameters[0].ToString();
				if (string.IsNullOrWhiteSpace(paremterName))
				{
					return null;
				}
				return GetValue(paremterName);
			}
		}

		/// <summary>
		/// Evaluates query expressions against the test parameters only. Evaluate converts each
		/// result to a string.
		/// </summary>
		class ExpressionEvaluator : GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService
		{
			ParameterExpressionContext _ctx;

			public ExpressionEvaluator(ParameterDynamicObject ctx)
			{
				_ctx = new ParameterExpressionContext(ctx);
			}

			public object Evaluate(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
			{
				return expression.Evaluate(_ctx).ToString();
			}

			public bool IsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
			{
				return expression.IsValid();
			}

			/// <summary>
			/// The root evaluation context. Its single name, "Parameters", exposes the parameter
			/// object, and method calls at this level are not supported.
			/// </summary>
			internal class ParameterExpressionContext : GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext, IDynamicObject
			{
				readonly ParameterDynamicObject _parameters;
				public ParameterExpressionContext(ParameterDynamicObject parameters)
				{
					_parameters = parameters;
				}

				public System.Globalization.CultureInfo Culture { get; }

				public object GetValue(string name)
				{
					// The comparison is exact and case-sensitive. Any name other than "Parameters"
					// resolves to null.
					if (name != "Parameters")
					{
						return null;
					}
					return _parameters;
				}

				public object Invoke(string name, object[] parameters)
				{
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Stores the state and, when asked, switches the busy indicator. It then shows a success
		/// or error alert for Validated or Error, but only if showNotification is true. It returns
		/// whatever SetBusyState reported, or false when busy was not touched.
		/// </summary>
		bool SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState state, bool modifyBusyState, bool showNotification = true)
		{
			ValidationState = state;

			var changeBusyState = false;
			if (modifyBusyState)
			{
				changeBusyState = this._stateUpdater.SetBusyState(state == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.InProgress);
			}

			switch (ValidationState)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Validated:
					if (showNotification)
						_alertManager.ShowSuccess(DataBindingWizardResources.QuerySuccess);
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Error:
					if (showNotification)
						_alertManager.ShowError(DataBindingWizardResources.QueryValidationErrorTitle, DataBindingWizardResources.QueryError, _validationError);
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Unknown:
				// Unknown and InProgress hide any current alert whatever showNotification says, so
				// starting a new check clears an old message.
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.InProgress:
					_alertManager.HideInfo();
					break;
			}

			return changeBusyState;
		}

		/// <summary>
		/// Checks a name in two steps. First the name must be a valid CLR identifier, then it must
		/// not equal any existing name. The equality test is ordinal and case-sensitive, so
		/// "Orders" does not clash with "orders".
		/// </summary>
		private void ValidateItemName(string itemName, IEnumerable<string> currentItemNames, bool showErrorMessage = true)
		{
			// Setting InProgress first hides any earlier alert. Passing false leaves the busy
			// indicator alone, because this check runs synchronously.
			SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.InProgress, false);

			if (!ReportDesignHelpers.IsValidCLRIdentifier(itemName))
			{
				_validationError = String.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidComponentItemName, itemName);
				SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Error, false, showErrorMessage);
				return;
			}

			if (currentItemNames.Any(p => String.Equals(p, itemName)))
			{
				_validationError = String.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.NameAlreadyExists, itemName);
				SetState(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Error, false, showErrorMessage);
				return;
			}

			// Success is assigned directly rather than through SetState, so a valid name shows no
			// success alert.
			ValidationState = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Validated;
		}
	}
}
