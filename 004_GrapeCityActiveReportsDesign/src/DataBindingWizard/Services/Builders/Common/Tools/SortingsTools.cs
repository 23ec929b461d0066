/*
 * Turns wizard sorting choices into SortBy entries that sort on a field expression. Choices set to
 * None produce nothing.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools
{
    internal static class SortingsTools
    {
        internal static SortBy GetSorting(SortingItem sortingItem, string sourceFieldName)
        {
            // None returns null, so callers must check the result. Every type other than Ascending
            // sorts descending.
            if (sortingItem.SortingType == SortingType.None)
            {
                return null;
            }

            return new SortBy()
            {
                Direction = sortingItem.SortingType == SortingType.Ascending ? SortByDirection.Asc 
                    : SortByDirection.Desc,
                SortExpression = ExpressionInfo.FromString(AggregationFactoryBase.CreateDefaultExpression(sourceFieldName, true))
            };
        }

        /// <summary>
        /// A lazy iterator that keeps input order and skips None entries, so it never yields null.
        /// Count and ElementAt walk sortSettings again on each step, so the source is enumerated
        /// many times.
        /// </summary>
        internal static IEnumerable<SortBy> GetColumnSorts(IEnumerable<(SortingItem Sorting, string FieldName)> sortSettings)
        {
            for (int index = 0; index < sortSettings.Count(); index++)
            {
                var item = sortSettings.ElementAt(index);

                if (item.Sorting.SortingType != SortingType.None)
                {
                    var sort = GetSorting(item.Sorting, item.FieldName);
                    yield return sort;
                }
            }
        }
    }
}
