/*
 * Validates data binding wizard input: resource paths, queries, and the names of data sets and
 * parameters. Each outcome is recorded in ValidationState and, where asked, shown as a success or
 * error alert. Query validation is asynchronous and raises the shared busy state around the
 * service call. Name checks are synchronous and never touch the busy state. The nested types let
 * query expressions read the wizard's parameters through a context that exposes the single name
 * Parameters, backed by a lookup of parameter proxies.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using WizardModel2 = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
	internal class DataBindingValidator : IDataSetValidator
	{
		public ValidationState ValidationState { get; set; }

		private readonly IWizardDataService _dataWizardService;
		private readonly IWizardContext2 _validationHost;
		private readonly Func<BindingList<ParameterViewModel2>> _getParameters;
		private string _validationError;
		private readonly AlertManager _alertManager;
		private readonly BusyStateUpdater _stateUpdater;
		private readonly Func<bool> _getIntegratedSecurity;

		public DataBindingValidator(AlertManager alertManager, BusyStateUpdater stateUpdater, IWizardDataService dataWizardService, IWizardContext2 validationHost,
			Func<BindingList<ParameterViewModel2>> getParameters, Func<bool> getIntegratedSecurity)
		{
			_alertManager = alertManager;
			_stateUpdater = stateUpdater;
			_dataWizardService = dataWizardService;
			_validationHost = validationHost;
			_getParameters = getParameters;
			_getIntegratedSecurity = getIntegratedSecurity;
		}

		public bool ValidateResource(string resourceUri)
		{
			// Returns false when there is no data service, the URI is blank, no ResourceLocator is
			// available, or no data-file resource is found for the URI.
			if (_dataWizardService == null) return false;

			var locator = _dataWizardService.ServiceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;
			if (string.IsNullOrWhiteSpace(resourceUri)) return false;

			var resource = locator?.GetResource(new ResourceInfo(resourceUri, ResourceType.DataFile)).Value;
			if (resource == null) return false;

			return true;
		}

		public async Task ValidateQueryAsync(WizardModel2.QueryValidationSettings settings)
		{
			// Null settings leave ValidationState unchanged.
			if (settings != null)
			{
				var prevState =
					SetState(ValidationState.InProgress, true);
				// Query expressions are evaluated against the parameters as they are at this call.
				var expressionEvaluator =
					_dataWizardService.EvaluatorService.GetExpressionEvaluatorService(_getParameters());
				var result = await _dataWizardService.ValidateAsync(settings, expressionEvaluator, _getIntegratedSecurity());
				if (result.IsSuccess)
				{
					SetState(ValidationState.Validated, prevState, true);
				}
				else
				{
					_validationError = result.ErrorMessage;
					SetState(ValidationState.Error, prevState, true);
				}
			}
		}

		public void ValidateDataSet(IDataSetInfo dataSet)
		{
			// The data set itself is excluded by reference so it does not collide with its own
			// name; a null DataSets list means there are no other names.
			var names = _validationHost.DataSets?.Where(a => a != dataSet).Select(a => a.DataSetName) ??
						Enumerable.Empty<string>();
			// Data set name errors are always shown.
			ValidateItemName(dataSet.DataSetName, names, true);
		}

		public void ValidateParameter(INamedItem parameter, bool showError)
		{
			var names = _validationHost.Parameters?.Where(a => a != parameter).Select(a => a.Name) ??
									Enumerable.Empty<string>();
			ValidateItemName(parameter.Name, names, showError);
		}

		private void ValidateItemName(string itemName, IEnumerable<string> names, bool showError)
		{
			var name = itemName;
			// Clears any visible alert without changing the busy state, because SetState's
			// InProgress branch hides the alert even when showAlert is false.
			SetState(ValidationState.InProgress, false, false);

			if (!DesignerUtilities.IsValidCLRIdentifier(name))
			{
				_validationError = string.Format(CommonResources.ErrorInvalidComponentItemName, name);
				SetState(ValidationState.Error, false, showError);
				return;
			}

			// Duplicates are matched ignoring case, so "Param1" conflicts with an existing
			// "param1".
			if (names.Any(d => string.Equals(d, name, StringComparison.OrdinalIgnoreCase)))
			{
				_validationError = string.Format(CommonResources.NameAlreadyExists, name);
				SetState(ValidationState.Error, false, showError);
				return;
			}

			// Set directly instead of through SetState so that a valid name shows no success
			// alert.
			ValidationState = ValidationState.Validated;
		}

		private bool SetState(ValidationState state, bool wasBusy, bool showAlert = true)
		{
			ValidationState = state;
			var wasBusyResult = false;
			// Only callers that raised the busy state pass wasBusy as true, so name checks never
			// change it.
			if (wasBusy) wasBusyResult = _stateUpdater.SetBusyState(state == ValidationState.InProgress);

			// Unknown and InProgress hide the alert regardless of showAlert.
			switch (ValidationState)
			{
				case ValidationState.Validated:
					if (showAlert) _alertManager.ShowSuccess(DataBindingWizardResources.QuerySuccess);
					break;
				case ValidationState.Error:
					if (showAlert) _alertManager.ShowError(DataBindingWizardResources.QueryValidationErrorTitle, DataBindingWizardResources.QueryError, _validationError);
					break;
				case ValidationState.Unknown:
				case ValidationState.InProgress:
					_alertManager.HideInfo();
					break;
			}

			return wasBusyResult;
		}

		internal record ParameterProxy(string Name, object Value);

		internal class DynamicParameterObject : IDynamicObject
		{
			private readonly Dictionary<string, ParameterProxy> _parameters;

			public DynamicParameterObject(Dictionary<string, ParameterProxy> parameters)
			{
				_parameters = parameters;
			}
			
			public object GetValue(string name)
			{
				// Returns the proxy itself, not its Value, or null for an unknown name.
				return _parameters.TryGetValue(name, out var parameter)
					? parameter
					: null;
			}
			public object Invoke(string name, object[] args)
			{
				// The member name is ignored and the first argument's text is the parameter key,
				// so Invoke("x", new object[] { "Region" }) looks up "Region".
				if (args == null || args.Count() <= 0) return null;

				string paramName = args[0].ToString();
				if (String.IsNullOrWhiteSpace(paramName)) return null;

				return GetValue(paramName);
			}
		}

		internal class ExpressionEvaluatorService : IExpressionEvaluatorService
		{
			ExpressionContext _ctx;
			public ExpressionEvaluatorService(DynamicParameterObject parameters)
			{
				_ctx = new ExpressionContext(parameters);
			}

			public object Evaluate(ExpressionInfo expression)
			{
				// Each evaluation resolves identifiers through the context, which knows only
				// Parameters.
				return expression.Evaluate(_ctx).ToObject();
			}

			public bool IsValid(ExpressionInfo expression)
			{
				return expression.IsValid();
			}

			internal class ExpressionContext : IExpressionContext, IDynamicObject
			{
				private readonly DynamicParameterObject _parameters;

				public ExpressionContext(DynamicParameterObject parameters)
				{
					_parameters = parameters;
				}

				public object GetValue(string name)
				{
					// Only the exact, case-sensitive name Parameters resolves; every other
					// identifier evaluates to null.
					if (name != "Parameters")
					{
						return null;
					}

					return _parameters;
				}

				public object Invoke(string name, object[] args)
				{
					throw new System.NotSupportedException();
				}

				/// <summary>
				/// Never assigned here, so it stays null.
				/// </summary>
				public System.Globalization.CultureInfo Culture { get; }
			}
		}
	}
}
