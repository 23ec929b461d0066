/*
 * Builds and evaluates the summary rows that wizard tables show under their columns. GetSummaryMap
 * groups column indexes by the aggregate chosen for them. The map keys are the same strings
 * GetSummaryExpression switches on, so the two must stay in step. Each key is turned into an
 * aggregate expression over the column's field using the patterns in Constants.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Summary
{
    internal static class Summary
    {
        /// <summary>
        /// For example, Sum on columns 0 and 2 and Max on column 2 gives {"IncludeSum": {0, 2},
        /// "IncludeMax": {2}}. Columns with no aggregate do not appear. columnsCount must not
        /// exceed the number of column settings, or ElementAt throws.
        /// </summary>
        internal static Dictionary<string, HashSet<int>> GetSummaryMap(ColumnsSettings tableColumnsSettings, int columnsCount)
        {
            Dictionary<string, HashSet<int>> summariesMap = new Dictionary<string, HashSet<int>>();

            for (int index = 0; index < columnsCount; index++)
            {
                var settings = tableColumnsSettings.Columns.ElementAt(index);

                if (settings.IncludeCount)
                {
                    AddValueToSummaryMap(summariesMap, "IncludeCount", index);
                }
                if (settings.IncludeMin)
                {
                    AddValueToSummaryMap(summariesMap, "IncludeMin", index);
                }
                if (settings.IncludeAverage)
                {
                    AddValueToSummaryMap(summariesMap, "IncludeAverage", index);
                }
                if (settings.IncludeMax)
                {
                    AddValueToSummaryMap(summariesMap, "IncludeMax", index);
                }
                if (settings.IncludeSum)
                {
                    AddValueToSummaryMap(summariesMap, "IncludeSum", index);
                }
            }

            return summariesMap;
        }

        /// <summary>
        /// Creates the set on first use of a key. Adding the same index twice has no effect.
        /// </summary>
        private static void AddValueToSummaryMap(Dictionary<string, HashSet<int>> summariesMap, string key, int value)
        {
            if (!summariesMap.ContainsKey(key))
            {
                summariesMap.Add(key, new HashSet<int>(){value});
            }
            else
            {
                summariesMap[key].Add(value);
            }
        }

        /// <summary>
        /// The count pattern takes only the field expression, while the others also take the format
        /// value. A key not listed here yields an empty string.
        /// </summary>
        internal static string GetSummaryExpression(string summary, string sourceFieldName, string formatValue)
        {
            switch (summary)
            {
                case "IncludeCount":
                    return string.Format(Constants.CountSummaryExpressionValuePattern, AggregationFactoryBase.CreateDefaultExpression(sourceFieldName));
                case "IncludeSum":
                    return string.Format(Constants.SumSummaryExpressionValuePattern, AggregationFactoryBase.CreateDefaultExpression(sourceFieldName), formatValue);
                case "IncludeMax":
                    return string.Format(Constants.MaxSummaryExpressionValuePattern, AggregationFactoryBase.CreateDefaultExpression(sourceFieldName), formatValue);
                case "IncludeAverage":
                    return string.Format(Constants.AvgSummaryExpressionValuePattern, AggregationFactoryBase.CreateDefaultExpression(sourceFieldName), formatValue);
                case "IncludeMin":
                    return string.Format(Constants.MinSummaryExpressionValuePattern, AggregationFactoryBase.CreateDefaultExpression(sourceFieldName), formatValue);
            }

            return string.Empty;
        }
    }
}
