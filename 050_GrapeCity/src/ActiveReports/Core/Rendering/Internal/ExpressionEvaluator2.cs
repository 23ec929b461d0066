namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    #region Using Directives

    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.DataEngine.Definitions;
    using GrapeCity.Enterprise.Data.Expressions;

    using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;
    using Report = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;

    #endregion

    #endregion

    /// <summary>
    /// Evaluates expressions over in-memory records by wrapping them in a report with a single list
    /// and running that report through the data engine.
    /// </summary>
    internal static class ExpressionEvaluator2
    {
        // DataEngine does not support dataset parameters explicitly, so we have do some trick to be able
        // to use them in queries
        private const string DatasetName = "dataset";

        /// <summary>
        /// Evaluates relative/absolute expression order by dataset.
        /// </summary>
        /// <param name="recordSet">Records for evaluation.</param>
        /// <param name="filters">Dataset filters.</param>
        /// <param name="expressions">Expressions to evaluate.</param>
        /// <param name="parameterValues">Values of dataset parameters.</param>
        /// <returns>Collection of evaluated values.</returns>
        public static IEnumerable<object[]> EvalExpressions(this IEnumerable<Record> recordSet,
            IList<PageReportModel.Filter> filters, ExpressionInfo[] expressions, IDictionary<string, object> parameterValues)
        {
            // The report holds one unnamed list carrying the filters and expressions. That list is
            // the only region, which is why Regions[0] is read below.
            var result = new Report("Parameter",
                new Content(null,
                new[] { AddQuery(string.Empty, ApplyFilters(filters, parameterValues), expressions) }));

            // The records are registered under the fixed DatasetName key.
            var recordSets = new Dictionary<string, IEnumerable<Record>> { { DatasetName, recordSet } };

            // Each group of the list yields one row of values, in the order of the expressions.
            // The cast throws if the region is not a List tree.
            return
                (((DataTree<object>.List)DataProcessor.Run(result, recordSets).Scope.Regions[0]).Groups)
                    .Select(scope => scope.Values);
        }

        /// <summary>
        /// Adds the query.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="expressions">The expressions.</param>
        /// <returns>List.</returns>
        private static List AddQuery(string name, IEnumerable<Filter> filters, IEnumerable<ExpressionInfo> expressions, IEnumerable<Sort> sorts = null)
        {
            // No header content is given, and sorts stays null unless a caller passes them.
            return new List(name,
                Def.Content.Empty,
                filters,
                new Group(),
                sorts,
                new Content(expressions),
                false);
        }

        /// <summary>
        /// Applies the filters.
        /// </summary>
        /// <param name="filters">The filters.</param>
        /// <param name="parameterValues">Dictionary containing report parameter values indexed by their names</param>
        /// <returns>IEnumerable&lt;Filter&gt;.</returns>
        private static IEnumerable<Filter> ApplyFilters(IList<PageReportModel.Filter> filters, IDictionary<string, object> parameterValues)
        {
            var dataTreeFilters = new List<Def.Filter>();

            foreach (var filter in filters)
            {
                var dataFilter = ApplyFilter(parameterValues, filter);
                if (dataFilter != null)
                    dataTreeFilters.Add(dataFilter);
            }

            return dataTreeFilters.ToArray();
        }

        /// <summary>
        /// Applies the filter.
        /// </summary>
        /// <param name="parameterValues">Dictionary containing report parameter values indexed by their names</param>
        /// <param name="filter">The filter.</param>
        /// <returns>Filter.</returns>
        private static Def.Filter ApplyFilter(IDictionary<string, object> parameterValues, PageReportModel.Filter filter)
        {
            // Maps the model operator to the engine enum by name. Enum.Parse throws
            // ArgumentException when a name has no counterpart.
            var func = (FilterOperator)Enum.Parse(typeof(FilterOperator), filter.Operator.ToString());

            var filterValues = new List<ExpressionInfo>();
            var expanded = false;
            // An In filter whose only value is a Parameters call with one argument naming a
            // parameter that holds an object array is expanded into one value per array item. For
            // example, {"A", null, "B"} gives two values, A and B.
            if (filter.Operator == PageReportModel.FilterOperator.In && filter.FilterValues.Count == 1)
            {
                var filterValue0 = filter.FilterValues[0] as IdentifierExpressionInfo;
                if (filterValue0 != null && filterValue0.Qualifier is FunctionExpressionInfo function && function.Arguments.Length == 1 &&
                    function.Qualifier is IdentifierExpressionInfo identifier && identifier.Identifier == "Parameters"
                    && parameterValues.TryGetValue(function.Arguments[0].ToString(), out var value) && value is object[] checkedItems)
                {
                    // Null items are skipped, and each remaining item is parsed from its ToString
                    // text.
                    filterValues.AddRange(checkedItems.Where(x => x != null).Select(x => ExpressionInfo.FromString(x.ToString())));
                    expanded = true;
                }
            }

            // Without expansion, parameter references are replaced textually, and values whose
            // expression ends up empty are dropped.
            if (!expanded)
            {
                foreach (var filterValue in filter.FilterValues)
                {
                    //A filter value can have a valid expression in some cases. Filters may have parameter replaced with its values.
                    var filterQuery = AddFilterQuery(filterValue, parameterValues);

                    //Use only the filter value which has a valid query.
                    if (!string.IsNullOrEmpty(filterQuery.Expression))
                        filterValues.Add(filterQuery);
                }
            }

            // A filter with no usable values is dropped entirely, so it does not restrict the
            // records. ApplyFilters skips the null.
            if (!filterValues.Any())
                return null;
            var filterRet = new Def.Filter(filter.FilterExpression, func, filterValues.ToArray());
            return filterRet;
        }

        /// <summary>
        /// Replaces parameter references in the filter values by the parameters values from parameterValues.
        /// </summary>
        /// <param name="filterValue">The filter expression with the parameters.</param>
        /// <param name="parameterValues">Dictionary containing report parameter values indexed by their names</param>
        /// <returns>The filter expression with the expanded values.</returns>
        private static ExpressionInfo AddFilterQuery(ExpressionInfo filterValue, IDictionary<string, object> parameterValues)
        {
            string expression = filterValue;

            foreach (var paramValue in parameterValues)
            {
                // A null or empty value stays unquoted, so Replace deletes the reference. An
                // expression that becomes empty is then discarded by ApplyFilter.
                string value = paramValue.Value?.ToString();

                // Add quotes to string values, otherwise the data engine does not recognize the parameter value as such.
                if (!string.IsNullOrEmpty(value))
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";

                // This is a plain text match. Parameter P with value 5 turns "=Parameters!P.Value"
                // into "=\"5\"", so non-string values are quoted as well.
                expression = expression.Replace("Parameters!" + paramValue.Key + ".Value", value);
            }

            return expression;
        }
    }
}
