/*
 * Converts wizard sorting choices into report SortBy entries whose sort expression is the parsed
 * field reference. Fields set to no sorting produce nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SortingFactory
	{
		internal static PageReportModel.SortBy GetSorting(SortingOption columnData,
			string fieldName)
		{
			// For None this returns null. GetColumnSorts filters None out first, so it never
			// yields null.
			if (columnData.SortingType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType.None)
			{
				return null;
			}

			var sorting = new PageReportModel.SortBy
			{
				Direction =
					columnData.SortingType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType.Ascending
						? PageReportModel.SortByDirection.Ascending
						: PageReportModel.SortByDirection.Descending,
				SortExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(AggregationExpressionBuilder2.CreateDefaultExpression(fieldName))
			};

			return sorting;
		}

		internal static IEnumerable<PageReportModel.SortBy> GetColumnSorts(IEnumerable<(SortingOption columnData, string fieldName)> sortSettings)
		{
			// The sequence is built lazily with yield, so sortSettings is read only as the caller
			// enumerates, and entries keep their input order.
			for (var i = 0; i < sortSettings.Count(); ++i)
			{
				(SortingOption columnData, string fieldName) = sortSettings.ElementAt(i);

				if (columnData.SortingType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType.None)
				{
					continue;
				}

				var sortItem = GetSorting(columnData, fieldName);
				yield return sortItem;
			}
		}
	}
}
