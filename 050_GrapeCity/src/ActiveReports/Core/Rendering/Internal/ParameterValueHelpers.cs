/*
 * Turns data set records into parameter values and assigns incoming values to parameters.
 * SaveParameterValues evaluates a label field and a value field per record, passing the current
 * values of the parameter's dependencies as expression parameters. SetParametersValues orders
 * parameters so each comes before its dependents, then assigns values matched by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal static class ParameterValueHelpers
  {
    public static string ConvertLabel(object label, string displayFormat)
    {
      if (label == null || label == DBNull.Value || label is VariantError)
      {
        return string.Empty;
      }

      // A format string applies only to IFormattable values and uses the current culture, e.g. 3.5
      // with "0.00" gives "3.50".
      if (!string.IsNullOrWhiteSpace(displayFormat) && label is IFormattable formattableValue)
      {
        return formattableValue.ToString(displayFormat, System.Globalization.CultureInfo.CurrentCulture);
      }

      return label.ToString();
    }

    public static IEnumerable<ParameterValue> SaveParameterValues(
      Parameter parameter,
      IEnumerable<Record> recordSet,
      IDataSet dataset,
      string labelField,
      string valueField)
    {
      ExpressionInfo[] expressions = new[]
      {
        labelField.ToFieldExpression(),
        valueField.ToFieldExpression()
      };

      var parameters = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
      foreach (var dependency in parameter.MyDependencies)
      {
        parameters.Add(dependency.Name, dependency.CurrentValue);
      }

      // Index 0 is the label field and index 1 the value field, as in the expressions array; a
      // null value becomes DBNull before the ParameterValue constructor converts it to the data
      // type.
      var parameterValues = recordSet!
        .EvalExpressions(dataset.Filters, expressions, parameters)
        .Select(values => new ParameterValue(parameter, values[1] ?? DBNull.Value, ConvertLabel(values[0], parameter.DisplayFormat)));

      if (parameter.MultiValue)
      {
        parameterValues = parameterValues.Where(pv => !(pv.Value is DBNull));
      }

      return parameterValues;
    }

    public static void SetParametersValues(
      this IEnumerable<Parameter> parameters,
      DataParameter[] parametersValues)
    {
      if (parametersValues == null || parametersValues.Length == 0)
      {
        return;
      }

      var orderedParameters = new List<Parameter>();
      OrderParameters(parameters, orderedParameters);

      var valuesDict = parametersValues.ToDictionary(
        pv => pv.Name,
        pv => pv,
        System.StringComparer.OrdinalIgnoreCase);

      foreach (var param in orderedParameters)
      {
        if (valuesDict.TryGetValue(param.Name, out DataParameter pv))
        {
          param.CurrentValue = pv.Value;
        }
      }
    }

    /// <summary>
    /// Recurses into DependentParameters before inserting a parameter at the front, so it lands
    /// ahead of its dependents: for A with dependent B, B goes in first giving [B], then A gives
    /// [A, B]. A parameter already placed by an earlier recursion is skipped.
    /// </summary>
    private static void OrderParameters(IEnumerable<Parameter> parameters, IList<Parameter> orderedParameters)
    {
      foreach (var parameter in parameters)
      {
        OrderParameters(parameter.DependentParameters, orderedParameters);

        if (orderedParameters.Contains(parameter))
          continue;

        orderedParameters.Insert(0, parameter);
      }
    }
  }
}
