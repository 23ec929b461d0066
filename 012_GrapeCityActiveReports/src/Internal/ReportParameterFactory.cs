/*
 * Turns page-report parameter definitions into a runtime Parameters object. CreateParameters first
 * builds one Parameter per definition. For each it derives the parameter type, an initial validity
 * state, and whether its default values reference any dataset query parameter. Only after every
 * parameter exists does SetDefaultValues evaluate the default-value expressions. It walks the
 * parameters in the order SortParams produces and resolves expressions through
 * DynamicParametersHost, which exposes the parameter collection under the name "Parameters".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Internal
{
    using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
    using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
    internal static class ReportParameterFactory
    {
        public static Parameters CreateParameters(ICollection<ReportParameter> parameters, DataSetCollection dataSets)
        {
            var parameterCollection = new ParameterCollection();
            // A null definition list yields an empty Parameters, and the datasets are never
            // scanned.
            if(parameters == null)
                return new Parameters(parameterCollection);
            // Query parameters are gathered once from all datasets and reused in the IsUsedInQuery
            // check of every report parameter.
            var queryParameters = GetQueryParameters(dataSets);
            foreach (var reportParameter in parameters)
            {
                var name = reportParameter.Name;
                var expr = reportParameter.Prompt;
                var paramType = GetParameterType(reportParameter.DataType);
                var paramState = GetParameterState(reportParameter);
                var nullable = reportParameter.Nullable;
                var allowBlank = reportParameter.AllowBlank;
                var isHidden = reportParameter.Hidden;
                var multivalue = reportParameter.MultiValue;
                // True when any default-value expression references a parameter whose name matches
                // a dataset query parameter; a parameter with no defaults gives false.
                var isUsedInQuery = IsUsedInQuery(queryParameters, reportParameter?.DefaultValue?.Values);
                var multiline = reportParameter.Multiline;
                var dateOnly = reportParameter.DateOnly;
                // When ValidValues or its OrderBy is missing, the sort condition and direction
                // fall back to their enum default values.
                parameterCollection.Add(Parameter.Create(name, expr, paramType, paramState, nullable, allowBlank, isHidden, multivalue, isUsedInQuery, multiline, dateOnly, reportParameter.ValidValues?.OrderBy?.Condition ?? default,
                    reportParameter.ValidValues?.OrderBy?.Direction ?? default, reportParameter.DisplayFormat, enableEmptyArray: reportParameter.EnableEmptyArray));
            }
            // Defaults are evaluated only after the loop because a default expression may
            // reference other parameters, which must already be in the collection.
            SetDefaultValues(parameterCollection, parameters);
            return new Parameters(parameterCollection);
        }
        /// <summary>
        /// Evaluates each parameter's default-value expressions and appends the results to its
        /// Values, visiting parameters in the order built by SortParams.
        /// </summary>
        private static void SetDefaultValues(ParameterCollection parameterCollection, ICollection<ReportParameter> parameters)
        {
            var sortedParameters = new List<Parameter>();
            SortParams(parameterCollection, sortedParameters);
            var evalhelper = new DynamicParametersHost(parameterCollection);
            foreach (var parameter in sortedParameters)
            {
                // The definition is matched by name, taking the first one if names repeat; a
                // parameter with no matching definition or no defaults gets no values.
                var reportParameter = parameters.FirstOrDefault(x => x.Name == parameter.Name);
                var defaultValues = reportParameter?.DefaultValue?.Values ?? new List<ExpressionInfo>();
                foreach (var value in defaultValues)
                {
                    // Expressions can resolve only the "Parameters" name through evalhelper; any
                    // other identifier or function call gets null from the host.
                    var parameterValue = new ParameterValue {Value = value.Evaluate(evalhelper)};
                    parameter.Values.Add(parameterValue);
                }
            }
        }

        /// <summary>
        /// Orders parameters depth-first: a parameter's DependentParameters are placed first, then
        /// the parameter is inserted at the front ahead of them, and one already present is
        /// skipped. For A with dependent B in [A, B], the recursion yields [B], then A goes in
        /// front, giving [A, B]; two unrelated parameters [X, Y] come out reversed as [Y, X].
        /// </summary>
        private static void SortParams(IEnumerable<Parameter> parameters, IList<Parameter> result)
        {
            foreach (var parameter in parameters)
            {
                SortParams(parameter.DependentParameters, result);
                if(result.Contains(parameter)) 
                    continue;
                result.Insert(0, parameter);
            }
        }

        /// <summary>
        /// Without defaults, an empty valid-value list gives HasValidValue, while a non-empty or
        /// missing list gives HasInvalidValue, since the lifted comparison of a null count with 0
        /// is false.
        /// </summary>
        private static ParameterState GetParameterState(ReportParameter reportParameter)
        {
            if (reportParameter == null)
                return ParameterState.HasInvalidValue;
            if (reportParameter.DefaultValue == null || reportParameter.DefaultValue.Values == null || reportParameter.DefaultValue.Values.Count <= 0)
                return reportParameter.ValidValues?.ParameterValues?.Count <= 0 ? ParameterState.HasValidValue : ParameterState.HasInvalidValue;
            var parameterState = ParameterState.HasValidValue;
            foreach (var value in reportParameter.DefaultValue.Values)
            {
                // Null defaults are ignored, so a list holding only nulls stays HasValidValue.
                if (value == null)
                    continue;
                var validValues = reportParameter.ValidValues;
                // A default fails when a non-empty valid-value list has no entry whose Value
                // equals it; an empty list imposes no restriction.
                if (validValues != null &&
                    validValues.ParameterValues != null && validValues.ParameterValues.Count > 0 && validValues.ParameterValues.FirstOrDefault(x => x.Value == value) == null)
                    parameterState = ParameterState.HasInvalidValue;
                // A later valid default never resets the state, so one bad default marks the whole
                // parameter invalid.
                if (!value.IsValid())
                    parameterState = ParameterState.HasInvalidValue;
            }
            return parameterState;
        }
        private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, IList<ExpressionInfo> defaultValues)
        {
            if (queryParameters == null || queryParameters.Count() <= 0 || (defaultValues == null || defaultValues.Count <= 0))
                return false;
            foreach (var expression in defaultValues)
            {
                if (IsUsedInQuery(queryParameters, expression))
                    return true;
            }
            return false;
        }

        private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, ExpressionInfo expression)
        {
            if (queryParameters == null || queryParameters.Count() <= 0 || expression == null)
                return false;
            // A match means the default expression reads a report parameter whose name also
            // appears as a query parameter of some dataset.
            var referencedParams = expression.GetReferencedParameters();
            if (referencedParams == null || referencedParams.Length == 0)
                return false;
            foreach (var paramName in referencedParams)
            {
                if (queryParameters.FirstOrDefault(p => p.Name == paramName) != null)
                    return true;
            }
            return false;
        }

        private static IReadOnlyCollection<QueryParameter> GetQueryParameters(DataSetCollection dataSets)
        {
            var result = new List<QueryParameter>();
            if (dataSets == null || dataSets.Count <= 0)
                return result;
            // Datasets without a Query contribute nothing, and null entries in a query's parameter
            // list are dropped.
            var dyndatasets = dataSets.Where(ds => ds.Query != null);
            foreach (var dataSet in dyndatasets)
            {
                result.AddRange(dataSet.Query.QueryParameters.Where(queryParameter => queryParameter != null));
            }
            return result;
        }

        private static ParameterType GetParameterType(ReportParameterDataType parameterType)
        {
            // DateTime maps to Date, and any data type not listed here falls back to String.
            switch (parameterType)
            {
                case ReportParameterDataType.Boolean:
                    return ParameterType.Boolean;
                case ReportParameterDataType.DateTime:
                    return ParameterType.Date;
                case ReportParameterDataType.Float:
                    return ParameterType.Float;
                case ReportParameterDataType.Integer:
                    return ParameterType.Int;
                default:
                    return ParameterType.String;
            }
        }
        /// <summary>
        /// Evaluation context for default expressions. GetValue answers only the name "Parameters",
        /// returning a Parameters wrapper built from the collection being filled, and returns null
        /// for every other name. Invoke returns null for every function.
        /// </summary>
        private class DynamicParametersHost : IDynamicObject
        {
            readonly Parameters _parametersProxy;
            public DynamicParametersHost(ParameterCollection parameterCollection)
            {
                _parametersProxy = new Parameters(parameterCollection);
            }
            public object GetValue(string name)
            {
                if (name != "Parameters")
                    return null;
                return _parametersProxy;
            }

            public object Invoke(string name, object[] args)
            {
                return null;
            }
        }
    }
}
