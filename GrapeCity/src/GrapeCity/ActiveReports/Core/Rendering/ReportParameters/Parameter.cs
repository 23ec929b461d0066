/*
 * Holds one report parameter at run time: its settings, its current values, its loaded valid and
 * default value lists, and its validation state. It also keeps parameters that depend on one
 * another in step. A parameter is built either over a report definition entry, whose settings its
 * properties then read directly, or from explicit flags through Create. The values collection's
 * Changed event runs Validate, which checks empty lists, nulls, blanks and data types, then runs
 * the validator and sets the state. On success each transitive dependent has its values cleared
 * and is asked to reload through the resolve callback. On failure the dependents are marked as
 * waiting on dependencies and their valid and default lists are emptied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Dependency links are kept in both directions, and both must be filled. Reloading walks the
	/// list of parameters that depend on this one, while readiness checks read the list of
	/// parameters this one depends on.
	/// </summary>
	public sealed class Parameter
	{
		/// <summary>
		/// When true, ValidateAndUpdateDependents clears the value lists but does not call the
		/// resolve callback to reload them.
		/// </summary>
		private bool _skipValidValuesCheck;
		private readonly ParameterType _dataType = ParameterType.String;
		private readonly ParameterValueCollection _defaultValue = new ParameterValueCollection();

		private readonly ParameterValueCollection _validValues = new ParameterValueCollection();

		/// <summary>
		/// The definition-based constructor replaces this with a collection built from the
		/// definition's multi-value setting; the private constructor keeps this one.
		/// </summary>
		private readonly ParameterValueCollection _values = new ParameterValueCollection();

		/// <summary>
		/// Runs after the built-in checks in Validate and ResetStateAndValidate. Its
		/// ValidationState and ErrorMessage are reported whenever this parameter has no error of
		/// its own.
		/// </summary>
		private readonly IParameterValidator _validator = new ParameterValidator();

		private ParameterState _state = ParameterState.MissingValidValue;
		/// <summary>
		/// Fills the valid, default and current values for this parameter. When it is null,
		/// reloading does nothing.
		/// </summary>
		private readonly Action<Parameter> _resolveParameterValues;
		private readonly ReportParameter _rdlParameter;
		private readonly ParameterCollection _myDependencies = new ParameterCollection();
		private readonly ParameterCollection _dependentOnMe = new ParameterCollection();

		/// <summary>
		/// Error found by this class's own checks; NoErrors means the validator's result is
		/// reported instead.
		/// </summary>
		private ParameterValidationError _validationState;
		private string _errorMessage = string.Empty;

		private readonly OrderByCondition _orderByCondition;

		private readonly OrderByDirection _orderByDirection;

		private readonly string _displayFormat;

		private readonly string _prompt;

		/// <summary>
		/// Read only when there is no report definition; definition-based parameters take these
		/// settings from the definition.
		/// </summary>
		private readonly ParameterFlags _flags;

		/// <summary>
		/// Each member is a separate bit, so Create can combine any of them into one value.
		/// </summary>
		[Flags]
		private enum ParameterFlags
		{
			Multiline = 1,
			DateOnly = 2,
			AllowBlank = 4,
			Hidden = 8,
			Nullable = 16,
			MultiValue = 32,
			UsedInQuery = 64
		}

		[Obsolete("To be removed in the next version.")]
		public Parameter(Report report, ReportParameter rParameter, IParameterInfo parameterInfo) : this(rParameter, parameterInfo.ResolveParameterValues, EvaluatePrompt(report, rParameter.Name, rParameter.Prompt))
		{
		}

		/// <summary>
		/// Validate is subscribed to value changes here, so later value edits are checked. The
		/// order-by settings fall back to the enum defaults when the definition has no valid-values
		/// or order-by section.
		/// </summary>
		internal Parameter(ReportParameter rParameter, Action<Parameter> resolveParameterValues, string prompt = null)
		{
			_values = new ParameterValueCollection(rParameter.MultiValue);
			_values.Changed += new EventHandler(values_Changed);
			_rdlParameter = rParameter;
			_resolveParameterValues = resolveParameterValues;
			_name = rParameter.Name;
			_prompt = prompt;
			_orderByCondition = (rParameter.ValidValues?.OrderBy?.Condition) ?? default(OrderByCondition);
			_orderByDirection = (rParameter.ValidValues?.OrderBy?.Direction) ?? default(OrderByDirection);
			// Definition data types not listed here are treated as strings.
			switch (rParameter.DataType)
			{
				case ReportParameterDataType.Boolean:
					_dataType = ParameterType.Boolean;
					break;
				case ReportParameterDataType.Integer:
					_dataType = ParameterType.Integer;
					break;
				case ReportParameterDataType.Float:
					_dataType = ParameterType.Float;
					break;
				case ReportParameterDataType.DateTime:
					_dataType = ParameterType.DateTime;
					break;
				default:
					_dataType = ParameterType.String;
					break;
			}

			// The select-all value is evaluated once, here, with no evaluation context. When the
			// expression is missing or empty, SelectAllValue stays null.
			var selectAllValueExpr = rParameter.SelectAllValue;
			if (selectAllValueExpr != null && !selectAllValueExpr.IsEmptyString)
			{
				_selectAllValue = new ParameterValue(this) { Value = ReportEval.Evaluate(rParameter.SelectAllValue, null) };
			}
		}

		/// <summary>
		/// Same as the constructor above, but also sets the reload skip switch.
		/// </summary>
		internal Parameter(ReportParameter rParameter, Action<Parameter> resolveParameterValues, string prompt, bool skipValidValuesCheck) : this(rParameter, resolveParameterValues, prompt)
		{
			_skipValidValuesCheck = skipValidValuesCheck;
		}

		/// <summary>
		/// Builds a parameter with no report definition, so every setting property reads the flags,
		/// name and order-by values stored here.
		/// </summary>
		private Parameter(Report report, string name, ExpressionInfo prompt, ParameterFlags flags, ParameterType type, ParameterState state, OrderByCondition orderByCondition, OrderByDirection orderByDirection, string displayFormat)
		{
			_name = name;
			_prompt = EvaluatePrompt(report, name, prompt);
			_flags = flags;
			_dataType = type;
			_state = state;
			_orderByCondition = orderByCondition;
			_orderByDirection = orderByDirection;
			_displayFormat = displayFormat;
			_values.Changed += values_Changed;
		}

		public static Parameter Create(string name, ExpressionInfo prompt, ParameterType dataType, ParameterState state, bool nullable, bool allowBlank, bool hidden, bool multiValue, bool usedInQuery, bool multiline, bool dateOnly, OrderByCondition orderByCondition, OrderByDirection orderByDirection, Report report = null)
		{
			return Create(name, prompt, dataType, state, nullable, allowBlank, hidden, multiValue, usedInQuery, multiline, dateOnly, orderByCondition, orderByDirection, null, report);
		}

		public static Parameter Create(string name, ExpressionInfo prompt, ParameterType dataType, ParameterState state, bool nullable, bool allowBlank, bool hidden, bool multiValue, bool usedInQuery, bool multiline, bool dateOnly, OrderByCondition orderByCondition, OrderByDirection orderByDirection, string displayFormat, Report report = null)
		{
			// Example: with nullable and hidden set and all else false, the result is Nullable |
			// Hidden, which is 24.
			ParameterFlags parameterFlags = 0;
			if (nullable)
			{
				parameterFlags |= ParameterFlags.Nullable;
			}
			if (allowBlank)
			{
				parameterFlags |= ParameterFlags.AllowBlank;
			}
			if (hidden)
			{
				parameterFlags |= ParameterFlags.Hidden;
			}
			if (multiValue)
			{
				parameterFlags |= ParameterFlags.MultiValue;
			}
			if (usedInQuery)
			{
				parameterFlags |= ParameterFlags.UsedInQuery;
			}
			if (multiline)
			{
				parameterFlags |= ParameterFlags.Multiline;
			}
			if (dateOnly)
			{
				parameterFlags |= ParameterFlags.DateOnly;
			}
			return new Parameter(report, name, prompt, parameterFlags, dataType, state, orderByCondition, orderByDirection, displayFormat);
		}

		/// <summary>
		/// Like the other setting properties, this prefers the report definition when there is one
		/// and otherwise tests its flag bit.
		/// </summary>
		public bool Multiline
		{
			get
			{
				if (_rdlParameter != null)
				{
					return _rdlParameter.Multiline;
				}
				return (_flags & ParameterFlags.Multiline) != 0;
			}
		}

		public bool DateOnly
		{
			get
			{
				if (_rdlParameter != null)
				{
					return _rdlParameter.DateOnly;
				}
				return (_flags & ParameterFlags.DateOnly) != 0;
			}
		}

		public string DisplayFormat
		{
			get
			{
				if (_rdlParameter == null)
				{
					return _displayFormat;
				}
				return _rdlParameter.DisplayFormat;
			}
		}

		public bool AllowBlank
		{
			get
			{
				if (_rdlParameter != null)
				{
					return _rdlParameter.AllowBlank;
				}
				return (_flags & ParameterFlags.AllowBlank) != 0;
			}
		}

		public ParameterType DataType => _dataType;

		public ParameterValueCollection DefaultValues => _defaultValue;

		/// <summary>
		/// Replaces the whole list, so old defaults are dropped even when the new sequence is
		/// empty.
		/// </summary>
		internal void SetDefaultValues(IEnumerable<ParameterValue> values)
		{
			ResetDefaultValues();
			foreach (var parameterValue in values)
			{
				_defaultValue.Add(parameterValue);
			}
		}

		internal void ResetDefaultValues()
		{
			_defaultValue.Clear();
		}

		public ParameterCollection DependentParameters => _dependentOnMe;

		internal ReportParameter RdlParameter => _rdlParameter;

		internal ParameterCollection MyDependencies => _myDependencies;

		/// <summary>
		/// Records a parameter this one depends on, at most once. The reverse link must be added on
		/// the other parameter with SetDependentOnMeParameter.
		/// </summary>
		internal void SetMyDependentParameter(Parameter parameter)
		{
			if (!_myDependencies.Contains(parameter))
			{
				_myDependencies.Add(parameter);
			}
		}

		internal void SetDependentOnMeParameter(Parameter parameter)
		{
			if (!_dependentOnMe.Contains(parameter))
			{
				_dependentOnMe.Add(parameter);
			}
		}

		public bool MultiValue
		{
			get
			{
				if (_rdlParameter != null)
				{
					return _rdlParameter.MultiValue;
				}
				return (_flags & ParameterFlags.MultiValue) != 0;
			}
		}

		public string Name
		{
			get
			{
				if (_rdlParameter == null)
				{
					return _name;
				}
				return _rdlParameter.Name;
			}
		}

		private readonly string _name;

		public bool Nullable
		{
			get
			{
				if (_rdlParameter != null)
				{
					return _rdlParameter.Nullable;
				}
				return (_flags & ParameterFlags.Nullable) != 0;
			}
		}

		public bool Hidden
		{
			get
			{
				if (_rdlParameter != null)
				{
					return _rdlParameter.Hidden;
				}
				return (_flags & ParameterFlags.Hidden) != 0;
			}
		}

		public string Prompt => _prompt;

		/// <summary>
		/// CheckEmptyValues uses this together with Hidden to decide whether an empty value list is
		/// an error.
		/// </summary>
		public bool PromptUser => !string.IsNullOrEmpty(Prompt);

		public ParameterState State => _state;

		internal void SetState(ParameterState state)
		{
			_state = state;
		}

		public bool QueryParameter
		{
			get
			{
				if (_rdlParameter != null)
				{
					// Only the explicit True setting counts; any other definition setting gives
					// false.
					return _rdlParameter.UsedInQuery == ReportParameterUsedInQuery.True;
				}
				return (_flags & ParameterFlags.UsedInQuery) != 0;
			}
		}

		public OrderByCondition OrderByCondition
		{
			get
			{
				// Read from the definition at each call, so it follows later edits of the
				// definition. The stored field is used only when there is no definition or no
				// order-by section.
				if (_rdlParameter != null && _rdlParameter.ValidValues != null)
				{
					if (_rdlParameter.ValidValues.OrderBy != null)
					{
						return _rdlParameter.ValidValues.OrderBy.Condition;
					}
				}
				return _orderByCondition;
			}
		}

		public OrderByDirection OrderByDirection
		{
			get
			{
				if (_rdlParameter != null && _rdlParameter.ValidValues != null)
				{
					if (_rdlParameter.ValidValues.OrderBy != null)
					{
						return _rdlParameter.ValidValues.OrderBy.Direction;
					}
				}
				return _orderByDirection;
			}
		}

		public ParameterValueCollection ValidValues => _validValues;

		public void RefreshParameterValues()
		{
			try
			{
				// Failures raised as ParameterLoadException are swallowed here; other exceptions
				// propagate.
				_resolveParameterValues?.Invoke(this);
			}
			catch (ParameterLoadException)
			{
			}
		}

		/// <summary>
		/// True when valid values are already loaded, or when the definition names a dataset or
		/// lists static values. It can therefore be true before any valid values are loaded.
		/// </summary>
		public bool DefinesValidValues
		{
			get
			{
				if (_validValues.Count > 0)
				{
					return true;
				}
				if (_rdlParameter?.ValidValues != null)
				{
					if (_rdlParameter.ValidValues.DataSetReference != null && !string.IsNullOrEmpty(_rdlParameter.ValidValues.DataSetReference.DataSetName))
					{
						return true;
					}
					if (_rdlParameter.ValidValues.ParameterValues != null && _rdlParameter.ValidValues.ParameterValues.Count > 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		internal void SetValidValues(IEnumerable<ParameterValue> values)
		{
			ResetValidValues();
			foreach (var parameterValue in values)
			{
				_validValues.Add(parameterValue);
			}
		}

		internal void ResetValidValues()
		{
			_validValues.Clear();
		}

		/// <summary>
		/// Returns the first value. When the list is empty it returns a new value tied to this
		/// parameter that is not added, so callers that set on it must add it themselves, as
		/// CurrentValue and Label do.
		/// </summary>
		private ParameterValue ParameterValue
		{
			get
			{
				if (_values.Count == 0)
				{
					return new ParameterValue(this);
				}
				return _values[0];
			}
		}

		/// <summary>
		/// For a multi-value parameter this returns an array of all values, or null (not an empty
		/// array) when there are none. Otherwise it returns the first value's Value.
		/// </summary>
		public object CurrentValue
		{
			get
			{
				if (MultiValue)
				{
					object[] valuesArray = ValuesArray;
					if (valuesArray.Length != 0)
					{
						return valuesArray;
					}
					return null;
				}
				return ParameterValue.Value;
			}
			set
			{
				// Only an object array is taken as values. Any other value, null included, yields
				// an empty collection and so clears the current values; for example, setting "A"
				// on a multi-value parameter empties it.
				if (MultiValue)
				{
					var valuesCollection = new ParameterValueCollection(true);
					if (value is object[] values)
					{
						valuesCollection.AddRange(values.Select(v => new ParameterValue(this, v, null)).ToArray());
					}
					SetValues(valuesCollection);
				}
				else
				{
					ParameterValue paramValue = ParameterValue;
					paramValue.Value = value;
					// The fresh value from ParameterValue is added only now, after its Value has
					// been set.
					if (_values.Count == 0)
					{
						_values.Add(paramValue);
					}
				}
			}
		}

		private readonly ParameterValue _selectAllValue;

		public ParameterValue SelectAllValue => _selectAllValue;

		/// <summary>
		/// Reads and writes the first value's label. Setting it on an empty list adds a new value
		/// that carries only the label.
		/// </summary>
		public string Label
		{
			get
			{
				return ParameterValue.Label;
			}
			set
			{
				ParameterValue parameterValue = ParameterValue;
				parameterValue.Label = value;
				if (_values.Count == 0)
				{
					_values.Add(parameterValue);
				}
			}
		}

		internal bool HasLabel => ParameterValue.HasLabel;

		/// <summary>
		/// Copies the items into the existing collection rather than replacing it, so this
		/// parameter's Changed subscription stays attached.
		/// </summary>
		internal void SetValues(ParameterValueCollection values)
		{
			_values.Clear();
			_values.AddRange(values.Cast<ParameterValue>().ToArray());
		}

		public ParameterValueCollection Values => _values;

		/// <summary>
		/// Arrays are in collection order, so ValuesArray[i] and LabelsArray[i] belong to the same
		/// value.
		/// </summary>
		public object[] ValuesArray
		{
			get
			{
				object[] array = new object[_values.Count];
				for (int i = 0; i < _values.Count; i++)
				{
					array[i] = _values[i].Value;
				}
				return array;
			}
		}

		public string[] LabelsArray
		{
			get
			{
				string[] array = new string[_values.Count];
				for (int i = 0; i < _values.Count; i++)
				{
					array[i] = _values[i].Label;
				}
				return array;
			}
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: empty-list handling, then per-value
		/// null, blank and type checks, then the validator. Example: an Integer parameter holding
		/// the string "5" fails CheckDataType, gets InvalidDataTypeForParameter, and the validator
		/// is not run.
		/// </summary>
		internal void Validate()
		{
			// With no values, CheckEmptyValues settles the state itself and returns false.
			if (!CheckEmptyValues())
			{
				return;
			}

			// Check all values for a valid value
			foreach (ParameterValue value in _values)
			{
				// Ties each value to this parameter before it is checked.
				value.Parameter = this;

				if (!CheckNullableParameter(value.Value) ||
					!CheckBlankParameter(value.Value) ||
					!CheckDataType(value.Value))
				{
					return;
				}
			}

			// Clears errors from earlier runs, so a passing validator leaves the parameter
			// error-free.
			_errorMessage = string.Empty;
			_validationState = ParameterValidationError.NoErrors;
			_validator.Validate(new ParameterHolder(this));
			if (_validator.IsValid)
			{
				_state = ParameterState.HasValidValue;
				// On success every transitive dependent is set to MissingValidValue, has its
				// values cleared, and is asked to reload against the new value.
				UpdateDependencies(this, (param) => SetParameterState(param, ParameterState.MissingValidValue), false);
			}
			else if (_state != ParameterState.HasOutstandingDependencies)
			{
				// Reached only when the parameter is not waiting on dependencies. A waiting
				// parameter keeps that state, and its dependents are left alone.
				_state = ParameterState.MissingValidValue;
				_validationState = _validator.ValidationState;

				// Every transitive dependent moves to HasOutstandingDependencies and loses its
				// valid and default lists.
				UpdateDependencies(this, ResetParameterState, false);
			}
		}

		/// <summary>
		/// Returns true when Validate should go on to check values: there are some, or the
		/// parameter is waiting on dependencies. With no values it sets the state here and returns
		/// false either way.
		/// </summary>
		private bool CheckEmptyValues()
		{
			if (_values?.Count > 0 || _state == ParameterState.HasOutstandingDependencies)
				return true;

			// Only a string parameter can accept blank; an Integer parameter with AllowBlank set
			// still counts as unable to be blank.
			bool canBeBlank = _dataType == ParameterType.String && AllowBlank;
			// An empty list is an error for a visible prompted parameter, or for one that is not
			// nullable, cannot be blank and is not multi-value. Example: a hidden, nullable
			// parameter with no values ends in HasValidValue.
			if ((PromptUser && !Hidden) || (!Nullable && !canBeBlank && !MultiValue))
			{
				// No values
				ResetStateAndValidate(ParameterState.MissingValidValue, ParameterValidationError.NullValueAssignedToNonNullableParameter);
				UpdateDependencies(this, ResetParameterState, false);
				return false;
			}
			ResetStateAndValidate(ParameterState.HasValidValue, ParameterValidationError.NoErrors);

			return false;
		}

		/// <summary>
		/// Does nothing when the state already matches and the validator passes, so the validator
		/// is not rerun. If the target is a missing state but the validator passes and the
		/// parameter is nullable or a blank-allowed string, it is promoted to HasValidValue with no
		/// error.
		/// </summary>
		private void ResetStateAndValidate(ParameterState state, ParameterValidationError validationError)
		{
			if (_state != state || _validator?.IsValid == false)
			{
				_state = state;
				_validationState = validationError;
				_validator.Validate(new ParameterHolder(this));
				bool canBeBlank = _dataType == ParameterType.String && AllowBlank;
				if (state != ParameterState.HasValidValue && _validator.IsValid && (Nullable || canBeBlank))
				{
					_state = ParameterState.HasValidValue;
					_validationState = ParameterValidationError.NoErrors;
				}
			}
		}

		/// <summary>
		/// Fails only for a single-value, non-nullable parameter whose value is null or DBNull.
		/// </summary>
		private bool CheckNullableParameter(object value)
		{
			if (MultiValue || value != null && !(value is DBNull) || Nullable)
				return true;

			UpdateState(ParameterValidationError.NullValueAssignedToNonNullableParameter);
			return false;
		}

		/// <summary>
		/// Fails only when a single-value string parameter that allows neither blank nor null holds
		/// a value whose text is empty. A null value passes here because its text is null, not
		/// empty.
		/// </summary>
		private bool CheckBlankParameter(object value)
		{
			if (MultiValue || _dataType != ParameterType.String || (value?.ToString() != string.Empty || AllowBlank || Nullable))
				return true;

			UpdateState(ParameterValidationError.BlankValueAssignedToNonBlankParameter);
			return false;
		}

		/// <summary>
		/// Null and DBNull pass, leaving them to the nullable check. Otherwise the value's runtime
		/// type must map to this parameter's type exactly, with no conversion.
		/// </summary>
		private bool CheckDataType(object value)
		{
			if (value == null || value is DBNull || CheckParameterHasValidDataType(value))
				return true;

			UpdateState(ParameterValidationError.InvalidDataTypeForParameter);
			return false;
		}

		/// <summary>
		/// Only demotes a valid state, so a waiting parameter stays waiting. Only direct dependents
		/// are reset here. The message is looked up in resources by the error's enum name.
		/// </summary>
		private void UpdateState(ParameterValidationError validationError)
		{
			if (_state == ParameterState.HasValidValue)
			{
				_state = ParameterState.MissingValidValue;
			}
			foreach (var obj in DependentParameters)
			{
				Parameter dependentParameter = (Parameter)obj;
				ResetParameterState(dependentParameter);
			}
			_errorMessage = GrapeCity.ActiveReports.Rendering.Properties.Resources.ResourceManager.GetString(validationError.ToString());
			_validationState = validationError;
		}

		private bool CheckParameterHasValidDataType(object value)
		{
			return DetermineParameterType(value) == _dataType;
		}

		/// <summary>
		/// The state is set before the reload, so ValidateAndUpdateDependents does not skip the
		/// parameter as waiting.
		/// </summary>
		private static void SetParameterState(Parameter parameter, ParameterState state)
		{
			parameter.SetState(state);
			parameter.Values.Clear();
			parameter.ValidateAndUpdateDependents();
		}

		/// <summary>
		/// Drops the loaded valid and default lists but keeps the current values.
		/// </summary>
		private static void ResetParameterState(Parameter p)
		{
			p.ResetValidValues();
			p.ResetDefaultValues();
			p.SetState(ParameterState.HasOutstandingDependencies);
		}

		/// <summary>
		/// Walks DependentParameters depth-first and uses the visited set to stop cycles. The
		/// starting parameter gets the action only when includeSelf is true. Example: with A→B→C
		/// and A→C, starting at A applies the action to B and C once each.
		/// </summary>
		private static void UpdateDependencies(Parameter parameter, Action<Parameter> action, bool includeSelf, ICollection<Parameter> visited = null)
		{
			if (parameter == null)
			{
				return;
			}
			if (includeSelf)
			{
				action(parameter);
			}
			if (visited == null)
			{
				visited = new HashSet<Parameter>();
			}
			foreach (var obj in parameter.DependentParameters)
			{
				var dependentParameter = (Parameter)obj;
				if (!visited.Contains(dependentParameter))
				{
					visited.Add(dependentParameter);
					UpdateDependencies(dependentParameter, action, true, visited);
				}
			}
		}

		public ParameterValidationError ValidationState
		{
			get
			{
				// This parameter's own check error takes precedence over the validator's.
				if (_validationState != ParameterValidationError.NoErrors)
				{
					return _validationState;
				}
				if (_validator != null)
				{
					return _validator.ValidationState;
				}
				return ParameterValidationError.NoErrors;
			}
		}

		public string ErrorMessage
		{
			get
			{
				if (!string.IsNullOrEmpty(_errorMessage))
				{
					return _errorMessage;
				}
				if (_validator != null)
				{
					return _validator.ErrorMessage;
				}
				return string.Empty;
			}
		}

		internal bool IsValid
		{
			get
			{
				if (_validationState != ParameterValidationError.NoErrors)
				{
					return false;
				}
				if (_validator != null)
				{
					return _validator.IsValid;
				}
				return _state == ParameterState.HasValidValue;
			}
		}

		/// <summary>
		/// If any parameter this one depends on lacks a valid value, marks this one as waiting and
		/// stops. Otherwise it clears all three lists and reloads them through the callback, unless
		/// reloading is skipped.
		/// </summary>
		internal void ValidateAndUpdateDependents()
		{
			foreach (var myDependency in _myDependencies)
			{
				if (myDependency.State != ParameterState.HasValidValue)
				{
					SetState(ParameterState.HasOutstandingDependencies);
					return;
				}
			}

			// A HasOutstandingDependencies state is not cleared here even once all dependencies
			// are valid. A caller that wants a reload must set another state first, as
			// SetParameterState does.
			if (_state == ParameterState.DynamicValuesUnavailable || _state == ParameterState.HasOutstandingDependencies)
				return;

			_validValues.Clear();
			_values.Clear();
			_defaultValue.Clear();
			if (_skipValidValuesCheck == false)
			{
				_resolveParameterValues?.Invoke(this);
			}
		}

		/// <summary>
		/// Returns the value unchanged when its runtime type already matches, except DateTime,
		/// which is always converted so DateOnly can drop the time. Sets failed when a non-string
		/// target gets null or an empty string, or when conversion throws; the unconverted value is
		/// then returned.
		/// </summary>
		internal static object ConvertValueToDataType(Parameter parameter, object paramValue, out bool failed)
		{
			failed = false;
			ParameterType parameterType = DetermineParameterType(paramValue);
			if (parameter.DataType == parameterType && parameterType != ParameterType.DateTime)
			{
				return paramValue;
			}

			if (parameter.DataType != ParameterType.String && (paramValue == null || (paramValue is string && string.IsNullOrEmpty(paramValue.ToString()))))
			{
				failed = true;
				return paramValue;
			}
			try
			{
				switch (parameter.DataType)
				{
					case ParameterType.String:
						paramValue = paramValue.ToString();
						break;
					case ParameterType.Integer:
						// Example: "42" gives 42L, "4.5" throws FormatException and sets failed,
						// and a number beyond the Int64 range throws OverflowException.
						paramValue = Convert.ToInt64(paramValue);
						break;
					case ParameterType.Float:
						paramValue = Convert.ToDouble(paramValue, CultureInfo.InvariantCulture);
						break;
					case ParameterType.DateTime:
						// With DateOnly set, the time of day is reset to midnight.
						paramValue = parameter.DateOnly ? Convert.ToDateTime(paramValue, CultureInfo.InvariantCulture).Date : Convert.ToDateTime(paramValue, CultureInfo.InvariantCulture);
						break;
					case ParameterType.Boolean:
						// Only strings are converted; a Boolean target given another type, such as
						// an int, gets it back unchanged with failed false.
						if (paramValue is string)
						{
							try
							{
								paramValue = Convert.ToBoolean(paramValue);
							}
							catch (FormatException)
							{
								// "Yes" and "no" in any case are accepted after Convert.ToBoolean
								// rejects them. Any other unrecognized string is returned as is,
								// and failed stays false.
								if (paramValue.ToString().Equals("yes", StringComparison.InvariantCultureIgnoreCase))
								{
									paramValue = true;
								}
								else if (paramValue.ToString().Equals("no", StringComparison.InvariantCultureIgnoreCase))
								{
									paramValue = false;
								}
							}
						}
						break;
				}
			}
			catch (InvalidCastException)
			{
				failed = true;
			}
			catch (FormatException)
			{
				failed = true;
			}
			catch (OverflowException)
			{
				failed = true;
			}
			if (failed && paramValue != null)
			{
				_ = paramValue.GetType().Name;
			}
			return paramValue;
		}

		/// <summary>
		/// Null, char and unlisted types map to String, TimeSpan counts as Integer, and decimal
		/// counts as Float.
		/// </summary>
		internal static ParameterType DetermineParameterType(object o)
		{
			if (o == null)
			{
				return ParameterType.String;
			}
			if (o is string || o is char)
			{
				return ParameterType.String;
			}
			if (o is bool)
			{
				return ParameterType.Boolean;
			}
			if (o is short || o is int || o is long || o is ushort || o is uint || o is ulong || o is byte || o is sbyte || o is TimeSpan)
			{
				return ParameterType.Integer;
			}
			if (o is DateTime)
			{
				return ParameterType.DateTime;
			}
			if (o is float || o is double || o is decimal)
			{
				return ParameterType.Float;
			}

			return ParameterType.String;
		}

		private void values_Changed(object sender, EventArgs e)
		{
			Validate();
		}

		/// <summary>
		/// Looks up a localized prompt under "&lt;name&gt;.Prompt", falling back to the given
		/// expression, and evaluates it without a report. If evaluation yields null, the
		/// expression's own string form is returned.
		/// </summary>
		private static string EvaluatePrompt(Report report, string reportParameterName, ExpressionInfo prompt)
		{
			var localizedPrompt = RomUtils.GetLocalizedValue(report, reportParameterName + ".Prompt", prompt, ExpressionInfo.FromString);
			if (localizedPrompt.IsNullOrEmpty())
			{
				return string.Empty;
			}
			var context = ReportEval.MakeContext(new ReportInformationService(null), new PageInfoService((GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport)null), null, null);
			return ReportEval.Evaluate(localizedPrompt, context)?.ToString() ?? (string)localizedPrompt;
		}
	}
}
