/*
 * Turns an aggregate kind and a field name into a complete report expression, taking the function
 * name and field reference from ExpressionHelper; Sum over "Amount" yields
 * "=Sum(Fields!Amount.Value)".
 */
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class AggregateExpressions
	{
		internal static string Create(AggregateType aggregateType, string sourceFieldName, string scope = "")
		{
			return CreateAggregationExpression(aggregateType, sourceFieldName, scope);
		}
		private static string CreateAggregationExpression(AggregateType aggregateType, string sourceFieldName, string scope = "")
		{
			// A value outside the enum's declared members, such as a cast integer, yields an empty
			// string instead of an expression.
			if(!System.Enum.IsDefined(typeof(AggregateType), aggregateType))
			{
				return string.Empty;
			}

			var expression = ExpressionHelper.CreateAggregationExpression(ExpressionHelper.GetAggregationMethodName(aggregateType), sourceFieldName, "");

			return $"={expression}";
		}
	}
}
