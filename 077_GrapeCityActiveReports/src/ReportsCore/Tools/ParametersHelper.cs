/*
 * Builds the runtime Parameters collection from report-definition parameters. CreateParameters
 * first gathers every non-null query parameter across all datasets. For each report parameter it
 * then maps the data type, computes a validity state, checks whether any default value expression
 * references a query parameter, and copies the defaults evaluated as constants.
 */
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    public static class ParametersHelper
    {
        public static Parameters CreateParameters(IEnumerable<ReportParameter> parameters, DataSetCollection dataSets)
        {
            var paramCollection = new ParameterCollection();

            // A null parameter list yields an empty collection without looking at the datasets.
            if (parameters == null)
            {
                return new Parameters(paramCollection);
            }

            var queryParameters = GetQueryParameters(dataSets);

            foreach (var param in parameters)
            {
                var reportParameter = Parameter.Create(
                    param.Name,
                    param.Prompt,
                    GetParameterType(param.DataType),
                    GetParameterState(param),
                    param.Nullable,
                    param.AllowBlank,
                    param.Hidden,
                    param.MultiValue,
                    IsUsedInQuery(queryParameters, param?.DefaultValue?.Values),
                    param.Multiline,
                    param.DateOnly,
                    param.ValidValues?.OrderBy?.Condition ?? OrderByCondition.None,
                    param.ValidValues?.OrderBy?.Direction ?? OrderByDirection.Asc,
                    param.DisplayFormat,
                    /* report is used for resolving expressions */
                    null,
                    param.EnableEmptyArray
                    );
                // Each default expression is stored as its constant evaluation, in the same order
                // as the definition.
                if (param.DefaultValue?.Values != null)
                    foreach (var value in param.DefaultValue?.Values)
                        reportParameter.Values.Add(new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue { Value = value.EvalConst(false) });
                paramCollection.Add(reportParameter);
            }

            return new Parameters(paramCollection);
        }

        /// <summary>
        /// With no defaults, the state is HasValidValue only when a valid-values list exists and is
        /// empty. A lifted int? comparison with null is false, so a missing ValidValues or
        /// ParameterValues gives MissingValidValue, as does a list with, say, 3 entries. With
        /// defaults, the state starts as HasValidValue and becomes MissingValidValue for good once
        /// any non-null default is absent from a non-empty valid-values list, compared with ==, or
        /// fails IsValid; null defaults are skipped.
        /// </summary>
        private static ParameterState GetParameterState(ReportParameter reportParameter)
        {
            if (reportParameter == null)
            {
                return ParameterState.MissingValidValue;
            }

            if (reportParameter.DefaultValue?.Values == null || reportParameter.DefaultValue.Values.Count <= 0)
            {
                return reportParameter.ValidValues?.ParameterValues?.Count <= 0
                    ? ParameterState.HasValidValue
                    : ParameterState.MissingValidValue;
            }
            var ret = ParameterState.HasValidValue;
            foreach (var value in reportParameter.DefaultValue.Values)
            {
                if (value == null)
                {
                    continue;
                }

                var validValues = reportParameter.ValidValues;
                if (validValues?.ParameterValues != null && validValues.ParameterValues.Count > 0)
                {
                    if (validValues.ParameterValues.FirstOrDefault(p => p.Value == value) == null)
                    {
                        ret = ParameterState.MissingValidValue;
                    }
                }

                if (!value.IsValid())
                {
                    ret = ParameterState.MissingValidValue;
                }
            }

            return ret;
        }

        /// <summary>
        /// True only when both lists are non-empty and at least one default references a query
        /// parameter by name. For example, a default that references a parameter named Region marks
        /// the parameter as used when any dataset has a query parameter named Region.
        /// </summary>
        private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, IList<ExpressionInfo> values)
            => queryParameters != null && queryParameters.Count() > 0 && values != null && values.Count > 0 && values.Any(value => IsUsedInQuery(queryParameters, value));

        private static bool IsUsedInQuery(IEnumerable<QueryParameter> queryParameters, ExpressionInfo value)
        {
            if (queryParameters == null || queryParameters.Count() <= 0 || value == null)
            {
                return false;
            }

            var names = value?.GetReferencedParameters();
            if (names == null || names.Length == 0)
            {
                return false;
            }

            foreach (var paramName in names)
            {
                // Names are compared with string ==, which is ordinal and case-sensitive.
                if (queryParameters.FirstOrDefault(p => p.Name == paramName) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a flat list across all datasets, skipping null datasets and datasets without a
        /// query; the same name may appear once per dataset.
        /// </summary>
        private static IEnumerable<QueryParameter> GetQueryParameters(DataSetCollection dataSets)
        {
            var list = new List<QueryParameter>();

            if (dataSets == null || dataSets.Count <= 0)
            {
                return list;
            }

            foreach (var dataSet in dataSets)
            {
                if (dataSet == null || dataSet.Query == null)
                {
                    continue;
                }

                foreach (var queryParameter in dataSet.Query.QueryParameters)
                {
                    if (queryParameter != null)
                    {
                        list.Add(queryParameter);
                    }
                }
            }

            return list;
        }

        private static ParameterType GetParameterType(ReportParameterDataType type)
        {
            switch (type)
            {
                case ReportParameterDataType.Boolean:
                    return ParameterType.Boolean;
                case ReportParameterDataType.Integer:
                    return ParameterType.Integer;
                case ReportParameterDataType.DateTime:
                    return ParameterType.DateTime;
                case ReportParameterDataType.Float:
                    return ParameterType.Float;
                // Any other data type, including one without its own case, is treated as String.
                default:
                    return ParameterType.String;
            }
        }
    }
}
