/*
 * Builds the textual report expressions that the builders place in text boxes: field references,
 * aggregate calls and Format calls. CreateDefaultExpression supplies the field reference for the
 * others. They call it without the leading '=' and add their own where needed. The two
 * GetAggregationMethodName overloads map the builder's aggregate enums to expression function
 * names.
 */
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class ExpressionHelper
	{
		internal static string CreateAggregationExpression(string aggregationMethodName, string sourceFieldName, string scope = "")
		{
			// If either name is missing, the result is an empty string rather than a malformed
			// call.
			if(string.IsNullOrWhiteSpace(aggregationMethodName) || string.IsNullOrWhiteSpace(sourceFieldName))
			{
				return string.Empty;
			}

			if(string.IsNullOrWhiteSpace(scope))
			{
				return $"{aggregationMethodName}({CreateDefaultExpression(sourceFieldName, false)})";
			}

			// A scope is added as a quoted second argument, e.g. Sum over "Amount" with scope
			// "DataSet1" gives Sum(Fields!Amount.Value, "DataSet1").
			return $"{aggregationMethodName}({CreateDefaultExpression(sourceFieldName, false)}, \"{scope}\")";
		}


		internal static string GetAggregationMethodName(AggregateType aggregateType)
		{
			switch(aggregateType)
			{
				case AggregateType.Sum: return "Sum";
				case AggregateType.Average: return "Avg";
				case AggregateType.Min: return "Min";
				case AggregateType.Max: return "Max";
				case AggregateType.Count: return "Count";
			}

			// Any aggregate kind without a case here maps to an empty function name.
			return string.Empty;
		}


		internal static string CreateDefaultExpression(this string sourceFieldName, bool addExpressionStartValue = true)
		{
			if(string.IsNullOrWhiteSpace(sourceFieldName))
			{
				return string.Empty;
			}

			string expression;

			// Only an inner space selects the Fields.Item form: "Unit Price" gives
			// Fields.Item("Unit Price").Value while "Amount" gives Fields!Amount.Value; the check
			// trims the name but the untrimmed name is embedded.
			if(sourceFieldName.Trim().Contains(" "))
			{
				expression = $"Fields.Item(\"{sourceFieldName}\").Value";
			}
			else
			{
				expression = $"Fields!{sourceFieldName}.Value";
			}

			if(!addExpressionStartValue)
			{
				return expression;
			}

			return $"={expression}";
		}

		internal static string CreateDefaultFormatExpression(string sourceFieldName, bool addExpressionStartValue = true, string format = "")
		{
			if(string.IsNullOrWhiteSpace(sourceFieldName))
			{
				return string.Empty;
			}

			// The format argument is inserted verbatim, so the caller supplies any quotes it
			// needs.
			var expression = $"Format({CreateDefaultExpression(sourceFieldName, false)}, {format})";

			if(!addExpressionStartValue)
			{
				return expression;
			}

			return $"={expression}";
		}

		internal static string GetAggregationMethodName(ChartAggregateType aggregate)
		{
			string aggregationMetName;

			switch(aggregate)
			{
				case ChartAggregateType.Average:
					aggregationMetName = "Avg";
					break;
				case ChartAggregateType.Count:
					aggregationMetName = "Count";
					break;
				// Count and CountOfAll both map to Count.
				case ChartAggregateType.CountOfAll:
					aggregationMetName = "Count";
					break;
				case ChartAggregateType.CountDistinct:
					aggregationMetName = "CountDistinct";
					break;
				case ChartAggregateType.First:
					aggregationMetName = "First";
					break;
				case ChartAggregateType.Max:
					aggregationMetName = "Max";
					break;
				case ChartAggregateType.Min:
					aggregationMetName = "Min";
					break;
				case ChartAggregateType.PopulationStandardDeviation:
					aggregationMetName = "StDevP";
					break;
				case ChartAggregateType.PopulationVariance:
					aggregationMetName = "VarP";
					break;
				case ChartAggregateType.StandardDeviation:
					aggregationMetName = "StDev";
					break;
				case ChartAggregateType.Sum:
					aggregationMetName = "Sum";
					break;
				case ChartAggregateType.Variance:
					aggregationMetName = "Var";
					break;
				default:
					aggregationMetName = string.Empty;
					break;
			}

			return aggregationMetName;
		}

	}
}
