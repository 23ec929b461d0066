/*
 * Builds the renderer's parameter collection from a page report's parameter definitions. Each
 * definition is copied field by field, and its data type is mapped to a renderer type. Its state
 * is derived from how its default values relate to its valid values. A flag is set when any
 * default-value expression references a name that matches a query parameter of any dataset.
 * Default values are evaluated as constants and attached in order, and a null parameter list gives
 * an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
    using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
    /// <summary>
    /// Class for work with report parameters.
    /// </summary>
    public static class ParametersHelper
    {
        /// <summary>
        /// Create parameters for rendering.
        /// </summary>
        /// <param name="parameters">Report parameters from PageReport.</param>
        /// <param name="dataSets">Datasets from PageReport.</param> 
        public static Parameters CreateParameters(IEnumerable<ReportParameter> parameters, DataSetCollection dataSets)
        {
            var parameterCollection = new ParameterCollection();

            if (parameters == null)
                return new Parameters(parameterCollection);

            // Collected once and shared by every parameter in the loop; a null or empty dataset
            // collection gives an empty list.
            IEnumerable<QueryParameter> queryParameters = GetQueryParameters(dataSets);
            foreach (var reportParameter in parameters)
            {
                var name = reportParameter.Name;
                ExpressionInfo prompt = reportParameter.Prompt;
                var type = GetParameterType(reportParameter.DataType);
                var state = GetParameterState(reportParameter);
                var nullable = reportParameter.Nullable;
                var allowBlank = reportParameter.AllowBlank;
                var hidden = reportParameter.Hidden;
                var multiValue = reportParameter.MultiValue;
                // True only when at least one default-value expression references a parameter
                // whose name equals some query parameter's Name; no defaults or no query
                // parameters give false.
                var usedInQuery = IsUsedInQuery(queryParameters, reportParameter?.DefaultValue?.Values);
#pragma warning disable 618
                var multiline = reportParameter.Multiline;
                var dateOnly = reportParameter.DateOnly;
#pragma warning restore 618

                // A missing ValidValues or OrderBy falls back to the default value of each
                // ordering enum.
                var parameter = Parameter.Create(name, prompt, type, state, nullable, allowBlank,
                    hidden, multiValue, usedInQuery, multiline, dateOnly, reportParameter?.ValidValues?.OrderBy?.Condition ?? default(OrderByCondition), 
                    reportParameter?.ValidValues?.OrderBy?.Direction ?? default(OrderByDirection), reportParameter.DisplayFormat);

                // A null DefaultValue or Values adds no default values.
                if (reportParameter?.DefaultValue?.Values != null)
                foreach (ExpressionInfo defaultValue in reportParameter?.DefaultValue?.Values)
                {
                    var item = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue();
                    // Each default expression is evaluated as a constant here, giving one
                    // ParameterValue per expression in collection order.
                    item.Value = defaultValue.EvalConst();
                    parameter.Values.Add(item);
                }

                parameterCollection.Add(parameter);
            }

            return new Parameters(parameterCollection);
        }

        private static ParameterState GetParameterState(ReportParameter p)
        {
            if(p == null)
                return ParameterState.MissingValidValue;

            // With no default values, the state depends only on the valid-values list. It is
            // HasValidValue only when that list exists and is empty, because a null list makes the
            // lifted comparison false, which leads to MissingValidValue.
            if(p.DefaultValue == null || p.DefaultValue.Values == null || p.DefaultValue.Values.Count <= 0)
            {
                if (p.ValidValues?.ParameterValues?.Count <= 0)
                    return ParameterState.HasValidValue;

                return ParameterState.MissingValidValue;
            }

            // Starts as valid and can only drop to MissingValidValue; null entries are skipped, so
            // defaults holding only null stay HasValidValue.
            ParameterState state = ParameterState.HasValidValue;
            foreach (var value in p.DefaultValue.Values)
            {
                if (value == null)
                    continue;

                // Applies only when a non-empty valid-values list exists: a default with no entry
                // whose Value compares == to it marks the state missing.
                if(p.ValidValues?.ParameterValues != null && p.ValidValues.ParameterValues.Count > 0 && p.ValidValues.ParameterValues.FirstOrDefault((e) => e.Value == value) == null)
                    state = ParameterState.MissingValidValue;

                // Independently of the valid-values check, a default expression that fails IsValid
                // also marks the state missing.
                if (!value.IsValid())
                    state = ParameterState.MissingValidValue;
            }

            return state;
        }

        private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, ExpressionInfoCollection collection)
        {
            if (queryParameters == null || queryParameters.Count() <= 0 || collection == null || collection.Count <= 0)
                return false;

            foreach (var exp in collection)
            {
                if (IsUsedInQuery(queryParameters, exp))
                    return true;
            }

            return false;
        }

        private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, ExpressionInfo expr)
        {
            if (queryParameters == null || queryParameters.Count() <= 0 || expr == null)
                return false;

            // Lists the parameter names the expression references; the first one that matches a
            // query parameter's Name ends the search with true.
            var items = expr.GetReferencedParameters();
            if (items == null || items.Length == 0)
                return false;

            foreach (var paramName in items)
            {
                var queryParam = queryParameters.FirstOrDefault((p) => p.Name == paramName);
                if (queryParam != null)
                    return true;
            }

            return false;
        }
        private static IEnumerable<QueryParameter> GetQueryParameters(DataSetCollection collection)
        {
            var res = new List<QueryParameter>();
            if (collection == null || collection.Count <= 0)
                return res;

            foreach (var item in collection)
            {
                // Datasets that are null or have no query are skipped, as are null entries in a
                // query's parameter list.
                if (item == null || item.Query == null)
                    continue;

                foreach (var queryParam in item.Query.QueryParameters)
                {
                    if (queryParam == null)
                        continue;

                    res.Add(queryParam);
                }

            }

            return res;
        }

        /// <summary>
        /// Only four data types map explicitly; every other value, including the string type
        /// itself, becomes ParameterType.String.
        /// </summary>
        private static ParameterType GetParameterType(ReportParameterDataType parameterType)
        {
            switch (parameterType)
            {
                case ReportParameterDataType.Boolean:
                    return ParameterType.Boolean;
                case ReportParameterDataType.DateTime:
                    return ParameterType.DateTime;
                case ReportParameterDataType.Float:
                    return ParameterType.Float;
                case ReportParameterDataType.Integer:
                    return ParameterType.Integer;
                default:
                    return ParameterType.String;
            }
        }
    }
}
