/*
 * Builds a chart category grouping from the wizard's category settings. CreateCategoryGrouping
 * rejects null settings and fills the grouping's label, name and group expression from the GroupBy
 * field. It then adds a sort entry unless the sorting is None. The two setters share only the new
 * grouping object, and the order in which they run matters.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;
    internal static class CategoryGroupingFactory
    {
        /// <summary>
        /// Throws ArgumentNullException without a parameter name when the settings are null.
        /// Otherwise it returns a new grouping that has exactly one group expression and at most
        /// one sort.
        /// </summary>
        internal static CategoryGrouping CreateCategoryGrouping(CategoryGrouping2 categoriesSettings)
        {
            if (categoriesSettings == null)
            {
                throw new ArgumentNullException();
            }
                    
            var categoryGrouping = new CategoryGrouping();
            // SetGrouping must run first: it throws when GroupBy is null, so SetSorting, which
            // reads GroupBy.Name without a check, is only reached when GroupBy is set.
            SetGrouping(categoryGrouping, categoriesSettings);
            SetSorting(categoryGrouping, categoriesSettings);

            return categoryGrouping;
        }

        private static void SetSorting(CategoryGrouping categoryGrouping, CategoryGrouping2 categoriesSettings)
        {
            // With Sorting.None no sort is added. Otherwise a single SortBy is built from the
            // sorting option and tied to the group field's name.
            if (categoriesSettings == null || Equals(categoriesSettings.Sorting, Sorting.None))
                return;
            SortBy sortBy = ColumnSorts.GetSorting(new SortingOption(categoriesSettings.Sorting), categoriesSettings.GroupBy.Name);
            categoryGrouping.Sorting.Add(sortBy);
        }

        private static void SetGrouping(CategoryGrouping categoryGrouping, CategoryGrouping2 categoriesSettings)
        {
            if (categoriesSettings == null)
                return;
            if (categoriesSettings.GroupBy == null)
                throw new ArgumentNullException(nameof(categoriesSettings.GroupBy));
            // Label holds the title-cased display text, while Name and the expression keep the raw
            // field name.
            var name = TitleCaseConverter.Convert(categoriesSettings.GroupBy.Name);
            categoryGrouping.Grouping = new Grouping { Label = name, Name = categoriesSettings.GroupBy.Name };
            // Date fields are grouped on a date-formatted expression of the field. Every other
            // field is grouped on the default expression for its name.
            if (FieldTypeHelper.IsDateFieldType(categoriesSettings.GroupBy?.DataType))
            {
                var formatFunc = ColumnFormatting.CreateFormatExpression(FormatType.Date);
                categoryGrouping.Grouping.GroupExpressions.Add(AggregationExpressionBuilder2.CreateDefaultFormatExpression(categoriesSettings.GroupBy.Name, formatFunc: formatFunc));
            }
            else
            {
                categoryGrouping.Grouping.GroupExpressions.Add(AggregationExpressionBuilder2.CreateDefaultExpression(categoriesSettings.GroupBy.Name));
            }
        }
    }
}
