/*
 * Builds the value expression for a tablix total cell from an aggregate type and a field. Most
 * display types give the plain aggregate, for example =Sum(Fields!Amount.Value). GrandTotal
 * divides that by the same aggregate called with the culture argument. Undefined enum values give
 * an empty string.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TotalAggregationExpressionBuilder
	{
		internal static string Create(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType aggregateType, string fieldName, string culture = "")
		{
			return CreateAggregationExpression(displayType, aggregateType, fieldName, culture);
		}

		private static string CreateAggregationExpression(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType displayType, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType aggregateType, string fieldName, string culture = "")
		{
			// Enum.IsDefined rejects integers cast to either enum that match no declared member.
			if (!Enum.IsDefined(typeof(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType), displayType) ||
				!Enum.IsDefined(typeof(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType), aggregateType))
			{
				return string.Empty;
			}

			string methodName = AggregationExpressionBuilder2.GetAggregationMethodName(aggregateType);
			string withFields = AggregationExpressionBuilder2.CreateAggregationExpression(methodName, fieldName);
			string statement = "=" + withFields;
			switch (displayType)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.Default:
					return statement;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.GrandTotal:
					// Example: Sum of "Amount" with culture "en-US" gives
					// =Sum(Fields!Amount.Value) / Sum(Fields!Amount.Value, "en-US"). With an empty
					// culture, both halves are identical.
					string grandTotalExpression = AggregationExpressionBuilder2.CreateAggregationExpression(methodName, fieldName, culture);
					return "=" + withFields + " / " + grandTotalExpression;
				// Row, column and parent totals return the plain aggregate here. Their
				// share-of-scope division is the form CrossAggregationExpressionBuilder produces.
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.RowTotal:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ColumnTotal:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentColumnTotal:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType.ParentRowTotal:
					return statement;
				default:
					return statement;
			}
		}
	}
}
