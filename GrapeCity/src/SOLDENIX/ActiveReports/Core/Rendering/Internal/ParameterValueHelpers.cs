/*
 * Turns dataset records into parameter values, formats labels, and applies values supplied from
 * outside to a set of parameters. SaveParameterValues evaluates the label and value fields over
 * the records, with the dataset's filters and the current values of the parameter's dependencies
 * available by name. SetParametersValues first puts the parameters in an order where each comes
 * before the parameters listed as its dependents, then assigns the matching supplied values in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class ParameterValueHelpers
    {
        /// <summary>
        /// Null and DBNull become an empty string. A format is applied only when it is not blank
        /// and the value is IFormattable, using the current culture; for example, 1234.5 with "N1"
        /// gives "1,234.5" under en-US.
        /// </summary>
        public static string ConvertLabel(object value, string format)
        {
            if (value == null || value == System.DBNull.Value)
            {
                return string.Empty;
            }
            if (!string.IsNullOrWhiteSpace(format) && value is IFormattable formattable)
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }
            return value.ToString();
        }

        public static IEnumerable<ParameterValue> SaveParameterValues(Parameter parameter, IEnumerable<Record> records, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, string labelField, string valueField)
        {
            // Index 0 holds the label expression and index 1 the value expression; the r[0] and
            // r[1] reads below depend on this order.
            var expressions = new ExpressionInfo[2]
            {
                ExpressionBuilder.ToFieldExpression(labelField),
                ExpressionBuilder.ToFieldExpression(valueField)
            };
            // Dependency names are matched case-insensitively, and two dependencies whose names
            // differ only in case make Add throw.
            var valuesEx = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var myDependencies in parameter.MyDependencies)
            {
                valuesEx.Add(myDependencies.Name, myDependencies.CurrentValue);
            }
            // Select and Where are deferred, so ParameterValue objects are built whenever the
            // result is enumerated. A null value becomes DBNull, and multi-value parameters then
            // drop those entries.
            var values = ExpressionEvaluator2.EvalExpressions(records, dataSet.Filters, expressions, valuesEx).Select(
                r => new ParameterValue(parameter, r[1] ?? System.DBNull.Value,
                    ConvertLabel(r[0], parameter.DisplayFormat)));
            if (parameter.MultiValue)
            {
                values = values.Where(v => !(v.Value is System.DBNull));
            }
            return values;
        }

        public static void SetParametersValues(this IEnumerable<Parameter> parameters, GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter[] parametersValues)
        {
            // Null or empty input leaves every parameter as it is, and parameters with no matching
            // supplied value keep their current value.
            if (parametersValues == null || parametersValues.Length == 0)
            {
                return;
            }
            var dependentParameters = new List<Parameter>();
            InitParametersValues(parameters, dependentParameters);
            // Names are matched case-insensitively; supplied values whose names differ only in
            // case make ToDictionary throw.
            var valuesMapping = parametersValues.ToDictionary(v => v.Name, v => v, StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in dependentParameters)
            {
                if (valuesMapping.TryGetValue(parameter.Name, out var pv))
                {
                    parameter.CurrentValue = pv.Value;
                }
            }
        }

        /// <summary>
        /// Each parameter's dependents are handled first, and then the parameter is inserted at the
        /// front, so it ends up ahead of them. For example, if A lists B as a dependent, B is
        /// inserted to give [B], then A gives [A, B]; meeting B again later adds nothing.
        /// </summary>
        private static void InitParametersValues(IEnumerable<Parameter> parameters, IList<Parameter> dependentParameters)
        {
            foreach (var parameter in parameters)
            {
                InitParametersValues(parameter.DependentParameters, dependentParameters);
                if (!dependentParameters.Contains(parameter))
                {
                    dependentParameters.Insert(0, parameter);
                }
            }
        }
    }
}
