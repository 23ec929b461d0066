/*
 * Builds the dependency graph between report parameters. It scans each parameter's default values
 * and valid values for parameter references, including dataset queries, filters, data-source
 * connection strings and list constants, and records a two-way link for every match.
 * MarkQueryParameters flags parameters that query parameters refer to. CheckOnCyclicParameters
 * walks each parameter's MyDependencies and throws when any parameter can reach itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
    internal static class ParameterGraph
    {
        public static void SetParameterDependencies(ParameterCollection parameters, Func<string, IDataSet> getDataSet,
            Func<string, DataSource> getDataSource)
        {
            foreach (var parameter in parameters)
            {
                // The else-if below means a default value with a named dataset reference never has
                // its literal Values scanned.
                if (parameter.RdlParameter.DefaultValue != null)
                {
                    // Literal case: No additional dependencies exist.

                    // DataSource case
                    if (parameter.RdlParameter.DefaultValue.DataSetReference != null &&
                        !string.IsNullOrEmpty(parameter.RdlParameter.DefaultValue.DataSetReference.DataSetName))
                    {
                        // The DataSource for the DataSet might be parameterized.
                        var dataSet = getDataSet(parameter.RdlParameter.DefaultValue.DataSetReference.DataSetName);
                        // dataSet may be null here; SetDataSetDependencies returns early in that
                        // case, and getDataSource then receives a null name, so the delegate must
                        // accept null.
                        SetDataSetDependencies(parameter, parameters, dataSet);
                        var dataSource = getDataSource(dataSet?.Query?.DataSourceName);
                        // Evaluating the dataset requires its connection, so parameters referenced
                        // in the connect string also become dependencies of this parameter.
                        if (dataSource != null && dataSource.ConnectionProperties.ConnectString.HasParamsRefs())
                            SetExpressionInfoDependencies(parameter, parameters,
                                dataSource.ConnectionProperties.ConnectString);
                    }

                    // List case
                    else if (parameter.RdlParameter.DefaultValue.Values.Count > 0)
                        foreach (var value in parameter.RdlParameter.DefaultValue.Values)
                            SetExpressionInfoDependencies(parameter, parameters, value);
                }

                // Valid values are checked independently of default values, so one parameter can
                // gain dependencies from both sources.
                if (parameter.RdlParameter.ValidValues != null)
                {
                    // DataSetReference case
                    if (parameter.RdlParameter.ValidValues.DataSetReference != null &&
                        !string.IsNullOrEmpty(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName))
                    {
                        var dataSet = getDataSet(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName);
                        SetDataSetDependencies(parameter, parameters, dataSet);
                        var dataSource = getDataSource(dataSet?.Query?.DataSourceName);
                        if (dataSource != null && dataSource.ConnectionProperties.ConnectString.HasParamsRefs())
                            SetExpressionInfoDependencies(parameter, parameters,
                                dataSource.ConnectionProperties.ConnectString);
                    }

                    // ListConstantReference case
                    else if (parameter.RdlParameter.ValidValues.ParameterValues != null)
                        foreach (var listConstant in parameter.RdlParameter.ValidValues.ParameterValues)
                            if (listConstant != null)
                            {
                                // Null labels and values are skipped because
                                // SetExpressionInfoDependencies throws ArgumentNullException on a
                                // null expression.
                                if (listConstant.Label != null)
                                    SetExpressionInfoDependencies(parameter, parameters, listConstant.Label);
                                if (listConstant.Value != null)
                                    SetExpressionInfoDependencies(parameter, parameters, listConstant.Value);
                            }
                }
            }
        }

        /// <summary>
        /// Adds dependencies that come from a dataset. CommandText and query parameter values are
        /// scanned only when QueryParameters is non-null. Filter values are scanned even when Query
        /// is null.
        /// </summary>
        private static void SetDataSetDependencies(Parameter parameter, ParameterCollection parameters, IDataSet dataSet)
        {
            if (dataSet == null)
                return;

            if (dataSet.Query != null)
            {
                if (dataSet.Query.QueryParameters != null)
                {
                    // CommandText must be non-null here, since the callee rejects a null
                    // expression.
                    SetExpressionInfoDependencies(parameter, parameters, dataSet.Query.CommandText);

                    foreach (var param in dataSet.Query.QueryParameters)
                        if (param.Value != null)
                            SetExpressionInfoDependencies(parameter, parameters, param.Value);
                }
            }

            if (dataSet.Filters != null)
                foreach (var filter in dataSet.Filters)
                    if (filter.FilterValues != null)
                        foreach (var expr in filter.FilterValues)
                            SetExpressionInfoDependencies(parameter, parameters, expr);
        }

        /// <summary>
        /// Links parameter with every parameter that expr references. For example, if A's default
        /// query uses B, then B records A as dependent on it and A records B as its dependency.
        /// Names that are not found in the collection are skipped.
        /// </summary>
        private static void SetExpressionInfoDependencies(Parameter parameter, ParameterCollection parameters,
            Enterprise.Data.Expressions.ExpressionInfo expr)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));
            if (expr == null)
                throw new ArgumentNullException(nameof(expr));

            foreach (var parameterName in expr.GetReferencedParameters())
            {
                var referencedParameter = parameters[parameterName];
                if (referencedParameter == null)
                    continue;
                referencedParameter.SetDependentOnMeParameter(parameter);
                parameter.SetMyDependentParameter(referencedParameter);
            }
        }

        /// <summary>
        /// Sets UsedInQuery to True for each collection parameter referenced by any query parameter
        /// value. This method never resets the flag to another value.
        /// </summary>
        public static void MarkQueryParameters(ParameterCollection parameters,
            IEnumerable<QueryParameter> _queryParams)
        {
            foreach (var param in _queryParams)
                if (param.Value != null)
                    foreach (var name in param.Value.GetReferencedParameters())
                    {
                        var parameter = parameters[name];
                        if (parameter != null)
                            parameter.RdlParameter.UsedInQuery = ReportParameterUsedInQuery.True;
                    }
        }

        /// <summary>
        /// Throws on the first parameter found in a cycle. The error names the parameter by its
        /// prompt, or by its name when the prompt is empty.
        /// </summary>
        public static void CheckOnCyclicParameters(ParameterCollection parameters)
        {
            foreach (var param in parameters)
                if (CheckParametersOnCyclicDependencies(param, param.MyDependencies))
                    throw ReportParameterException.Cyclic(string.IsNullOrEmpty(param.Prompt)
                        ? param.Name
                        : param.Prompt);
        }

        private static bool CheckParametersOnCyclicDependencies(Parameter parameterToMatch,
            System.Collections.IEnumerable parameterDependencies)
        {
            return CheckParametersOnCyclicDependencies(parameterToMatch, parameterDependencies, new List<object>());
        }

        /// <summary>
        /// Depth-first search that reports whether parameterToMatch is reachable through the
        /// dependency chain. For A→B→C→A, starting at A it visits B, then C, finds A among C's
        /// dependencies and returns true. The visited list is shared for the whole search and
        /// compared by reference, so each parameter is expanded at most once and cycles that do not
        /// include A end the search.
        /// </summary>
        private static bool CheckParametersOnCyclicDependencies(Parameter parameterToMatch,
            System.Collections.IEnumerable parameterDependencies, List<object> visited)
        {
            return parameterDependencies.Cast<Parameter>().Any(dependency =>
            {
                // The cast to object forces a reference comparison, bypassing any == overload on
                // Parameter.
                if ((object)dependency == parameterToMatch)
                    return true;
                if (visited.Any(v => ReferenceEquals(v, dependency)))
                    return false;
                visited.Add(dependency);
                return CheckParametersOnCyclicDependencies(parameterToMatch, dependency.MyDependencies, visited);
            });
        }
    }
}
