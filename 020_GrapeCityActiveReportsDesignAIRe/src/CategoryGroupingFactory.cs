/*
 * Extension method that builds a chart CategoryGrouping from CategorySettings. The grouping's
 * Label is the caption-converted group-by field name, while its Name keeps the raw field name.
 * Exactly one group expression over that field is added, carrying a date format when the field is
 * a date-typed source field.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;
	internal static class CategoryGroupingFactory
	{
		/// <summary>
		/// Throws on null settings. A null GroupBy throws inside SetGrouping, so callers get either
		/// a fully populated grouping or an exception.
		/// </summary>
		internal static CategoryGrouping CreateCategoryGrouping(this CategorySettings categoriesSettings, ConverterSettings converterSettings)
		{
			if (categoriesSettings == null)
			{
				throw new ArgumentNullException(nameof(categoriesSettings));
			}

			var grouping = new CategoryGrouping();
			SetGrouping(grouping, categoriesSettings, converterSettings);

			return grouping;
		}

		private static void SetGrouping(CategoryGrouping categoryGrouping, CategorySettings categoriesSettings, ConverterSettings converterSettings)
		{
			if (categoriesSettings == null)
			{
				return;
			}

			if (categoriesSettings.GroupBy == null)
			{
				throw new ArgumentNullException(nameof(categoriesSettings.GroupBy));
			}

			var expression = CaptionConverter.Convert(categoriesSettings.GroupBy.FieldName);

			categoryGrouping.Grouping = new Grouping
			{
				Label = expression, Name = categoriesSettings.GroupBy.FieldName,
			};

			// The lookup matches by exact field name. A name with no matching source field, or a
			// field that is not a date, gets the plain default expression without a format.
			var firstSourceField =
				converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == categoriesSettings.GroupBy.FieldName);
			if (firstSourceField != null && FieldTypeChecks.IsDateFieldType(firstSourceField.FieldType))
			{
				var formatExpression = StyleExpressions.CreateFormatExpression(FormatType.Date);
				categoryGrouping.Grouping.GroupExpressions.Add(ExpressionHelper.CreateDefaultFormatExpression(
					categoriesSettings.GroupBy.FieldName,
					true,
					formatExpression));
			}
			else
			{
				categoryGrouping.Grouping.GroupExpressions.Add(ExpressionHelper.CreateDefaultExpression(categoriesSettings.GroupBy.FieldName, true));
			}
		}
	}
}
