/*
 * Builds the aggregate expression string for one tablix value cell, choosing between a plain
 * aggregation and a cross aggregation over a column group and a row group.
 * GetCrossExpressionArguments derives the column and row group names from a flattened value
 * descriptor, and Build takes those names along with the value. DisplayTypeValidator applies the
 * same split of display types to say whether those names are enough to build the expression.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders
{
    static internal class AggregationExpressionBuilder
    {
        private static string CreateSimpleAggregationExpression(TablixValue tablixValue, string scope)
        {
            return SimpleAggregationFactory.Create(
                tablixValue.DisplayType,
                tablixValue.AggregateType,
                tablixValue.ExpressionValue,
                scope);
        }

        private static string CreateCrossAggregationExpression(string columnGroupName, string rowGroupName, TablixValue tablixValue)
        {
            return CrossAggregationFactory.Create(
                displayType: tablixValue.DisplayType,
                aggregateType: tablixValue.AggregateType,
                sourceFieldName: tablixValue.ExpressionValue,
                columnGroupName: columnGroupName,
                rowGroupName: rowGroupName);
        }

        /// <summary>
        /// Default aggregates with an empty scope and GrandTotal with the tablix scope name, so the
        /// group names are ignored for both. Every row or column total type becomes a cross
        /// aggregation over both group names. Any other display type yields an empty string instead
        /// of throwing.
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
        /// Copies the descriptor's display type, names, parent names, total flag and total parent
        /// names into one argument object; the factory decides which two names the cross expression
        /// uses.
        /// </summary>
        public static (string columnGroupName, string rowGroupName) GetCrossExpressionArguments(
            ValueDescriptor valueDescriptor,
            string tablixScopeName)
        {
            return CrossAggregationFactory.GetArgumentsForCrossAggregationExpression(
                new CrossAggregationArguments(
                    displayType: valueDescriptor.Value.DisplayType,
                    parentColumnName: valueDescriptor.ParentColumnName,
                    parentRowName: valueDescriptor.ParentRowName,
                    rowName: valueDescriptor.RowName,
                    columnName: valueDescriptor.ColumnName,
                    tablixScopeName:  tablixScopeName,
                    isTotal: valueDescriptor.IsTotal,
                    totalParentColumnName: valueDescriptor.TotalParentColumnName,
                    totalParentRowName: valueDescriptor.TotalParentRowName));
        }

        internal static class DisplayTypeValidator
        {
            /// <summary>
            /// Default and GrandTotal pass with any names. The four total types need both group
            /// names non-null and not whitespace. Any other display type fails.
            /// </summary>
            public static bool Validate(
                string columnGroupName,
                string rowGroupName,
                DisplayType displayType)
            {
                switch (displayType)
                {
                    case DisplayType.Default:
                    case DisplayType.GrandTotal:
                        return true;
                    case DisplayType.RowTotal:
                    case DisplayType.ParentRowTotal:
                    case DisplayType.ColumnTotal:
                    case DisplayType.ParentColumnTotal:
                        return !string.IsNullOrWhiteSpace(columnGroupName) && !string.IsNullOrWhiteSpace(rowGroupName);
                    default:
                        return false;
                }
            }
        }
    }
}
