/*
 * Turns a tablix value into an aggregate expression string and picks the scope from the value's
 * display type. Default values go to AggregationExpressionFactory with an empty scope, and grand
 * totals go there with the tablix scope name. Row, column and parent totals go to
 * CrossAggregationExpressionBuilder together with both group names. GetCrossExpressionArguments
 * packs a ValueDescriptor and the tablix scope into a TablixCellScope and returns the containing
 * column and row names. The nested validator follows the same switch as Build and requires group
 * names only for the four cross-total types.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class AggregationExpressionBuilder
    {
        /// <summary>
        /// Passes the value's display type, aggregate type and expression to the factory along with
        /// the caller's scope, so the same helper serves both the unscoped and the grand-total
        /// cases.
        /// </summary>
        private static string CreateSimpleAggregationExpression(TablixValue tablixValue, string scope)
        {
            return AggregationExpressionFactory.Create(tablixValue.DisplayType, tablixValue.AggregateType, tablixValue.ExpressionValue, scope);
        }

        /// <summary>
        /// Cross totals need both group names; the display type tells the builder whether it is
        /// forming a row, column, parent row or parent column total.
        /// </summary>
        private static string CreateCrossAggregationExpression(string columnGroupName, string rowGroupName, TablixValue tablixValue)
        {
            return CrossAggregationExpressionBuilder.Create(
                tablixValue.DisplayType,
                tablixValue.AggregateType,
                tablixValue.ExpressionValue,
                columnGroupName,
                rowGroupName);
        }

        /// <summary>
        /// Any display type outside the six listed cases yields an empty string instead of an
        /// exception. For example, GrandTotal with tablixScopeName "Tablix1" produces a factory
        /// expression scoped to "Tablix1", while Default ignores tablixScopeName entirely.
        /// </summary>
        public static string Build(string columnGroupName, string rowGroupName, TablixValue tablixValue, string tablixScopeName)
        {
            switch (tablixValue.DisplayType)
            {
                case DisplayType.Default:
                    return CreateSimpleAggregationExpression(tablixValue, string.Empty);
                case DisplayType.GrandTotal:
                    return CreateSimpleAggregationExpression(tablixValue, tablixScopeName);
                case DisplayType.RowTotal:
                case DisplayType.ParentRowTotal:
                case DisplayType.ColumnTotal:
                case DisplayType.ParentColumnTotal:
                    return CreateCrossAggregationExpression(columnGroupName, rowGroupName, tablixValue);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The display type comes from the descriptor's Value. The total flag and the total parent
        /// names are passed along with the group names so the builder can resolve the scope of
        /// total cells.
        /// </summary>
        public static (string containingColumnName, string containingRowName) GetCrossExpressionArguments(ValueDescriptor valueDescriptor, string tablixScopeName)
        {
            return CrossAggregationExpressionBuilder.GetArgumentsForCrossAggregationExpression(new TablixCellScope(
                displayType: valueDescriptor.Value.DisplayType,
                parentColumnName: valueDescriptor.ParentColumnName,
                parentRowName: valueDescriptor.ParentRowName,
                rowName: valueDescriptor.RowName,
                columnName: valueDescriptor.ColumnName,
                tablixScopeName: tablixScopeName,
                isTotal: valueDescriptor.IsTotal,
                totalParentColumnName: valueDescriptor.TotalParentColumnName,
                totalParentRowName: valueDescriptor.TotalParentRowName
            ));
        }

        /// <summary>
        /// Reports whether a display type can be built from the given group names, using the same
        /// cases as Build.
        /// </summary>
        internal static class AggregationArgumentsValidator
        {
            public static bool Validate(string columnGroupName, string rowGroupName, DisplayType displayType)
            {
                // Default and GrandTotal return true whatever the names are, because those paths
                // never read them. Any unlisted display type returns false.
                switch (displayType)
                {
                    case DisplayType.Default:
                    case DisplayType.GrandTotal:
                        break;
                    case DisplayType.RowTotal:
                    case DisplayType.ParentRowTotal:
                    case DisplayType.ColumnTotal:
                    case DisplayType.ParentColumnTotal:
                        // Fails when either name is null, empty or whitespace. For example,
                        // RowTotal with column "Year" and row "" returns false.
                        return !(string.IsNullOrWhiteSpace(columnGroupName) || string.IsNullOrWhiteSpace(rowGroupName));
                    default:
                        return false;
                }

                return true;
            }
        }
    }
}
