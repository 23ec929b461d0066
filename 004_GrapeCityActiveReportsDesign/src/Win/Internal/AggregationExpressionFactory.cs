/*
 * Builds report expression strings that aggregate a source field, and defines a read-only struct
 * that carries a tablix cell's position. Create checks that both enum arguments are defined. It
 * then asks AggregationExpressionBuilder2 for the aggregate method name and an unscoped aggregate
 * expression, and prefixes the result with "=". For GrandTotal it divides that aggregate by the
 * same aggregate evaluated in the caller's scope, giving a share of the total. Any other defined
 * display type gets the plain expression.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // Helper struct to pass Tablix cell positioning info
    internal readonly struct TablixCellScope
    {
        /// <summary>
        /// Stores every argument unchanged without validation, so null names pass straight through
        /// to the properties.
        /// </summary>
        public TablixCellScope(
            DisplayType displayType,
            string parentColumnName,
            string parentRowName,
            string rowName,
            string columnName,
            string tablixScopeName,
            bool isTotal,
            string totalParentColumnName,
            string totalParentRowName)
        {
            DisplayType = displayType;
            ParentColumnName = parentColumnName;
            ParentRowName = parentRowName;
            RowName = rowName;
            ColumnName = columnName;
            TablixScopeName = tablixScopeName;
            IsTotal = isTotal;
            TotalParentColumnName = totalParentColumnName;
            TotalParentRowName = totalParentRowName;
        }

        internal DisplayType DisplayType { get; }

        internal string ParentColumnName { get; }

        internal string ParentRowName { get; }

        internal string RowName { get; }

        internal string ColumnName { get; }

        internal string TablixScopeName { get; }

        internal bool IsTotal { get; }

        internal string TotalParentColumnName { get; }

        internal string TotalParentRowName { get; }
    }

    internal static class AggregationExpressionFactory
    {
        internal static string Create(DisplayType displayType, AggregateType aggregateType, string sourceFieldName, string scope = "")
        {
            return CreateAggregationExpression(displayType, aggregateType, sourceFieldName, scope);
        }

        private static string CreateAggregationExpression(DisplayType displayType, AggregateType aggregateType, string sourceFieldName, string scope = "")
        {
            // An undefined enum value, such as an integer cast to the enum, yields an empty string
            // rather than an expression.
            if (!Enum.IsDefined(typeof(DisplayType), displayType) || !Enum.IsDefined(typeof(AggregateType), aggregateType))
            {
                return string.Empty;
            }

            var aggregate = AggregationExpressionBuilder2.GetAggregationMethodName(aggregateType);
            // The scope argument is empty here, so the only difference between this part and the
            // GrandTotal denominator is the scope the caller supplies.
            var column = AggregationExpressionBuilder2.CreateAggregationExpression(aggregate, sourceFieldName, "");
            var oneFullExpr = "=" + column;

            if (displayType == DisplayType.Default)
            {
                return oneFullExpr;
            }

            if (displayType == DisplayType.GrandTotal)
            {
                // If the builder returns A for the unscoped call and B for the scoped one, the
                // result is "=A / B".
                var total = AggregationExpressionBuilder2.CreateAggregationExpression(aggregate, sourceFieldName, scope);
                return "=" + column + " / " + total;
            }

            // Defined display types other than Default and GrandTotal fall through to the same
            // plain expression as Default.
            return oneFullExpr;
        }
    }
}
