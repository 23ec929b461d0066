/*
 * Converts wizard sort choices into report SortBy entries. Each entry sorts on an expression built
 * from the source field name.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static class ColumnSorts
{
	internal static global::GrapeCity.ActiveReports.PageReportModel.SortBy GetSorting(SortingOption sortingItem, string sourceFieldName)
	{
		// None means no sort and yields null. Ascending maps to ascending, and every other
		// non-None type maps to descending.
		if (sortingItem.SortingType == global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType.None)
		{
			return null;
		}
		return new global::GrapeCity.ActiveReports.PageReportModel.SortBy
		{
			Direction = ((sortingItem.SortingType == global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType.Ascending) ? global::GrapeCity.ActiveReports.PageReportModel.SortByDirection.Ascending : global::GrapeCity.ActiveReports.PageReportModel.SortByDirection.Descending),
			SortExpression = ExpressionInfo.FromString(AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, true))
		};
	}

	internal static IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.SortBy> GetColumnSorts(IEnumerable<(SortingOption SortSetting, string SourceFieldName)> sortSettings)
	{
		// Evaluated lazily. Settings of type None are skipped, so the result can be shorter than
		// the input, and the input order is kept.
		for (int i = 0; i < sortSettings.Count(); i++)
		{
			(SortingOption, string) tuple = sortSettings.ElementAt(i);
			if (tuple.Item1.SortingType != global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType.None)
			{
				global::GrapeCity.ActiveReports.PageReportModel.SortBy sorting = GetSorting(tuple.Item1, tuple.Item2);
				yield return sorting;
			}
		}
	}
}
