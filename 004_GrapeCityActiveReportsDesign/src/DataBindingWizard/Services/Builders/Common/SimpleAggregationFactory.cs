/*
 * Builds the "="-prefixed aggregate expression for a table value. It maps the aggregate to a
 * function name and wraps the field reference in it. GrandTotal divides the aggregate by the same
 * aggregate over the given scope, giving a share of the total.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal static class SimpleAggregationFactory
    {
        internal static string Create(
            DisplayType displayType,
            AggregateType aggregateType,
            string sourceFieldName,
            string scope = "")
        {
            return CreateAggregationExpression(displayType, aggregateType, sourceFieldName, scope);
        }

        private static string CreateAggregationExpression(
            DisplayType displayType,
            AggregateType aggregateType,
            string sourceFieldName,
            string scope = "")
        {
            // An undefined value of either enum returns empty before any text is built.
            if (!Enum.IsDefined(typeof(DisplayType), displayType) ||
                !Enum.IsDefined(typeof(AggregateType), aggregateType))
            {
                return string.Empty;
            }

            var aggregationMethodName = AggregationFactoryBase.GetAggregationMethodName(aggregateType);
            // This expression has no scope, so it aggregates over the current context. If the
            // mapping yields no name it is empty and the result is just "=".
            var aggregationExpression = AggregationFactoryBase.CreateAggregationExpression(aggregationMethodName, sourceFieldName);
            var result = "=" + aggregationExpression;
            switch (displayType)
            {
                case DisplayType.Default:
                    return result;
                case DisplayType.GrandTotal:
                    // Example: Sum, "Amount", scope "Table1" gives =Sum(Fields!Amount.Value) /
                    // Sum(Fields!Amount.Value, "Table1"). With an empty scope the divisor has no
                    // scope and matches the numerator.
                    var aggregationExpressionForTotal = AggregationFactoryBase.CreateAggregationExpression(aggregationMethodName, sourceFieldName, scope);
                    return "=" + aggregationExpression + " / " + aggregationExpressionForTotal;

                // Any other defined display type falls back to the plain aggregate.
                default:
                    return result;
            }
        }
    }
}
