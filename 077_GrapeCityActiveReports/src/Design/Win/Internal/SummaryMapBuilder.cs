/*
 * Records which summary aggregates are requested for which columns, as a map from a settings
 * property name to a set of column indexes. It also turns one such key plus a field into a summary
 * expression using the patterns in ReportDefaults. The keys are nameof strings of
 * GroupingColumnSettings properties, so the map and GetSummaryExpression share the same
 * vocabulary.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SummaryMapBuilder
	{
		/// <summary>
		/// Only the first fieldCount columns are examined, and ElementAt throws if fieldCount
		/// exceeds the column count. Example: column 0 with Sum and Count plus column 2 with Sum
		/// gives {IncludeCount: {0}, IncludeSum: {0, 2}}. Summary kinds that no column requests are
		/// absent as keys.
		/// </summary>
		internal static Dictionary<string, HashSet<int>> GetSummaryMap(ColumnsDefinition tablixData, int fieldCount)
		{
			var summaryMap = new Dictionary<string, HashSet<int>>();
			for (int i = 0; i < fieldCount; i++)
			{
				var column = tablixData.Columns.ElementAt(i);

				if (column.IncludeCount)
				{
					AddValueToSummaryMap(summaryMap, nameof(GroupingColumnSettings.IncludeCount), i);
				}

				if (column.IncludeMin)
				{
					AddValueToSummaryMap(summaryMap, nameof(GroupingColumnSettings.IncludeMin), i);
				}

				if (column.IncludeAverage)
				{
					AddValueToSummaryMap(summaryMap, nameof(GroupingColumnSettings.IncludeAverage), i);
				}

				if (column.IncludeMax)
				{
					AddValueToSummaryMap(summaryMap, nameof(GroupingColumnSettings.IncludeMax), i);
				}

				if (column.IncludeSum)
				{
					AddValueToSummaryMap(summaryMap, nameof(GroupingColumnSettings.IncludeSum), i);
				}
			}

			return summaryMap;
		}

		/// <summary>
		/// The set is created on the first use of a key. Adding an index that is already present
		/// leaves the set unchanged.
		/// </summary>
		private static void AddValueToSummaryMap(Dictionary<string, HashSet<int>> summaryMap, string key, int value)
		{
			if (!summaryMap.ContainsKey(key))
			{
				summaryMap.Add(key, new HashSet<int> { value });
			}
			else
			{
				summaryMap[key].Add(value);
			}
		}

		/// <summary>
		/// The Count pattern receives only the field reference, while the other patterns also
		/// receive culture as their second format argument. An unknown key yields an empty string.
		/// </summary>
		internal static string GetSummaryExpression(string summaryType, string fieldName, string culture)
		{
			switch (summaryType)
			{
				case nameof(GroupingColumnSettings.IncludeCount):
					return string.Format(ReportDefaults.CountSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, false));
				case nameof(GroupingColumnSettings.IncludeSum):
					return string.Format(ReportDefaults.SumSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, false), culture);
				case nameof(GroupingColumnSettings.IncludeMax):
					return string.Format(ReportDefaults.MaxSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, false), culture);
				case nameof(GroupingColumnSettings.IncludeMin):
					return string.Format(ReportDefaults.MinSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, false), culture);
				case nameof(GroupingColumnSettings.IncludeAverage):
					return string.Format(ReportDefaults.AvgSummaryExpressionValuePattern, AggregationExpressionBuilder2.CreateDefaultExpression(fieldName, false), culture);
				default:
					return string.Empty;
			}
		}
	}
}
