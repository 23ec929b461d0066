using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.Expressions;
    using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    using Filter = GrapeCity.ActiveReports.PageReportModel.Filter;
    using G = GrapeCity.Enterprise.Data.DataEngine.Definitions;
    using D = GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
    static class ExpressionEvaluator2
    {
        public static IEnumerable<object[]> EvalExpressions(this IEnumerable<Record> sourceData, IList<Filter> filters,
            ExpressionInfo[] expressions, IDictionary<string, object> parameters)
        {
            // This builds a one-region report whose single list applies the converted filters and
            // evaluates the expressions.
            var model = new G.Report("Parameter",
                new G.Content(null,
                    new G.Region[] { CreateList(string.Empty, filters.ConvertFilters(parameters), expressions, null) }));
            // The records are registered under the name "dataset".
            var sourceDataSets = new Dictionary<string, IEnumerable<Record>>
                { { "dataset", sourceData } };
            // The cast relies on region 0 being the list built above. The result is one value
            // array per group of that list.
            return ((DataTree<object>.List)D.DataProcessor.Run(model, sourceDataSets).Scope.Regions[0]).Groups.Select(x => x.Values);
        }

        private static G.List CreateList(string expression, IEnumerable<G.Filter> queryFilters,
            IEnumerable<ExpressionInfo> expressions, IEnumerable<G.Sort> sortList = null)
        {
            return new G.List(
                expression,
                G.Content.Empty,
                queryFilters,
                new G.Group(null, null, null, null),
                sortList,
                new G.Content(expressions, null),
                false);
        }

        private static IEnumerable<G.Filter> ConvertFilters(this IList<GrapeCity.ActiveReports.PageReportModel.Filter> filters,
            IDictionary<string, object> parameters)
        {
            var queryFilters = new List<G.Filter>();
            foreach (var filter in filters)
            {
                var queryFilter = TryParseFilter(parameters, filter);

                if (queryFilter != null)
                {
                    queryFilters.Add(queryFilter);
                }
            }

            return queryFilters.ToArray();
        }

        private static G.Filter TryParseFilter(IDictionary<string, object> parameters, GrapeCity.ActiveReports.PageReportModel.Filter filter)
        {
            // The conversion is done by name, so every report operator must exist under the same
            // name in the data engine enum. Otherwise Enum.Parse throws.
            var filterOperator = (G.FilterOperator)Enum.Parse(typeof(G.FilterOperator), filter.Operator.ToString());
            List<ExpressionInfo> values = new List<ExpressionInfo>();
            // When the only value of an In filter is a Parameters reference whose supplied value
            // is an object[], each non-null element becomes its own filter value. Elements are
            // parsed as they are, without the quoting that ParseFilterValue adds.
            if (filter.Operator == GrapeCity.ActiveReports.PageReportModel.FilterOperator.In
                && filter.FilterValues.Count == 1
                && filter.FilterValues[0] is IdentifierExpressionInfo identifierExpression
                && identifierExpression.Qualifier is FunctionExpressionInfo expressionInfo
                && expressionInfo.Arguments.Length == 1
                && expressionInfo.Qualifier is IdentifierExpressionInfo { Identifier: "Parameters" }
                && parameters.TryGetValue(expressionInfo.Arguments[0].ToString(), out var dsArrayParameter)
                && dsArrayParameter is object[] parameterArray)
            {
                values.AddRange(parameterArray.Where(x => x != null).Select(x => ExpressionInfo.Parse(x.ToString())));
            }
            else
            {
                foreach (var filterValue in filter.FilterValues)
                {
                    var parsedValue = ParseFilterValue(filterValue, parameters);

                    // Values that become empty after substitution are dropped. If every value is
                    // dropped, the caller skips the whole filter instead of filtering on nothing.
                    if (!string.IsNullOrEmpty(parsedValue.Expression))
                    {
                        values.Add(parsedValue);
                    }
                }
            }

            // Returning null tells ConvertFilters to leave this filter out.
            if (!values.Any())
            {
                return null;
            }

            return new G.Filter(filter.FilterExpression, filterOperator, values.ToArray());
        }

        private static ExpressionInfo ParseFilterValue(ExpressionInfo filterValue, IDictionary<string, object> parameters)
        {
            var value = (string)filterValue;
            foreach (var parameter in parameters)
            {
                var val = parameter.Value?.ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    val = $"\"{val.Replace("\"", "\"\"")}\"";
                }
                // The trailing ".Value" keeps a key from matching a longer key that starts with
                // it. A null or empty parameter value removes the reference entirely. For example,
                // Region = North turns Parameters!Region.Value into "North" with the quotes.
                value = value.Replace("Parameters!" + parameter.Key + ".Value", val);
            }

            return (ExpressionInfo)value;

        }
    }
}
