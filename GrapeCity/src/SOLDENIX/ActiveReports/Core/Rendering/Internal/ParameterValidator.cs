/*
 * Decides whether a parameter's current value or values are among its valid values, and keeps the
 * outcome as a flag, an error state and a message that callers read after Validate. Single-value
 * parameters are matched by a linear scan. Multi-value parameters are matched against a dictionary
 * keyed by type-converted valid values, except for Float, which stays linear so a relative
 * tolerance can apply. On a match whose label differs, the parameter's label is overwritten with
 * the valid value's label.
 */
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Rendering.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	internal class ParameterValidator : IParameterValidator
	{
		private bool _isValid;

		/// <summary>
		/// Gets bool value indicating whether or not the parameter assigned value is valid
		/// Valid values are taken from ValidValues of the parameter
		/// </summary>
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
		}

		private ParameterValidationError _validationState;

		/// <summary>
		/// Validation state of the parameter
		/// </summary>
		public ParameterValidationError ValidationState
		{
			get
			{
				return _validationState;
			}
		}

		/// <summary>
		/// Starts as the not-validated message with _isValid false. A run cut short by the
		/// parameter's state keeps the previous message, so a validator that has never completed a
		/// full run reports this one.
		/// </summary>
		private string _errorMessage = Resources.ParameterNotValidated;

		/// <summary>
		/// Error message
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				if (!_isValid)
					return _errorMessage;
				return string.Empty;
			}
		}

		/// <summary>
		/// Validate which can check validvalues for all parameters
		/// </summary>
		/// <param name="holder"></param>
		public void Validate(ParameterHolder holder)
		{
			// Outstanding dependencies or unavailable dynamic values mark the parameter invalid.
			// The message and validation state are not reset, so they keep whatever the last full
			// run left.
			if (holder.Parameter.State == ParameterState.DynamicValuesUnavailable || holder.Parameter.State == ParameterState.HasOutstandingDependencies)
			{
				_isValid = false;
				return;
			}

			_errorMessage = string.Empty;
			_validationState = ParameterValidationError.NoErrors;

			// With no valid value list, any value, null included, is accepted.
			if ((holder.Parameter.ValidValues == null) || (holder.Parameter.ValidValues.Count == 0))
			{
				_isValid = true;
				return;
			}

			if (holder.Parameter.MultiValue)
			{
				validateMultiValue(holder.Parameter);
				return;
			}

			var pvToCompare = holder.Parameter;

			// Null or DBNull passes here only for nullable parameters. For a non-nullable one,
			// findInList still accepts it if the list holds a null entry.
			if ((pvToCompare?.CurrentValue == null || pvToCompare.CurrentValue is DBNull) && holder.Parameter.Nullable)
			{
				_isValid = true;
				return;
			}

			var dataType = holder.Parameter.DataType;

			// The callback writes the matched valid value's label back onto the parameter.
			_isValid = findInList(dataType, pvToCompare?.CurrentValue, pvToCompare?.Label, newLabel => pvToCompare.Label = newLabel, holder.Parameter.ValidValues.Cast<ParameterValue>());
			if (!_isValid)
			{
				_errorMessage = Resources.ParameterValueIsNotValid;
				_validationState = ParameterValidationError.ParameterValueIsNotValid;
			}
		}

		private void validateMultiValue(Parameter parameter)
		{
			_errorMessage = string.Empty;
			_validationState = ParameterValidationError.NoErrors;
			_isValid = true;

			var dataType = parameter.DataType;
			// Copied so the select-all entry is accepted without being added to the parameter's
			// own valid values.
			var validValues = parameter.ValidValues.Cast<ParameterValue>().ToList();
			if (parameter.SelectAllValue != null)
			{
				validValues.Add(parameter.SelectAllValue);
			}

			// a dictionary is far more performant than linear search when testing multiple values
			var hasNull = false;
			// Float skips the dictionary because tolerance-based equality cannot be expressed as a
			// hash key.
			var validValueDictionary = dataType == ParameterType.Float ? null : configureDictionary(validValues, dataType, out hasNull);

			// Stops at the first selected value that misses, leaving _isValid false; an empty
			// selection stays valid from the reset above.
			foreach (ParameterValue pvToCompare in parameter.Values)
			{
				_isValid = dataType == ParameterType.Float // `ParameterType.Float` ~ `double` ~ subject to imprecision
					? findInList(dataType, pvToCompare?.Value, pvToCompare?.Label, newLabel => pvToCompare.Label = newLabel, validValues)
					: findInDictionary(dataType, pvToCompare?.Value, pvToCompare?.Label, newLabel => pvToCompare.Label = newLabel, validValueDictionary, hasNull);

				if (!_isValid)
				{
					_errorMessage = Resources.ParameterValueIsNotValid;
					_validationState = ParameterValidationError.ParameterValueIsNotValid;
					break;
				}
			}
		}

		private static IDictionary<object, string> configureDictionary(IEnumerable<ParameterValue> validValues, ParameterType dataType, out bool hasNull)
		{
			var validValueDictionary = new Dictionary<object, string>();
			hasNull = false;

			foreach (var validValue in validValues)
			{
				var value = validValue?.Value;
				// Dictionary keys cannot be null, so null or DBNull valid values are recorded
				// through hasNull instead.
				if (value == null || value is DBNull)
				{
					hasNull = true;
					continue;
				}

				try
				{
					// Keys are normalized by type: for Integer, an Int32 5 and a string "5" both
					// become Int64 5 and match each other. A duplicate key keeps the last label.
					// Entries failing with FormatException are left out, while other conversion
					// exceptions propagate.
					validValueDictionary[convertValue(value, dataType)] = validValue.Label;
				}
				catch (FormatException) { }
			}

			return validValueDictionary;
		}

		private static object convertValue(object value, ParameterType dataType)
		{
			// Any type without a case throws InvalidOperationException.
			switch (dataType)
			{
				case ParameterType.String:
					return value.ToString();
				case ParameterType.DateTime:
					return Convert.ToDateTime(value);
				case ParameterType.Boolean:
					return Convert.ToBoolean(value);
				case ParameterType.Float:
					return Convert.ToDouble(value);
				case ParameterType.Integer:
					return Convert.ToInt64(value);
			}

			throw new InvalidOperationException();
		}

		private static bool findInDictionary(ParameterType dataType, object value, string label, Action<string> setLabel, IDictionary<object, string> validValues, bool hasNull)
		{
			var isNullOrDbNull = value == null || value is DBNull;
			// A null or DBNull selection matches only when the valid values contained a null
			// entry; it is never looked up as a key.
			if (isNullOrDbNull && hasNull)
				return true;

			// we have to handle non-nullable parameter with null default value explicitly
			// since we do not add a null ParameterValue in dictionaties
			if (isNullOrDbNull)
				return false;

			object key;
			try
			{
				// A value that cannot be converted to the parameter type counts as not valid
				// instead of aborting validation.
				key = convertValue(value, dataType);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
			{
				return false;
			}

			string validLabel;
			if (validValues.TryGetValue(key, out validLabel))
			{
				// Uses an invariant-culture comparison, so the label is rewritten only when the
				// texts differ under that culture.
				if (!string.Equals(validLabel, label, StringComparison.InvariantCulture))
					setLabel(validLabel);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Walks the valid values in order and returns at the first match. A null selection matches
		/// the first null or DBNull valid value without touching the label.
		/// </summary>
		private static bool findInList(ParameterType dataType, object value, string label, Action<string> setLabel, IEnumerable<ParameterValue> validValues)
		{
			var isNullOrDbNull = value == null || value is DBNull;
			foreach (var validValue in validValues)
			{
				if ((validValue?.Value == null || validValue.Value is DBNull) && isNullOrDbNull)
					return true;

				if (valuesEqual(dataType, validValue?.Value, value))
				{
					if (!string.Equals(validValue.Label, label, StringComparison.InvariantCulture))
						setLabel(validValue.Label);
					return true;
				}
			}

			return false;
		}

		private static bool valuesEqual(ParameterType dataType, object left, object right)
		{
			// Null or DBNull on either side is never equal here; the callers handle null-to-null
			// matching themselves.
			var isPvNullOrDbNull = left == null || left is DBNull;
			var isValidValueNullOrDbNull = right == null || right is DBNull;
			if (isPvNullOrDbNull || isValidValueNullOrDbNull)
				return false;

            try
            {
                switch (dataType)
                {
                    case ParameterType.String:
                        return left.ToString() == right.ToString();
                    case ParameterType.DateTime:
                        return Convert.ToDateTime(left) == Convert.ToDateTime(right);
                    case ParameterType.Boolean:
                        return Convert.ToBoolean(left) == Convert.ToBoolean(right);
                    case ParameterType.Float:
                        // Tolerance is 1e-5 of the valid value's magnitude. With left 100.0 and
                        // right 100.0005, the difference 0.0005 is at most 0.001, so they match; a
                        // left of 0 matches only an exact 0.
                        return Math.Abs(Convert.ToDouble(left) - Convert.ToDouble(right)) <= Math.Abs(Convert.ToDouble(left)) * 1e-5;
                    case ParameterType.Integer:
                        return Convert.ToInt64(left) == Convert.ToInt64(right);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { }

			// Conversion failures and types without a case return false instead of throwing.
			return false;
		}
	}
}
