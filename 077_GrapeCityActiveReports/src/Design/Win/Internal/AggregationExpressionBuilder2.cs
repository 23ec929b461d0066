/*
 * Builds report expression text for aggregates. It maps the wizard's aggregate enums to function
 * names, turns a field name into a field reference, and wraps that reference in an aggregate call
 * or a Format call. CreateDefaultExpression is the shared base that other builders in this
 * namespace also call. Callers pass false for the equals sign when the reference is embedded in a
 * larger expression, so only the outermost text starts with "=". Blank inputs and unmapped enum
 * values produce empty strings rather than exceptions.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class AggregationExpressionBuilder2
	{
		/// <summary>
		/// Returns empty when either argument is blank, so an unmapped aggregate (empty method
		/// name) yields no expression at all. Example: ("Sum", "Amount") gives
		/// Sum(Fields!Amount.Value); adding culture "en-US" gives Sum(Fields!Amount.Value,
		/// "en-US").
		/// </summary>
		internal static string CreateAggregationExpression(string methodName, string expression, string culture = "")
		{
			if (string.IsNullOrWhiteSpace(methodName) || string.IsNullOrWhiteSpace(expression))
			{
				return string.Empty;
			}

			if (string.IsNullOrWhiteSpace(culture))
			{
				// There is no leading "=" here; callers prepend it when the aggregate is the whole
				// expression.
				return methodName + "(" + CreateDefaultExpression(expression, false) + ")";
			}

			return methodName + "(" + CreateDefaultExpression(expression, false) + ", \"" + culture + "\")";
		}

		/// <summary>
		/// Average maps to "Avg". Any unlisted value returns an empty string, which makes
		/// CreateAggregationExpression return empty too.
		/// </summary>
		internal static string GetAggregationMethodName(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType item)
		{
			switch (item)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType.Sum:
					return "Sum";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType.Average:
					return "Avg";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType.Min:
					return "Min";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType.Max:
					return "Max";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType.Count:
					return "Count";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// The result is "=Fields!Price.Value" for "Price", or "Fields!Price.Value" when
		/// hasEqualSign is false.
		/// </summary>
		internal static string CreateDefaultExpression(string fieldName, bool hasEqualSign = true)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
			{
				return string.Empty;
			}
			string field;
			// A name with an inner space cannot use the bang syntax, so it is addressed through
			// Fields.Item with the name quoted. Example: "Unit Price" becomes Fields.Item("Unit
			// Price").Value. The check trims first, so leading or trailing spaces alone keep the
			// bang form, but the untrimmed name is what gets embedded.
			if (fieldName.Trim().Contains(" "))
			{
				field = "Fields.Item(\"" + fieldName + "\").Value";
			}
			else
			{
				field = "Fields!" + fieldName + ".Value";
			}

			if (!hasEqualSign)
			{
				return field;
			}

			return "=" + field;
		}

		/// <summary>
		/// This is the chart variant of the mapping. Count and CountOfAll both map to "Count", List
		/// maps to "First", and unlisted values give an empty string.
		/// </summary>
		internal static string GetAggregationMethodName(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType item)
		{
			string method;
			switch (item)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.Average:
					method = "Avg";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.Count:
					method = "Count";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.CountOfAll:
					method = "Count";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.CountDistinct:
					method = "CountDistinct";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.List:
					method = "First";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.Max:
					method = "Max";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.Min:
					method = "Min";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.PopulationStandardDeviation:
					method = "StDevP";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.PopulationVariance:
					method = "VarP";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.StandardDeviation:
					method = "StDev";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.Sum:
					method = "Sum";
					break;
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType.Variance:
					method = "Var";
					break;
				default:
					method = string.Empty;
					break;
			}

			return method;
		}

		/// <summary>
		/// Wraps the field reference in Format(...), with the format text inserted verbatim as the
		/// second argument, so any quoting it needs must already be part of format. Example:
		/// ("Total", true, "\"c2\"") gives =Format(Fields!Total.Value, "c2").
		/// </summary>
		internal static string CreateDefaultFormatExpression(string sourceFieldName, bool addExpressionStartValue = true, string format = "")
		{
			if (string.IsNullOrWhiteSpace(sourceFieldName))
			{
				return string.Empty;
			}

			var expression = $"Format({CreateDefaultExpression(sourceFieldName, false)}, {format})";
			return !addExpressionStartValue ? expression : "=" + expression;
		}
	}
}
