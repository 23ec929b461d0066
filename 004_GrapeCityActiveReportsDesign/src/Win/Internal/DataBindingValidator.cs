/*
 * Implements IValidator for the data binding wizard. It checks that a resource name resolves
 * through the resource locator, and it validates a query through the data wizard service, using an
 * expression evaluator built from the current parameters. It also checks data set and parameter
 * names for CLR-identifier syntax and for case-insensitive uniqueness. Each check leaves its
 * outcome in ValidationState for callers to read afterwards. SetState shows or hides alerts, and
 * only the async query path toggles the busy indicator. The nested types give expressions a
 * parameter lookup exposed under the name "Parameters".
 */
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataBindingValidator : IValidator
    {
        private readonly IDataWizardService _dataWizardService;
        private readonly IValidationHost _validationHost;
        private readonly Func<BindingList<ParameterItem>> _getParameters;
        /// <summary>
        /// Holds the last error text. SetState passes it to the error alert, so it must be assigned
        /// before SetState(Error) is called.
        /// </summary>
        private string _validationError;
        private readonly IAlertManager _alertManager;
        private readonly IStateUpdater _stateUpdater;
        private readonly Func<bool> _getIntegratedSecurity;
        public ValidationState ValidationState { get; set; }

        public DataBindingValidator(IAlertManager alertManager, IStateUpdater stateUpdater,
            IDataWizardService dataWizardService, IValidationHost validationHost,
            Func<BindingList<ParameterItem>> getParameters, Func<bool> getIntegratedSecurity)
        {
            _alertManager = alertManager;
            _stateUpdater = stateUpdater;
            _dataWizardService = dataWizardService;
            _validationHost = validationHost;
            _getParameters = getParameters;
            _getIntegratedSecurity = getIntegratedSecurity;
            
        }

        /// <summary>
        /// Returns false when there is no service, when the name is blank, or when the resource
        /// cannot be found. If the locator is null, the ?. chain yields null, and that also gives
        /// false.
        /// </summary>
        public bool ValidateResource(string resourceName)
        {
            if (_dataWizardService == null)
            {
                return false;
            }

            var resourceLocator = _dataWizardService.ResourceLocator;
            if (string.IsNullOrWhiteSpace(resourceName) ||
                resourceLocator?.GetResource(new ResourceInfo(resourceName, ResourceType.PageReport)).Value == null)
            {
                return false;
            }

            return true;
        }

        public async Task ValidateQueryAsync(WizardManager.QueryValidationSettings settings)
        {
            if (settings == null)
            {
                return;
            }

            // Uses the same busy-flag handoff as the connection test: the flag is lowered at the
            // end only if this call raised it.
            var busyStateUpdated = SetState(ValidationState.InProgress, true);
            // Parameters and the integrated-security flag are read through delegates at call time,
            // so validation uses their current values.
            var service = _dataWizardService.EvaluatorService.GetExpressionEvaluatorService(_getParameters());
            var result = await _dataWizardService.ValidateAsync(settings, service, _getIntegratedSecurity());
            if (result.IsSuccess)
            {
                SetState(ValidationState.Validated, busyStateUpdated);
            }
            else
            {
                _validationError = result.ErrorMessage;
                SetState(ValidationState.Error, busyStateUpdated);
            }
        }

        public void ValidateDataSet(DataSetModel dataSet)
        {
            // Collects the names of every other data set, leaving out the one being checked. When
            // the host has no collection, the list of names is empty.
            var existingNames = _validationHost.DataSets?.Where(ds => ds != dataSet).Select(ds => ds.DataSetName) ??
                Enumerable.Empty<string>();
            ValidateItemName(dataSet.DataSetName, existingNames);
        }

        public void ValidateParameter(IParameter parameter, bool displayAlert)
        {
            var existingNames = _validationHost.Parameters?.Where(param => param != parameter).Select(p => p.Name) ?? 
                Enumerable.Empty<string>();
            ValidateItemName(parameter.Name, existingNames, displayAlert);
        }
        
        /// <summary>
        /// Enters InProgress without touching the busy indicator, which hides any info alert, and
        /// then runs the checks in order: identifier syntax first, then duplicates. For example,
        /// "param1" clashes with an existing "Param1". On success the state is set directly rather
        /// than through SetState, so no success alert appears.
        /// </summary>
        private void ValidateItemName(string name, IEnumerable<string> existingNames, bool displayAlert = true)
        {
            SetState(ValidationState.InProgress, false);
            if (!DesignerUtilities.IsValidCLRIdentifier(name))
            {
                _validationError =
                    string.Format(
                GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidComponentItemName, name);
                // With displayAlert false the state still becomes Error; only the alert is
                // suppressed.
                SetState(ValidationState.Error, false, displayAlert);
                return;
            }

            if (existingNames.Any(existingName => string.Equals(existingName, name, StringComparison.OrdinalIgnoreCase)))
            {
                _validationError =
                    string.Format(
                        GrapeCity.ActiveReports.Design.Resources.CommonResources.NameAlreadyExists,
                        name);
                SetState(ValidationState.Error, false, displayAlert);
                return;
            }

            ValidationState = ValidationState.Validated;
        }

        /// <summary>
        /// Validated and Error show alerts only when displayAlert is true. Unknown and InProgress
        /// always hide the info alert.
        /// </summary>
        private bool SetState(ValidationState state, bool updateState, bool displayAlert = true)
        {
            ValidationState = state;
            var busyStateUpdated = false;
            if (updateState)
            {
                busyStateUpdated = _stateUpdater.SetBusyState(state == ValidationState.InProgress);
            }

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
                        _alertManager.ShowError(DataBindingWizardResources.QueryValidationErrorTitle, DataBindingWizardResources.QueryError, _validationError);
                    }
                    break;
                case ValidationState.Unknown:
                case ValidationState.InProgress:
                    _alertManager.HideInfo();
                    break;
            }

            return busyStateUpdated;
        }

        internal record ParameterProxy(string Name, object Value);

        /// <summary>
        /// Looks up ParameterProxy entries by name and returns null for unknown names. Invoke uses
        /// the first argument's string form as the name, and returns null when there are no
        /// arguments or that string is blank.
        /// </summary>
        internal class ParameterDynamicObject : IDynamicObject
        {
            private readonly Dictionary<string, ParameterProxy> _parameters;

            public ParameterDynamicObject(Dictionary<string, ParameterProxy> parameters)
            {
                _parameters = parameters;
            }

            public object GetValue(string name)
            {
                return !_parameters.TryGetValue(name, out var value) ? null : value;
            }

            public object Invoke(string name, object[] args)
            {
                if (args == null || args.Count() <= 0)
                {
                    return null;
                }

                string paramName = args[0].ToString();
                if (string.IsNullOrWhiteSpace(paramName))
                {
                    return null;
                }
                return GetValue(paramName);
            }
        }

        /// <summary>
        /// Evaluates expressions against an ExpressionContext that wraps the parameter object. A
        /// null expression result is returned as a plain null.
        /// </summary>
        internal class ExpressionEvaluatorService : IExpressionEvaluatorService
        {
            private ExpressionContext _ctx;

            public ExpressionEvaluatorService(ParameterDynamicObject parameters)
            {
                _ctx = new ExpressionContext(parameters);
            }

            public object Evaluate(ExpressionInfo expression)
            {
                var result = expression.Evaluate((IDynamicObject)_ctx);
                return result.IsNull ? null : result.ToObject();
            }

            public bool IsValid(ExpressionInfo expression)
            {
                return expression.IsValid();
            }

            /// <summary>
            /// Resolves only the exact name "Parameters" to the parameter object; every other name
            /// gives null, and Invoke always throws NotSupportedException.
            /// </summary>
            internal class ExpressionContext : IExpressionContext, IDynamicObject
            {
                private readonly ParameterDynamicObject _parameters;

                public ExpressionContext(ParameterDynamicObject parameters)
                {
                    _parameters = parameters;
                }

                public object GetValue(string name)
                {
                    return name == "Parameters" ? _parameters : null;
                }

                public object Invoke(string name, object[] args)
                {
                    throw new NotSupportedException();
                }

                public CultureInfo Culture { get; }
            }
        }
    }
}
