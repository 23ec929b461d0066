/*
 * Turns a tablix value's display type into the matching aggregate expression string. Plain values
 * and grand totals go to TotalAggregationExpressionBuilder; row and column totals go to
 * CrossAggregationExpressionBuilder. DisplayTypeValidator applies the same case split, requiring
 * both group names to be non-blank for the cross cases. GetCrossExpressionArguments packs a
 * ValueDescriptor's row and column names into the argument record the cross builder uses.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class AggregationExpressionBuilder
    {
        /// <summary>
        /// Forwards the value's display type, aggregate type and expression to the total builder.
        /// The data set name is the only input that varies between callers.
        /// </summary>
        private static string CreateSimpleAggregationExpression(TablixValue valueQueue, string targetDataSet)
        {
            var valueType = valueQueue.DisplayType;
            var aggregateType = valueQueue.AggregateType;
            var valueExpressionValue = valueQueue.ExpressionValue;


            return TotalAggregationExpressionBuilder.Create(valueType, aggregateType, valueExpressionValue, targetDataSet);
        }

        /// <summary>
        /// groupName and containerGroupName are passed on unchanged to the cross builder, in that
        /// order.
        /// </summary>
        private static string CreateCrossAggregationExpression(string groupName, string containerGroupName, TablixValue valueQueue)
        {
            var valueType = valueQueue.DisplayType;
            var aggregateType = valueQueue.AggregateType;
            var valueExpressionValue = valueQueue.ExpressionValue;

            return CrossAggregationExpressionBuilder.Create(valueType, aggregateType, valueExpressionValue, groupName, containerGroupName);
        }

        /// <summary>
        /// Dispatches on DisplayType. Default uses an empty data set name, while GrandTotal uses
        /// actualTargetDataSetName. The four row and column total kinds take the two group names.
        /// The names are not checked here; DisplayTypeValidator.Validate returns false for those
        /// four kinds when either name is blank.
        /// </summary>
        public static string Build(string parentGroupName, string parentRowOrColumnGroupName, TablixValue valueQueue, string actualTargetDataSetName)
        {
            switch (valueQueue.DisplayType)
            {
                case DisplayType.Default:
                    return CreateSimpleAggregationExpression(valueQueue, string.Empty);
                case DisplayType.GrandTotal:
                    return CreateSimpleAggregationExpression(valueQueue, actualTargetDataSetName);
                case DisplayType.RowTotal:
                case DisplayType.ParentRowTotal:
                case DisplayType.ColumnTotal:
                case DisplayType.ParentColumnTotal:
                    return CreateCrossAggregationExpression(parentGroupName, parentRowOrColumnGroupName,
                        valueQueue);
                // An unrecognized display type yields an empty expression instead of an exception.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// aggregate.Value is dereferenced for its DisplayType, so a descriptor with a null Value
        /// throws a NullReferenceException. The returned pair is whatever the cross builder derives
        /// from the packed names and IsTotal.
        /// </summary>
        public static (string, string) GetCrossExpressionArguments(ValueDescriptor aggregate, string tableTableixGroupName)
        {
            return CrossAggregationExpressionBuilder.GetArgumentsForCrossAggregationExpression(new CrossAggregationArguments(aggregate.Value.DisplayType, aggregate.ParentColumnName, aggregate.ParentRowName, aggregate.RowName, aggregate.ColumnName, tableTableixGroupName, aggregate.IsTotal, aggregate.TotalParentColumnName, aggregate.TotalParentRowName));
        }
        /// <summary>
        /// Mirrors Build's switch. For example, RowTotal with parentGroupName "Group1" and a blank
        /// parentRowOrColumnGroupName returns false, while Default returns true whatever the names
        /// are.
        /// </summary>
        internal static class DisplayTypeValidator
        {
            public static bool Validate(string parentGroupName, string parentRowOrColumnGroupName,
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
                        return (!string.IsNullOrWhiteSpace(parentGroupName)
                            && !string.IsNullOrWhiteSpace(parentRowOrColumnGroupName));
                    default:
                        return false;
                }
            }
        }
    }
}
