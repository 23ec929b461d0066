/*
 * Validates what the data binding wizard edits: data set and parameter names, queries run through
 * the wizard service, and shared data source resources. Every check reports its outcome through
 * the single ValidationState property, which ParameterViewModel reads right after calling.
 * SetState raises or clears the busy indicator and shows success or error alerts. The nested
 * evaluator exposes a parameter dictionary to expressions under the single name Parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

#nullable enable

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class Validator : IValidator
    {
        public ValidationState ValidationState { get; set; }

        public Validator(
            IAlertManager alertManager,
            IStateUpdater stateUpdater,
            IReportWizardService dataWizardService,
            IValidationHost validationHost,
            Func<BindingList<ParameterViewModel>> getParameters,
            Func<bool> getIntegratedSecurity)
        {
            _alertManager = alertManager;
            _stateUpdater = stateUpdater;
            _dataWizardService = dataWizardService;
            _validationHost = validationHost;
            _getParameters = getParameters;
            _getIntegratedSecurity = getIntegratedSecurity;
        }
       
        public bool ValidateResource(string resourceName)
        {
            // Returns false when there is no wizard service, when the name is blank, when the
            // service has no resource locator, or when looking up the name as a shared data source
            // yields a null value.
            if (_dataWizardService == null)
                return false;
            var locator = _dataWizardService.ResourceLocator;
            if (string.IsNullOrWhiteSpace(resourceName))
                return false;
            if (locator?.GetResource(new ResourceInfo(resourceName, ResourceType.SharedDataSource)).Value == null)
                return false;
            return true;
        }

        public async Task ValidateQueryAsync(WizardManager.QueryValidationSettings settings)
        {
            // Null settings leave the state and the alerts untouched.
            if (settings == null!)
                return;

            // restoreState is true only if this call raised the busy flag, and only then do the
            // final SetState calls lower it again.
            var restoreState = SetState(ValidationState.InProgress);
            // Expressions in the query are evaluated against the parameter list as it stands when
            // validation starts.
            var expressionEvaluationService = _dataWizardService.EvaluatorService.GetExpressionEvaluatorService(_getParameters.Invoke());
            var queryResult = await _dataWizardService.ValidateAsync(settings, expressionEvaluationService, _getIntegratedSecurity.Invoke());

            if (queryResult.IsSuccess)
                SetState(ValidationState.Validated, restoreState);
            else
            {
                _validationError = queryResult.ErrorMessage;
                SetState(ValidationState.Error, restoreState);
            }
        }

        public void ValidateDataSet(IDataSetViewModel dataSet)
        {
            // The data set itself is excluded so that it does not clash with its own name, and a
            // host without data sets yields an empty list. Data set validation always shows
            // alerts.
            var existingNames = _validationHost.DataSets?
                .Where(ds => ds != dataSet)
                .Select(ds => ds.DataSetName) ?? Enumerable.Empty<string>();

            ValidateItemName(dataSet.DataSetName, existingNames, true);
        }

        public void ValidateParameter(IParameterViewModel parameter, bool displayAlert)
        {
            var existingNames = _validationHost.Parameters?
                .Where(param => param != parameter)
                .Select(p => p.Name) ?? Enumerable.Empty<string>();

            ValidateItemName(parameter.Name, existingNames, displayAlert);
        }

        private void ValidateItemName(string name, IEnumerable<string> existingNames, bool displayAlert)
        {
            // Name checks never touch the busy flag, but entering InProgress still hides any info
            // alert shown earlier.
            SetState(ValidationState.InProgress, false);
            if (!global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsValidCLRIdentifier(name))
            {
                _validationError = string.Format(CommonResources.ErrorInvalidComponentItemName, name);
                SetState(ValidationState.Error, false, displayAlert);
                return;
            }

            // Duplicates are matched ignoring case, so "Param1" clashes with an existing "PARAM1".
            if (existingNames.Any(existingName => string.Equals(existingName, name, StringComparison.OrdinalIgnoreCase)))
            {
                _validationError = string.Format(CommonResources.NameAlreadyExists, name);
                SetState(ValidationState.Error, false, displayAlert);
                return;
            }

            // Set directly rather than through SetState, so a valid name shows no success alert.
            ValidationState = ValidationState.Validated;
        }

        private bool SetState(ValidationState state, bool updateState = true, bool displayAlert = true)
        {
            ValidationState = state;
            var result = false;
            // The result is the state updater's answer, or false when updateState is false.
            if (updateState)
                result = _stateUpdater.SetBusyState(state == ValidationState.InProgress);
            
            // The Validated and Error alerts depend on displayAlert, but Unknown and InProgress
            // hide the info alert whatever displayAlert is.
            switch (ValidationState)
            {
                case ValidationState.Validated:
                    if (displayAlert)
                    {
                        _alertManager.ShowSuccess(DataBindingWizardResources.QuerySuccess);
                    }
                    break;
                case ValidationState.Error:
                    if (displayAlert)
                    {
                        _alertManager.ShowError(DataBindingWizardResources.QueryValidationErrorTitle,
                            DataBindingWizardResources.QueryError,
                            _validationError);
                    }
                    break;
                case ValidationState.Unknown:
                case ValidationState.InProgress:
                    _alertManager.HideInfo();
                    break;
            }
            return result;
        }

        internal record ParameterProxy(string Name, object? Value);
       
        internal class ParametersProxy : IDynamicObject
        {
            public ParametersProxy(Dictionary<string, ParameterProxy> parameters)
            {
                _parameters = parameters;
            }

            /// <summary>
            /// Returns the whole ParameterProxy record rather than its Value, or null for an
            /// unknown name.
            /// </summary>
            public object? GetValue(string name) =>
                _parameters.TryGetValue(name, out var parameter) ? parameter : null;

            public object? Invoke(string name, object[]? args)
            {
                // A call is treated as a lookup by the first argument's text. No arguments, or a
                // blank name, give null.
                if (args == null || args.Count() <= 0)
                    return null;

                var pName = args[0].ToString();
                return !string.IsNullOrWhiteSpace(pName) ? GetValue(pName!) : null;
            }

            private readonly Dictionary<string, ParameterProxy> _parameters;
        }
       
        internal class ExprEvaluator : IExpressionEvaluatorService
        {
            private class Ctx : Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext, IDynamicObject
            {
                public Ctx(ParametersProxy parameters)
                {
                    _parameters = parameters;
                }

                public object? GetValue(string name)
                {
                    // Only the exact name "Parameters" resolves, to the parameter proxy; every
                    // other identifier evaluates to null.
                    return name == "Parameters" ? _parameters : null;
                }

                /// <summary>
                /// Never assigned, so it stays null.
                /// </summary>
                public System.Globalization.CultureInfo Culture { get; }

                public object? Invoke(string name, object[]? args)
                {
                    // Function calls on the root context are not supported.
                    throw new NotSupportedException();
                }

                private readonly ParametersProxy _parameters;
            }

            private Ctx _ctx;

            public ExprEvaluator(ParametersProxy parameters)
            {
                _ctx = new Ctx(parameters);
            }
            
            public object? Evaluate(Enterprise.Data.Expressions.ExpressionInfo expression)
            {
                var res = expression.Evaluate(_ctx);
                // A null expression result maps to null; any other result is converted with
                // ToObject.
                return res.IsNull ? null : res.ToObject();
            }

            public bool IsValid(Enterprise.Data.Expressions.ExpressionInfo expression)
            {
                return expression.IsValid();
            }
        }
        
        private string? _validationError;

        private readonly IReportWizardService _dataWizardService;
        private readonly IValidationHost _validationHost;
        private readonly Func<BindingList<ParameterViewModel>> _getParameters;
        private readonly IAlertManager _alertManager;
        private readonly IStateUpdater _stateUpdater;
        private readonly Func<bool> _getIntegratedSecurity;
    }
}
