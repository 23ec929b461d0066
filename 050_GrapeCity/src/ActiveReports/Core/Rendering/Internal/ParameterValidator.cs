/*
 * Checks a report parameter's current value or values against its valid values and keeps the
 * outcome in fields read by the IsValid, ValidationState and ErrorMessage properties. Validate
 * settles the early cases first: an unresolved state, no valid values, a nullable null and a
 * skipped check. It then sends single values to a linear ByType scan and multi-values to
 * ValidateMultiValue. Values are compared after conversion to the parameter's data type, and a
 * match whose label differs writes the valid value's label back onto the checked value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using ParameterType = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType;
using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class ParameterValidator:IParameterValidator
  {
    /// <summary>
    /// Because isValid starts false, ErrorMessage returns this until a Validate call gets past the
    /// parameter state check and resets it.
    /// </summary>
    string errorMessage = Resources.sbb;
    bool isValid;
    ParameterValidationError validationError;

    public void Validate(ValidationContext ctx)
    {
      // Reported invalid without resetting errorMessage or validationError, so both keep what was
      // last stored in them.
      if (ctx.Parameter.State == ParameterState.DynamicValuesUnavailable ||
        ctx.Parameter.State == ParameterState.HasOutstandingDependencies)
      {
        isValid = false;
        return;
      }

      errorMessage = string.Empty;
      validationError = ParameterValidationError.NoErrors;
      if (ctx.Parameter.ValidValues == null || ctx.Parameter.ValidValues.Count == 0)
      {
        isValid = true;
        return;
      }

      if (ctx.Parameter.MultiValue)
      {
        ValidateMultiValue(ctx.Parameter);
        return;
      }

      var pvToCompare = ctx.Parameter;
      // Null or DBNull is accepted here only for a nullable parameter; otherwise it goes on to the
      // scan, where it matches only a null entry.
      if ((pvToCompare?.CurrentValue == null || pvToCompare?.CurrentValue is DBNull) && ctx.Parameter.Nullable)
      {
        isValid = true;
        return;
      }

      // When the valid-values check is skipped, the value is accepted.
      if (ctx.Parameter.SkipValidValuesCheck)
      {
        isValid = true;
        return;
      }

      var dataType = ctx.Parameter.DataType;
      // The setter closes over the parameter, so a differing match label replaces the parameter's
      // Label.
      isValid = ByType(dataType, pvToCompare?.CurrentValue, pvToCompare?.Label, label => pvToCompare.Label = label, ctx.Parameter.ValidValues.Cast<ParameterValue>());
      if (!isValid)
      {
        errorMessage = Resources.sbc;
        validationError = ParameterValidationError.ParameterValueIsNotValid;
      }
    }

    void ValidateMultiValue(Parameter param)
    {
      errorMessage = string.Empty;
      validationError = ParameterValidationError.NoErrors;
      ParameterType dataType = param.DataType;
      var validValues = param.ValidValues.Cast<ParameterValue>().ToList();
      // Added to a local list only, so a value equal to SelectAllValue is accepted while
      // ValidValues stays unchanged.
      if (param.SelectAllValue != null)
      {
        validValues.Add(param.SelectAllValue);
      }

      var valuesHasNullValue = false;

      // Float keeps the linear scan because CompareByType accepts a relative tolerance that an
      // exact dictionary key lookup cannot reproduce; other types are matched by looking up the
      // converted value.
      IDictionary<object, string> validValuesDict = dataType == ParameterType.Float
        ? null
        : GetValidValuesDictionary(validValues, dataType, out valuesHasNullValue);

      // Stops at the first invalid value; earlier values may already have had their labels
      // rewritten.
      foreach (ParameterValue pvToCompare in param.Values)
      {
        isValid = dataType == ParameterType.Float ?
          ByType(dataType, pvToCompare?.Value, pvToCompare?.Label, label => pvToCompare.Label = label, validValues) :
          ByValidValueDictionary(dataType, pvToCompare?.Value, pvToCompare?.Label, label => pvToCompare.Label = label, validValuesDict, valuesHasNullValue);

        if (!isValid)
        {
          errorMessage = Resources.sbc;
          validationError = ParameterValidationError.ParameterValueIsNotValid;
          return;
        }
      }
    }

    /// <summary>
    /// Maps each valid value, converted to the comparison type, to its label. Null and DBNull
    /// entries only set valuesHasNullValue, entries failing with FormatException are left out, and
    /// a later entry with the same converted key replaces the earlier label.
    /// </summary>
    private static IDictionary<object, string> GetValidValuesDictionary(
      IEnumerable<ParameterValue> validValues, ParameterType dataType, out bool valuesHasNullValue)
    {
      var validValuesDictionary = new Dictionary<object, string>();
      valuesHasNullValue = false;

      foreach (ParameterValue pv in validValues)
      {
        var value = pv?.Value;
        if (value == null || value is System.DBNull)
        {
          valuesHasNullValue = true;
          continue;
        }

        try
        {
          validValuesDictionary[ToComparisonObject(value, dataType)] = pv.Label;
        }
        catch (FormatException)
        {
          //skip value that we cannot convert to comparison type
        }
      }

      return validValuesDictionary;
    }

    /// <summary>
    /// Converts to one CLR type per data type so keys match across runtime types: for Integer both
    /// 5 and "5" become 5L, for String 5 becomes "5". A VariantError becomes a FormatException,
    /// which callers treat as no match.
    /// </summary>
    private static object ToComparisonObject(object obj, ParameterType dataType)
    {
      if (obj is VariantError)
      {
        throw new FormatException();
      }

      switch (dataType)
      {
        case ParameterType.String:
          return obj.ToString();
        case ParameterType.DateTime:
          return Convert.ToDateTime(obj);
        case ParameterType.Boolean:
          return Convert.ToBoolean(obj);
        case ParameterType.Float:
          return Convert.ToDouble(obj);
        case ParameterType.Integer:
          return Convert.ToInt64(obj);
        default:
          throw new InvalidOperationException();
      }
    }

    private static bool ByValidValueDictionary(
      ParameterType dataType,
      object objValue,
      string objLabel,
      Action<string> setLabelAction,
      IDictionary<object, string> validValuesDictionary,
      bool valuesHasNullValue)
    {
      var isNullValueOrDB = objValue == null || objValue is DBNull;

      if (isNullValueOrDB && valuesHasNullValue)
      {
        return true;
      }

      if (isNullValueOrDB)
      {
        return false;
      }

      object comparisonValue;
      try
      {
        comparisonValue = ToComparisonObject(objValue, dataType);
      }
      catch (FormatException)
      {
        return false;
      }

      if (validValuesDictionary.TryGetValue(comparisonValue, out var newLabel))
      {
        if (!string.Equals(newLabel, objLabel, StringComparison.InvariantCulture))
        {
          setLabelAction(newLabel);
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns on the first match in list order, so with duplicate entries the first label wins.
    /// Null or DBNull matches a null entry; every other pair goes through CompareByType.
    /// </summary>
    private static bool ByType(
      ParameterType dataType,
      object objValue, string objLabel,
      Action<string> setLabelAction,
      IEnumerable<ParameterValue> validValues)
    {
      bool isNullValueOrDB = objValue == null || objValue is System.DBNull;

      foreach (var pvFromList in validValues)
      {
        if ((pvFromList?.Value == null || pvFromList.Value is System.DBNull) && isNullValueOrDB)
        {
          return true;
        }

        if (CompareByType(dataType, pvFromList?.Value, objValue))
        {
          if (!string.Equals(pvFromList.Label, objLabel, StringComparison.InvariantCulture))
          {
            setLabelAction(pvFromList.Label);
          }

          return true;
        }
      }

      return false;
    }

    private static bool CompareByType(ParameterType dataType, object valueFromList, object objValue)
    {
      var isNull1 = valueFromList == null || valueFromList is DBNull ||
                         valueFromList is VariantError;
      var isNull2 = objValue == null || objValue is DBNull ||
                         objValue is VariantError;
      if (isNull1 || isNull2)
      {
        return false;
      }
      try
      {
        switch (dataType)
        {
          case ParameterType.String:
            return valueFromList.ToString() == objValue.ToString();
          case ParameterType.DateTime:
            return Convert.ToDateTime(valueFromList) ==
                Convert.ToDateTime(objValue);
          case ParameterType.Boolean:
            return Convert.ToBoolean(valueFromList) == Convert.ToBoolean(objValue);
          case ParameterType.Float:
            // Tolerance is relative to the listed value: for 100.0 and 100.0005 the difference
            // 0.0005 is within 100 × 0.00001 = 0.001, so they match; a listed 0 leaves zero
            // tolerance and needs an exact match.
            return Math.Abs(Convert.ToDouble(valueFromList) - Convert.ToDouble(objValue)) <= Math.Abs(Convert.ToDouble(valueFromList)) * 0.00001;
          case ParameterType.Integer:
            return Convert.ToInt64(valueFromList) == Convert.ToInt64(objValue);
          default:
            return false;
        }
      }
      catch (FormatException)
      {
        return false;
      }
    }


    public bool IsValid
    {
      get { return isValid; }
    }

    public ParameterValidationError ValidationState
    {
      get { return validationError; }
    }

    public string ErrorMessage
    {
      get
      {
        if (!isValid)
          return errorMessage;

        return string.Empty;
      }
    }
  }
}
