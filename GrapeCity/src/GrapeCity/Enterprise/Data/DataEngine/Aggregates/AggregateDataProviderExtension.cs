/*
 * Finds the aggregate function the provider assigns to the field the expression refers to, falling
 * back to the NoAggregate field when there is no provider or the expression names no field.
 */
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    public static class AggregateDataProviderExtension
    {
        public static AggregateFunction NoAggregate;

        public static AggregateFunction ResolveAggregateFunction(this IAggregateDataProvider provider, ExpressionInfo expr)
        {
            if (provider == null)
                return NoAggregate;

            var fName = expr.GetFieldName();
            return fName != null ? provider.GetAggregateFunction(fName) : NoAggregate;
        }
    }
}
