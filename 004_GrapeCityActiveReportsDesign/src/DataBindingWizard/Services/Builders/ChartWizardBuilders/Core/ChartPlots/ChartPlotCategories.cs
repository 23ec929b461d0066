/*
 * Turns the wizard's category settings into a chart CategoryGrouping. CreateCategoryGrouping makes
 * an empty grouping and has SetGrouping fill in its name, label and one group expression for the
 * GroupBy field. SetSorting then adds a single sort on that same field when a sort direction is
 * chosen. Date fields get a date-formatted group expression, and any other field type gets the
 * plain default expression.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;
using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots
{
	internal static class ChartPlotCategories
	{
		internal static CategoryGrouping CreateCategoryGrouping(ChartDataGroupingsCategoriesModel categoriesSettings)
		{
			// A null model throws here with no parameter name, while a null GroupBy throws later,
			// inside SetGrouping.
			if (categoriesSettings == null)
				throw new ArgumentNullException();

			var categoryGrouping = new CategoryGrouping();

			// SetGrouping runs first so that a missing GroupBy is rejected before SetSorting reads
			// GroupBy.Name without a check.
			SetGrouping(categoryGrouping, categoriesSettings);
			SetSorting(categoryGrouping, categoriesSettings);

			return categoryGrouping;
		}

		private static void SetSorting(CategoryGrouping categoryGrouping, ChartDataGroupingsCategoriesModel categoriesSettings)
		{
			// With SortingType.None the grouping keeps an empty Sorting collection.
			if (categoriesSettings == null || categoriesSettings.Sorting == SortingType.None)
				return;

			var sorting = SortingsTools.GetSorting(new SortingItem(categoriesSettings.Sorting, null), categoriesSettings.GroupBy.Name);

			categoryGrouping.Sorting.Add(sorting);
		}

		private static void SetGrouping(CategoryGrouping categoryGrouping, ChartDataGroupingsCategoriesModel categoriesSettings)
		{
			if (categoriesSettings == null)
				return;
			if (categoriesSettings.GroupBy == null)
				throw new ArgumentNullException(nameof(categoriesSettings.GroupBy));

			// The camel-case form becomes the visible Label, while Name keeps the field name as
			// given.
			var name = CamelCaseConverter.CamelCaseConverter.Convert(categoriesSettings.GroupBy.Name);

			categoryGrouping.Grouping = new Grouping()
			{
				Label = name,
				Name = categoriesSettings.GroupBy.Name
			};

			// The date branch returns early, so exactly one group expression is added on either
			// path.
			if (SchemaFieldTypeResolver.IsDateFieldType(categoriesSettings.GroupBy?.DataType))
			{
				var format = TypeResolvers.CreateFormatExpression(FormatType.Date);
				categoryGrouping.Grouping.GroupExpressions.Add(AggregationFactoryBase.CreateDefaultFormatExpression(categoriesSettings.GroupBy.Name, true, format));
				return;
			}
			categoryGrouping.Grouping.GroupExpressions.Add(AggregationFactoryBase.CreateDefaultExpression(categoriesSettings.GroupBy.Name, true));
		}
	}
}
