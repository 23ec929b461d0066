using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Core.Extensibility.Expressions;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using OrderByCondition = GrapeCity.ActiveReports.PageReportModel.OrderByCondition;
using OrderByDirection = GrapeCity.ActiveReports.PageReportModel.OrderByDirection;
using ReportParameter = GrapeCity.ActiveReports.PageReportModel.ReportParameter;
using EnableEmptyArray = GrapeCity.ActiveReports.PageReportModel.EnableEmptyArray;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Describes a report parameter.
	/// </summary>
	public sealed class Parameter
	{
		#region Fields

		/// <summary>
		/// Flags describing parameter properties.
		/// </summary>
		[Flags]
		private enum ParameterFlags
		{
			/// <summary>
			/// Multiline parameter.
			/// </summary>
			Multiline		= 0x01,

			/// <summary>
			/// DateOnly parameter.
			/// </summary>
			DateOnly		= 0x02,

			/// <summary>
			/// AllowBlank parameter.
			/// </summary>
			AllowBlank		= 0x04,

			/// <summary>
			/// Hidden parameter.
			/// </summary>
			Hidden			= 0x08,

			/// <summary>
			/// Nullable parameter.
			/// </summary>
			Nullable		= 0x10,

			/// <summary>
			/// MultiValue parameter.
			/// </summary>
			MultiValue		= 0x20,

			/// <summary>
			/// UsedInQuery parameter.
			/// </summary>
			UsedInQuery		= 0x40,

			/// <summary>
			/// Enable or disable empty arrays in paramenters.
			/// </summary>
			EnableEmptyArray = 0x80
		};

		/// <summary>
		/// Is it skip valid values check for instance parameters
		/// </summary>
		private bool _skipValidValuesCheck;
		private readonly Action<Parameter> _resolveParameterValues;
		private readonly ReportParameter _rdlParameter;
		private ParameterValidationError _validationState = ParameterValidationError.NoErrors;
		private readonly OrderByCondition _orderByCondition;
		private readonly OrderByDirection _orderByDirection;
		private readonly string _displayFormat;
		private readonly ParameterFlags _flags;
		#endregion

		/// <summary>
		/// Creates a new <see cref="Parameter"/> instance.
		/// </summary>
		[Obsolete("To be removed in the next version.")]
		public Parameter(Report report, ReportParameter rParameter, IParameterInfo parameterInfo)
			: this(rParameter, parameterInfo.ResolveParameterValues, EvaluatePrompt(report, rParameter.Name, rParameter.Prompt))
		{
		}

		/// <summary>
		/// Builds a parameter backed by an RDL definition; while that definition is present, the
		/// flag, name and order-by properties read from it rather than from _flags or _name.
		/// </summary>
		internal Parameter(ReportParameter rParameter, Action<Parameter> resolveParameterValues, string prompt = null, string displayFormat = null)
		{
			//we need to initialize values from the very beginning,
			//in order not to call points dependent on parameters for each value separately
			_values = new ParameterValueCollection(rParameter.MultiValue);
			_values.Changed += values_Changed;
			_rdlParameter = rParameter;
			_resolveParameterValues = resolveParameterValues;
			_name = rParameter.Name;
			_prompt = prompt;
			_displayFormat = displayFormat;
			// A missing ValidValues or OrderBy block falls back to the enum defaults instead of
			// throwing.
			_orderByCondition = rParameter.ValidValues?.OrderBy?.Condition ?? default(OrderByCondition);
			_orderByDirection = rParameter.ValidValues?.OrderBy?.Direction ?? default(OrderByDirection);
			// Any data type not listed here, including unknown ones, is treated as String.
			switch (rParameter.DataType)
			{
				case PageReportModel.ReportParameterDataType.Boolean:
					_dataType = ParameterType.Boolean;
					break;
				case PageReportModel.ReportParameterDataType.Integer:
					_dataType = ParameterType.Integer;
					break;
				case PageReportModel.ReportParameterDataType.Float:
					_dataType = ParameterType.Float;
					break;
				case PageReportModel.ReportParameterDataType.DateTime:
					_dataType = ParameterType.DateTime;
					break;
				default:
					_dataType = ParameterType.String;
					break;
			}

			var selectAllValue = rParameter.SelectAllValue;
			// A select-all value is built only when the expression is present and not an empty
			// string; otherwise SelectAllValue stays null.
			if (selectAllValue != null && !selectAllValue.IsEmptyString)
			{
				_selectAllValue = new ParameterValue(this)
				{
					Value = ReportEval.Evaluate(rParameter.SelectAllValue, null)
				};
			}
		}

		/// <summary>
		/// Same as the overload above, and also sets whether ValidateAndUpdateDependents skips
		/// resolving valid values.
		/// </summary>
		internal Parameter(ReportParameter rParameter, Action<Parameter> resolveParameterValues, string prompt, string displayFormat,bool skipValidValuesCheck) : this(rParameter, resolveParameterValues, prompt, displayFormat)
		{
			_skipValidValuesCheck = skipValidValuesCheck;
		}

		/// <summary>
		/// Builds a parameter with no RDL definition, so every flag property reads from _flags.
		/// _values here is the field initializer's collection, created without the multi-value
		/// argument.
		/// </summary>
		private Parameter(string name, string prompt, ParameterFlags flags, ParameterType dataType, ParameterState state, OrderByCondition orderByCondition, OrderByDirection orderByDirection, string displayFormat)
		{
			_name = name;
			_prompt = prompt;
			_flags = flags;
			_dataType = dataType;
			_state = state;
			_orderByCondition = orderByCondition;
			_orderByDirection = orderByDirection;
			_displayFormat = displayFormat;
			_values.Changed += values_Changed;
		}

		/// <summary>
		/// Constructs new RDlParameter instance with given properties
		/// </summary>
		[Obsolete("This overload must not be used. Use the overload with EnableEmptyArray parameter instead.")]
		public static Parameter Create(
			string name,
			ExpressionInfo prompt,
			ParameterType dataType,
			ParameterState state,
			bool nullable,
			bool allowBlank,
			bool hidden,
			bool multiValue,
			bool usedInQuery,
			bool multiline,
			bool dateOnly,
			OrderByCondition orderByCondition,
			OrderByDirection orderByDirection,
			Report report = null)
		{
			return Create(name, prompt, dataType, state, nullable, allowBlank, hidden, multiValue, usedInQuery, multiline, dateOnly,
				orderByCondition, orderByDirection, null, report, EnableEmptyArray.Disabled);
		}

		/// <summary>
		/// Constructs new Parameter instance with given properties
		/// </summary>
		/// <param name="enableEmptyArray">A value that indicates whether a parameter allows you to send an empty array as a value to a report.</param>
		public static Parameter Create(
			string name, 
			ExpressionInfo prompt, 
			ParameterType dataType, 
			ParameterState state, 
			bool nullable, 
			bool allowBlank,
			bool hidden, 
			bool multiValue, 
			bool usedInQuery, 
			bool multiline,
			bool dateOnly, 
			OrderByCondition orderByCondition, 
			OrderByDirection orderByDirection,
			Report report, 
			EnableEmptyArray enableEmptyArray)
		{
			return Create(name, prompt, dataType, state, nullable, allowBlank, hidden, multiValue, usedInQuery, multiline, dateOnly,
								orderByCondition, orderByDirection, null, report, enableEmptyArray);
		}

		public static Parameter Create(
			string name,
			ExpressionInfo prompt,
			ParameterType dataType,
			ParameterState state,
			bool nullable,
			bool allowBlank,
			bool hidden,
			bool multiValue,
			bool usedInQuery,
			bool multiline,
			bool dateOnly,
			OrderByCondition orderByCondition,
			OrderByDirection orderByDirection,
			ExpressionInfo displayFormat,
			Report report = null)
		{
			return Create(name, prompt, dataType, state, nullable, allowBlank, hidden, multiValue, usedInQuery, multiline, dateOnly,
							orderByCondition, orderByDirection, displayFormat, report, EnableEmptyArray.Disabled);
		}

		public static Parameter Create(
			string name,
			ExpressionInfo prompt,
			ParameterType dataType,
			ParameterState state,
			bool nullable,
			bool allowBlank,
			bool hidden,
			bool multiValue,
			bool usedInQuery,
			bool multiline,
			bool dateOnly,
			OrderByCondition orderByCondition,
			OrderByDirection orderByDirection,
			ExpressionInfo displayFormat,
			Report report,
			EnableEmptyArray enableEmptyArray)
		{
			// EnableEmptyArray is only set together with MultiValue; an enabled empty-array option
			// on a single-value parameter is dropped.
			var flags = ((nullable ? ParameterFlags.Nullable : 0)
				| (allowBlank ? ParameterFlags.AllowBlank : 0)
				| (hidden ? ParameterFlags.Hidden : 0)
				| (multiValue ? ParameterFlags.MultiValue : 0)
				| (usedInQuery ? ParameterFlags.UsedInQuery : 0)
				| (multiline ? ParameterFlags.Multiline : 0)
				| (dateOnly ? ParameterFlags.DateOnly : 0)
				| ((enableEmptyArray == EnableEmptyArray.Enabled) && multiValue ? ParameterFlags.EnableEmptyArray : 0));
			// The prompt and display format are evaluated once, here, and stored as plain strings.
			var prpt = EvaluatePrompt(report, name, prompt);
			var dspFormat = EvaluateDisplayFormat(report, name, displayFormat);
			var parameter = new Parameter(name, prpt, flags, dataType, state, orderByCondition, orderByDirection, dspFormat);
			return parameter;
		}

		#region ParameterFlags

		/// <summary>
		/// Gets whether parameter is multiline.
		/// </summary>
		public bool Multiline
			=> _rdlParameter != null ? _rdlParameter.Multiline : (_flags & ParameterFlags.Multiline) != 0;

		/// <summary>
		/// Gets whether parameter is dateonly.
		/// </summary>
		public bool DateOnly
			=> _rdlParameter != null ? _rdlParameter.DateOnly : (_flags & ParameterFlags.DateOnly) != 0;

		public string DisplayFormat => _displayFormat;

		/// <summary>
		/// Gets whether parameter allows blank value.
		/// </summary>
		public bool AllowBlank
			=> _rdlParameter != null ? _rdlParameter.AllowBlank : (_flags & ParameterFlags.AllowBlank) != 0;

		/// <summary>
		/// Gets whether parameter allows sending empty arrays to a report.
		/// </summary>
		public EnableEmptyArray EnableEmptyArray
			=> _rdlParameter != null ? _rdlParameter.EnableEmptyArray : (_flags & ParameterFlags.EnableEmptyArray) != 0 ? EnableEmptyArray.Enabled : EnableEmptyArray.Disabled;

		#endregion

		#region DataType

		/// <summary>
		/// Gets the type of the parameter.
		/// </summary>
		public ParameterType DataType => _dataType;
		private readonly ParameterType _dataType = ParameterType.String;

		#endregion

		#region DefaultValue

		/// <summary>
		/// Gets possible default values for the parameter.
		/// </summary>
		public ParameterValueCollection DefaultValues => _defaultValue;
		private readonly ParameterValueCollection _defaultValue = new ParameterValueCollection();

		/// <summary>
		/// Sets default values for the parameter.
		/// </summary>
		/// <param name="defaultValues">The collection containing default values to set.</param>
		internal void SetDefaultValues(IEnumerable<ParameterValue> defaultValues)
		{
			// Replaces the defaults instead of adding to them, so calling this twice does not
			// duplicate entries.
			ResetDefaultValues();
			foreach (var value in defaultValues)
			{
				_defaultValue.Add(value);
			}
		}

		/// <summary>
		/// Clears default values of the parameter.
		/// </summary>
		internal void ResetDefaultValues()
		{
			_defaultValue.Clear();
		}

		#endregion

		#region DependentOnMeParameters

		/// <summary>
		/// Gets the collection of parameters that depend on the current parameter.
		/// </summary>
		public ParameterCollection DependentParameters => _dependentOnMe;

		#endregion

		#region RdlParameter

		/// <summary>
		/// Gets RDL parameter.
		/// </summary>
		internal ReportParameter RdlParameter => _rdlParameter;

		#endregion

		#region MyDependencies

		/// <summary>
		/// Gets the parameters the current parameter depends on.
		/// </summary>
		internal ParameterCollection MyDependencies => _myDependencies;
		private readonly ParameterCollection _myDependencies = new ParameterCollection();

		/// <summary>
		/// Sets the parameter that the current parameter depends on.
		/// </summary>
		/// <param name="dependentParameter">The dependent parameter.</param>
		internal void SetMyDependentParameter(Parameter dependentParameter)
		{
			// Repeated registrations are ignored, so the dependency graph holds each edge once.
			if (!_myDependencies.Contains(dependentParameter))
				_myDependencies.Add(dependentParameter);
		}

		#endregion

		#region DependentOnMe

		private readonly ParameterCollection _dependentOnMe = new ParameterCollection();

		/// <summary>
		/// Sets the parameter that depends on the current parameter.
		/// </summary>
		/// <param name="dependentParameter">The dependent parameter.</param>
		internal void SetDependentOnMeParameter(Parameter dependentParameter)
		{
			// Repeated registrations are ignored, so each dependent is updated once per change.
			if (!_dependentOnMe.Contains(dependentParameter))
				_dependentOnMe.Add(dependentParameter);
		}

		#endregion

		#region MultiValue

		/// <summary>
		/// Gets whether the parameter contains a collection of values instead
		/// of a single value.
		/// </summary>
		public bool MultiValue
			=> _rdlParameter != null ? _rdlParameter.MultiValue : (_flags & ParameterFlags.MultiValue) != 0;

		#endregion

		#region Name

		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		public string Name => _rdlParameter != null ? _rdlParameter.Name : _name;
		private readonly string _name;

		#endregion

		#region Nullable

		/// <summary>
		/// Gets whether the parameter can be null.
		/// </summary>
		public bool Nullable
			=> _rdlParameter != null ? _rdlParameter.Nullable : (_flags & ParameterFlags.Nullable) != 0;

		#endregion

		#region Hidden

		/// <summary>
		/// Gets whether the parameter is hidden.
		/// </summary>
		public bool Hidden
			=> _rdlParameter != null ? _rdlParameter.Hidden : (_flags & ParameterFlags.Hidden) != 0;

		#endregion

		#region Prompt

		/// <summary>
		/// Gets the parameter prompt.
		/// </summary>
		public string Prompt => _prompt;
		private readonly string _prompt;

		/// <summary>
		/// Gets whether PromptUser has its value.
		/// </summary>
		public bool PromptUser => !string.IsNullOrEmpty(Prompt);

		#endregion

		#region State

		/// <summary>
		/// Returns validity of the parameter value.
		/// </summary>
		public ParameterState State => _state;
		private ParameterState _state = ParameterState.MissingValidValue;

		internal void SetState(ParameterState state)
		{
			_state = state;
		}

		#endregion

		#region QueryParameter

		/// <summary>
		/// Gets whether the parameter is to be used in query. 
		/// </summary>
		public bool QueryParameter
			=> _rdlParameter != null
				? _rdlParameter.UsedInQuery == PageReportModel.ReportParameterUsedInQuery.True
				: (_flags & ParameterFlags.UsedInQuery) != 0;

		#endregion
		#region OrderByCondition

		/// <summary>
		/// Gets the value based on which a list of valid values is to be ordered.
		/// </summary>
		public OrderByCondition OrderByCondition =>
			_rdlParameter?.ValidValues?.OrderBy?.Condition ?? _orderByCondition;

		#endregion
		#region OrderByDirection

		/// <summary>
		/// Gets the direction, either ascending or descending.
		/// </summary>
		public OrderByDirection OrderByDirection =>
			_rdlParameter?.ValidValues?.OrderBy?.Direction ?? _orderByDirection;

		#endregion

		#region ValidValues

		/// <summary>
		/// Gets possible values allowed for the parameter.
		/// </summary>
		public ParameterValueCollection ValidValues => _validValues;
		private readonly ParameterValueCollection _validValues = new ParameterValueCollection();

		/// <summary>
		/// Reruns the value resolver. A ParameterValueException from an invalid query is swallowed,
		/// leaving the current valid values as they are.
		/// </summary>
		public void RefreshParameterValues()
		{
			try
			{
				_resolveParameterValues?.Invoke(this);
			}
			catch (ParameterValueException)
			{
				//skip invalid query
			}
		}

		/// <summary>
		/// Gets whether the parameter defines a set of valid values.
		/// </summary>
		public bool DefinesValidValues
		{
			get
			{
				// Valid values already loaded count first. After that the RDL definition is read
				// when one is present.
				if (_validValues.Count > 0)
					return true;
				if (_rdlParameter?.ValidValues != null)
				{
					if (_rdlParameter.ValidValues.DataSetReference != null &&
						!string.IsNullOrEmpty(_rdlParameter.ValidValues.DataSetReference.DataSetName))
						return true;
					if (_rdlParameter.ValidValues.ParameterValues != null &&
						_rdlParameter.ValidValues.ParameterValues.Count > 0)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Sets valid values for the current instance.
		/// </summary>
		/// <param name="validValues">The collection of valid values to set.</param>
		internal void SetValidValues(IEnumerable<ParameterValue> validValues)
		{
			// Replaces the set instead of merging it, so earlier valid values never survive.
			ResetValidValues();
			foreach (var value in validValues)
			{
				_validValues.Add(value);
			}
		}

		/// <summary>
		/// Resets valid values for the current instance.
		/// </summary>
		internal void ResetValidValues()
		{
			_validValues.Clear();
		}
		#endregion

		#region CurrentValue

		private readonly ParameterValueCollection _values = new ParameterValueCollection();
		private readonly IParameterValidator _validator = new ParameterValidator();

		/// <summary>
		/// With no stored value this returns a new, detached ParameterValue. Writing to it has no
		/// effect unless the caller then adds it to _values, as the setters below do.
		/// </summary>
		private ParameterValue ParameterValue => _values.Count == 0 ? new ParameterValue(this) : _values[0];

		/// <summary>
		/// Gets or sets the current value of the parameter - the value assigned for the parameter.
		/// </summary>  
		public object CurrentValue
		{
			get
			{
				if (MultiValue)
				{
					var values = ValuesArray;
					// A multi-value parameter with no selections reports null rather than an empty
					// array.
					return values.Length == 0 ? null : values;
				}
				return ParameterValue.Value;
			}
			set
			{
				if (MultiValue)
				{
					var col = new ParameterValueCollection(true);
					// Input that is not an object[] (including null or a single scalar) leaves col
					// empty, so all selections are cleared.
					if (value is object[] values)
					{
						col.AddRange(values.Select(v => new ParameterValue(this, v, null)).ToArray());
					}
					SetValues(col);
				}
				else
				{
					var parameterValue = ParameterValue;
					parameterValue.Value = value;
					// The detached placeholder is stored only after its value is set, so the
					// Changed event fires once with the final value.
					if (_values.Count == 0)
					{
						_values.Add(parameterValue);
					}
				}
			}
		}

		#endregion

		#region SelectAllValue

		private readonly ParameterValue _selectAllValue;

		/// <summary>
		/// Gets a value used to construct a SelectAll label to pass to the report.
		/// </summary>
		public ParameterValue SelectAllValue => _selectAllValue;

		#endregion

		#region Label

		/// <summary>
		/// Gets the label of the current value, used for the multi-select results of a query.
		/// </summary>
		public string Label
		{
			get => ParameterValue.Label;
			set
			{
				var parameterValue = ParameterValue;
				parameterValue.Label = value;
				if (_values.Count == 0)
				{
					_values.Add(parameterValue);
				}
			}
		}

		internal bool HasLabel => ParameterValue.HasLabel;

		#endregion
		#region Value

		/// <summary>
		/// Clear and AddRange each raise Changed, so validation runs both on the empty state and on
		/// the new values.
		/// </summary>
		internal void SetValues(ParameterValueCollection values)
		{
			_values.Clear();
			_values.AddRange(values.Cast<ParameterValue>().ToArray());
		}

		/// <summary>
		/// Gets the selected values.
		/// </summary>         
		public ParameterValueCollection Values => _values;

		/// <summary>
		/// Gets the selected values as an array (on Values.ValuesArray).
		/// </summary>         
		public object[] ValuesArray
		{
			get
			{
				var values = new object[_values.Count];
				for (var i = 0; i < _values.Count; i++)
				{
					values[i] = _values[i].Value;
				}
				return values;
			}
		}

		/// <summary>
		/// Gets the selected labels as an array.
		/// </summary>
		public string[] LabelsArray
		{
			get
			{
				var labels = new string[_values.Count];
				for (var i = 0; i < _values.Count; i++)
				{
					labels[i] = _values[i].Label;
				}
				return labels;
			}
		}

		#endregion

		/// <summary>
		/// The order matters: empty-value handling comes first, then per-value null, blank and type
		/// checks, then the external validator. The first failing check stops validation, and its
		/// error state is kept.
		/// </summary>
		internal void Validate()
		{
			if (!CheckEmptyValues()) return;

			foreach (var parameterValue in _values)
			{
				// Each value is pointed back to this parameter before the checks so the validator
				// sees the right owner.
				parameterValue.Parameter = this;
				if (!CheckNullableParameter(parameterValue.Value)) return;
				if (!CheckBlankParameter(parameterValue.Value)) return;
				if (!CheckDataType(parameterValue.Value)) return;
			}

			_errorMessage = string.Empty;
			_validationState = ParameterValidationError.NoErrors;
			_validator.Validate(new ValidationContext(this));
			if (_validator.IsValid)
			{
				_state = ParameterState.HasValidValue;
				// A valid value pushes dependents back to MissingValidValue and clears their
				// values, so they re-resolve against the new value.
				UpdateDependencies(this, param => SetParameterState(param, ParameterState.MissingValidValue));
			}
			else if (_state != ParameterState.HasOutstandingDependencies)
			{
				_state = ParameterState.MissingValidValue;
				_validationState = _validator.ValidationState;
				UpdateDependencies(this, ResetParameterState);
			}
		}

		private bool CheckEmptyValues()
		{
			// A parameter with values, or one still waiting on dependencies, goes on to full
			// validation.
			if (((_values?.Count > 0) || (_state == ParameterState.HasOutstandingDependencies)))
				return true;
			var isEmptyStringAllowed = _dataType == ParameterType.String && AllowBlank;
			var isEmptyArrayAllowed = MultiValue && EnableEmptyArray == EnableEmptyArray.Enabled;
			// An empty value is acceptable when the parameter is not prompted (or is hidden) and
			// is nullable or accepts a blank string, or when empty arrays are enabled for a
			// multi-value parameter.
			if (((!PromptUser || Hidden) && (Nullable || isEmptyStringAllowed)) || isEmptyArrayAllowed)
			{
				ResetStateAndValidate(ParameterState.HasValidValue, ParameterValidationError.NoErrors);
				UpdateDependencies(this, param => SetParameterState(param, ParameterState.MissingValidValue));
			}
			else
			{
				ResetStateAndValidate(ParameterState.MissingValidValue, ParameterValidationError.NullValueAssignedToNonNullableParameter);
				UpdateDependencies(this, ResetParameterState);
			}
			// Always false: the empty case is fully handled here, so Validate must stop.
			return false;
		}

		private void ResetStateAndValidate(ParameterState state, ParameterValidationError validationState)
		{
			// Skips revalidation when the state is unchanged and the last validator run passed.
			// This avoids loops through the dependency updates.
			if (_state != state || _validator?.IsValid == false)
			{
				_state = state;
				_validationState = validationState;
				_validator.Validate(new ValidationContext(this));
				var isEmptyStringAllowed = _dataType == ParameterType.String && AllowBlank;
				var isEmptyArrayAllowed = MultiValue && EnableEmptyArray == EnableEmptyArray.Enabled;
				// The validator may still accept an empty value that the prompt rules rejected; a
				// nullable or blank-allowed parameter is then marked valid.
				if (state != ParameterState.HasValidValue && _validator.IsValid && (Nullable || isEmptyStringAllowed || isEmptyArrayAllowed))
				{
					_state = ParameterState.HasValidValue;
					_validationState = ParameterValidationError.NoErrors;
				}
			}
		}

		private bool CheckNullableParameter(object parameterValue)
		{
			// Multi-value parameters skip the null check here. DBNull counts as null.
			if (MultiValue || (parameterValue != null && !(parameterValue is DBNull) || Nullable))
			{
				return true;
			}

			UpdateState(ParameterValidationError.NullValueAssignedToNonNullableParameter);
			return false;
		}

		private bool CheckBlankParameter(object parameterValue)
		{
			// For a String parameter, null passes this check because null?.ToString() is null, not
			// empty; only an actual empty string is rejected.
			if (MultiValue || _dataType != ParameterType.String ||
				(parameterValue?.ToString() != string.Empty || AllowBlank || Nullable))
				return true;

			UpdateState(ParameterValidationError.BlankValueAssignedToNonBlankParameter);
			return false;
		}

		private bool CheckDataType(object parameterValue)
		{
			// Null and DBNull are left to the nullable check, so they never fail the type check.
			if (parameterValue == null || parameterValue is DBNull || CheckParameterHasValidDataType(parameterValue))
			{
				return true;
			}

			UpdateState(ParameterValidationError.InvalidDataTypeForParameter);
			return false;
		}

		private void UpdateState(ParameterValidationError state)
		{
			// Only a valid state is downgraded, so HasOutstandingDependencies and
			// DynamicValuesUnavailable are kept.
			if (_state == ParameterState.HasValidValue)
				_state = ParameterState.MissingValidValue;

			foreach (var s in DependentParameters)
			{
				// The value of this parameter does not match the required type,
				// so it's valid values and default values must be reset.
				ResetParameterState(s);
			}
			// The resource key is the enum member name, so renaming a ParameterValidationError
			// member changes which message is found.
			_errorMessage = Resources.ResourceManager.GetString(state.ToString());
			_validationState = state;
		}

		private bool CheckParameterHasValidDataType(object parameterValue)
		{
			// The type is checked against the runtime type with no conversion, so for an Integer
			// parameter the string "5" fails here.
			return DetermineParameterType(parameterValue) == _dataType;
		}

		private static void SetParameterState(Parameter parameter, ParameterState state)
		{
			parameter.SetState(state);
			parameter.Values.Clear();
			// Clearing the values raises Changed, which validates, before the dependents are
			// reloaded.
			parameter.ValidateAndUpdateDependents();
		}

		private static void ResetParameterState(Parameter parameter)
		{
			parameter.ResetValidValues();
			parameter.ResetDefaultValues();
			// Only dependents reached transitively are marked; the parameter that triggered this
			// is not.
			parameter.SetState(ParameterState.HasOutstandingDependencies);
		}

		/// <summary>
		/// Walks the dependent graph depth-first. checkedParameters guards against cycles and
		/// shared dependents, so each one is acted on at most once per call. The root is skipped
		/// unless updateSelf is set.
		/// </summary>
		private static void UpdateDependencies(Parameter parameter, Action<Parameter> action,
			bool updateSelf = false, ICollection<Parameter> checkedParameters = null)
		{
			if (parameter == null)
				return;
			if (updateSelf)
				action(parameter);
			if (checkedParameters == null)
				checkedParameters = new HashSet<Parameter>();

			foreach (var child in parameter.DependentParameters)
			{
				if (checkedParameters.Contains(child))
					continue;
				checkedParameters.Add(child);
				UpdateDependencies(child, action, updateSelf: true, checkedParameters);
			}
		}

		/// <summary>
		/// Returns the validation state of the parameter.
		/// </summary>
		public ParameterValidationError ValidationState
		{
			get
			{
				// An error recorded by the local checks takes precedence over the validator's
				// result.
				if (_validationState != ParameterValidationError.NoErrors)
					return _validationState;
				return _validator != null ? _validator.ValidationState : ParameterValidationError.NoErrors;
			}
		}

		/// <summary>
		/// Returns the error message for the current ValidationState
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				if (!string.IsNullOrEmpty(_errorMessage))
					return _errorMessage;
				return _validator != null ? _validator.ErrorMessage : string.Empty;
			}
		}

		internal bool IsValid
		{
			get
			{
				if (_validationState != ParameterValidationError.NoErrors)
					return false;
				// _validator is never null here because it is readonly and initialized, so the
				// state fallback is never reached.
				return _validator != null ? _validator.IsValid : _state == ParameterState.HasValidValue;
			}
		}

		private string _errorMessage = string.Empty;

		internal void ValidateAndUpdateDependents()
		{
			// If any parameter this one depends on lacks a valid value, this one waits, and
			// nothing is reloaded.
			foreach (var dependentParameter in _myDependencies)
			{
				if (dependentParameter.State != ParameterState.HasValidValue)
				{
					SetState(ParameterState.HasOutstandingDependencies);
					return;
				}
			}

			if (_state == ParameterState.DynamicValuesUnavailable)
				return;
			
			if (State == ParameterState.HasOutstandingDependencies)
				return;

			// Reset valid values, current values and default values
			_validValues.Clear();
			_values.Clear();
			_defaultValue.Clear();

			//if parameter not created from report then skip valid values check
			if(!_skipValidValuesCheck)
				_resolveParameterValues?.Invoke(this);
		}

		internal bool SkipValidValuesCheck
		{
			get
			{ 
				return _skipValidValuesCheck;  
			}
		}

		/// <summary>
		/// Converts to the declared type. Failure is reported through errorOccurred and the value
		/// is returned as it was (or partly converted) instead of throwing. A DateTime is always
		/// reprocessed so that DateOnly truncation applies; for example, 2020-05-01 13:00 becomes
		/// 2020-05-01 00:00.
		/// </summary>
		internal static object ConvertValueToDataType(Parameter parameter, object value, out bool errorOccurred)
		{
			errorOccurred = false;

			var realType = DetermineParameterType(value);
			if (parameter.DataType == realType && realType != ParameterType.DateTime)
				return value;

			// We don't want to convert NULL objects, or empty strings, to something that may
			// actually be valid since these values are only notified to us when something
			// that requires a value is missing.
			if (parameter.DataType != ParameterType.String && (value == null || (value is string && string.IsNullOrEmpty(value.ToString()))))
			{
				errorOccurred = true;
				return value;
			}

			try
			{
				switch (parameter.DataType)
				{
					case ParameterType.String:
						value = value.ToString();
						break;
					case ParameterType.Integer:
						// A Float or a TimeSpan input can end up here; Convert.ToInt64 rounds
						// doubles to the nearest even integer, so 2.5 becomes 2.
						value = Convert.ToInt64(value);
						break;
					case ParameterType.Float:
						value = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case ParameterType.DateTime:
						var asDateTime = value is DateTime dateTime ? dateTime : (value is string str && TryParseDate(str, out var anyKindDateTime) 
							? anyKindDateTime : Convert.ToDateTime(value, CultureInfo.InvariantCulture));
						value = parameter.DateOnly ? asDateTime.Date : asDateTime;
						break;
					case ParameterType.Boolean:
						if (value is string)
						{
							// Must convert Yes/No string values to Boolean
							try
							{
								// A string that is neither a bool literal nor yes/no is left
								// unchanged, and errorOccurred stays false.
								value = Convert.ToBoolean(value);
							}
							catch (FormatException)
							{
								if (value.ToString().Equals("yes", StringComparison.InvariantCultureIgnoreCase))
									value = true;
								else if (value.ToString().Equals("no", StringComparison.InvariantCultureIgnoreCase))
									value = false;
							}
						}
						break;
				}
			}
			catch (InvalidCastException)
			{
				errorOccurred = true;
			}
			catch (FormatException)
			{
				errorOccurred = true;
			}
			catch (OverflowException)
			{
				errorOccurred = true;
			}

			return value;
		}

		private static bool TryParseDate(string value, out DateTime result)
		{
			// RoundtripKind keeps the Kind implied by the string, for example a trailing Z gives a
			// UTC DateTime.
			return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result);
		}

		/// <summary>
		/// Maps runtime types to parameter types. TimeSpan counts as Integer, and null and unknown
		/// types count as String.
		/// </summary>
		internal static ParameterType DetermineParameterType(object value)
		{
			if (value == null)
				return ParameterType.String;

			if (value is string || value is char)
				return ParameterType.String;

			if (value is bool)
				return ParameterType.Boolean;

			if (value is short || 
				value is int || 
				value is long || 
				value is ushort || 
				value is uint || 
				value is ulong || 
				value is byte || 
				value is sbyte ||
				value is TimeSpan)
				return ParameterType.Integer;

			if (value is DateTime)
				return ParameterType.DateTime;

			if (value is float ||
				value is double || 
				value is decimal)
				return ParameterType.Float;

			return ParameterType.String;
		}

		/// <summary>
		/// Every change to the current values reruns full validation and the dependency updates.
		/// </summary>
		private void values_Changed(object sender, EventArgs e)
		{
			Validate();
		}


		internal static String EvaluatePrompt(Report report, string parameterName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo prompt)
		{
			return Evaluate(report, parameterName + ".Prompt", prompt);
		}

		internal static String EvaluateDisplayFormat(Report report, string parameterName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo prompt)
		{
			return Evaluate(report, parameterName + ".DisplayFormat", prompt);
		}

		private static String Evaluate(Report report, string localizationKey, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo prompt)
		{
			// The localized value for the key, when present, replaces the given expression.
			prompt = PageReportModel.RomUtils.GetLocalizedValue(report, localizationKey, prompt, ExpressionInfo.FromString);
			if (GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions.IsNullOrEmpty(prompt))
				return string.Empty;
			/* Use general information services that are not bound to any report here. 
			The ExpressionEnvironmentStack is also not of any interest here */
			var evaluationContext = ReportEval.MakeContext(
				new ReportInformationService((IReportInformationService)null),
				new PageInformationService((IReport)null),
				null,
				null);
			// A null result falls back to the expression's own text.
			return ReportEval.Evaluate(prompt, evaluationContext)?.ToString() ?? (string)prompt;
		}
	}
}
