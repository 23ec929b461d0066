/*
 * Groups columns by the summary kinds they request and turns a kind into an aggregate expression
 * string. GetSummaryMap keys each kind by a fixed name such as "IncludeCount" and collects the
 * indexes of the columns that set it. GetSummaryExpression takes those same names back and picks
 * the matching format pattern. The two methods must use identical names, since an unrecognised one
 * yields an empty expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class SummaryHelper
	{
		internal static Dictionary<string, HashSet<int>> GetSummaryMap(IEnumerable<ColumnSettings> tableColumnsSettings, int columnsCount)
		{
			var summariesMap = new Dictionary<string, HashSet<int>>();
			// columnsCount must not exceed the number of settings, because ElementAt throws past
			// the end of the sequence.
			for (int i = 0; i < columnsCount; i++)
			{
				var column = tableColumnsSettings.ElementAt(i);
				if (column.IncludeCount)
				{
					AddValueToSummaryMap(summariesMap, "IncludeCount", i);
				}
				if (column.IncludeMin)
				{
					AddValueToSummaryMap(summariesMap, "IncludeMin", i);
				}
				if (column.IncludeAverage)
				{
					AddValueToSummaryMap(summariesMap, "IncludeAverage", i);
				}
				if (column.IncludeMax)
				{
					AddValueToSummaryMap(summariesMap, "IncludeMax", i);
				}
				if (column.IncludeSum)
				{
					AddValueToSummaryMap(summariesMap, "IncludeSum", i);
				}
			}
			// Entries are added in descending order of how many columns request each kind; for
			// example, Sum on columns 1 and 2 with Count on column 0 puts Sum before Count. Ties
			// keep the Count, Min, Average, Max, Sum order of the checks, because the sort is
			// stable.
			return summariesMap.OrderByDescending(x => x.Value.Count).ToDictionary(x => x.Key, x => x.Value);
		}

		/// <summary>
		/// Creates the set the first time a key is seen; a repeated index is ignored by the
		/// HashSet.
		/// </summary>
		private static void AddValueToSummaryMap(Dictionary<string, HashSet<int>> summariesMap, string key, int value)
		{
			if (!summariesMap.ContainsKey(key))
			{
				summariesMap.Add(key, new HashSet<int> { value });
				return;
			}
			summariesMap[key].Add(value);
		}

		internal static string GetSummaryExpression(string summary, string sourceFieldName, string formatValue)
		{
			switch (summary)
			{
				// Count gets only the field expression, while Sum, Max, Average and Min also pass
				// the column's format value to their pattern.
				case "IncludeCount":
					return string.Format(ReportDefaults.CountSummaryExpressionValuePattern,
						ExpressionHelper.CreateDefaultExpression(sourceFieldName, false));
			}

			switch (summary)
			{
				case "IncludeSum":
					return string.Format(ReportDefaults.SumSummaryExpressionValuePattern,
						ExpressionHelper.CreateDefaultExpression(sourceFieldName, false), formatValue);
			}

			switch (summary)
			{
				case "IncludeMax":
					return string.Format(ReportDefaults.MaxSummaryExpressionValuePattern,
						ExpressionHelper.CreateDefaultExpression(sourceFieldName, false), formatValue);
			}

			switch (summary)
			{
				case "IncludeAverage":
					return string.Format(ReportDefaults.AvgSummaryExpressionValuePattern,
						ExpressionHelper.CreateDefaultExpression(sourceFieldName, false), formatValue);
				case "IncludeMin":
					return string.Format(ReportDefaults.MinSummaryExpressionValuePattern,
						ExpressionHelper.CreateDefaultExpression(sourceFieldName, false), formatValue);
			}

			// Any other name, null included, matches no case and gives an empty string.
			return string.Empty;
		}
	}
}
