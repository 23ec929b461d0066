using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    /// <summary>
    /// Builds value and percentage expressions for tablix cells that span both row and column
    /// groups.
    /// </summary>
    internal static class CrossAggregationFactory
    {
        internal static string Create(DisplayType displayType, AggregateType aggregateType, string sourceFieldName, string columnGroupName, string rowGroupName)
        {
            return CreateCrossAggregationExpression(displayType, aggregateType, sourceFieldName, columnGroupName, rowGroupName);
        }

        private static string CreateCrossAggregationExpression(string sourceFieldName, string aggregationMethodName, string columnGroupName, string rowGroupName)
        {
            return "CrossAggregate(" + AggregationFactoryBase.CreateDefaultExpression(sourceFieldName, false) +
                   ", \"" + aggregationMethodName + "\", \"" + columnGroupName + "\", \"" + rowGroupName + "\")";
        }

        private static string CreateCrossAggregationExpression(DisplayType displayType, AggregateType aggregateType, string sourceFieldName, string columnGroupName, string rowGroupName)
        {
            // Undefined enum values, for example from casts, give an empty expression.
            if (!Enum.IsDefined(typeof(DisplayType), displayType) || !Enum.IsDefined(typeof(AggregateType), aggregateType))
            {
                return string.Empty;
            }

            var aggregationMethodName = AggregationFactoryBase.GetAggregationMethodName(aggregateType);
            var firstCrossAggregateMethod = AggregationFactoryBase.CreateAggregationExpression(aggregationMethodName, sourceFieldName);

            switch (displayType)
            {
                case DisplayType.Default:
                    // The plain value is the cell aggregate with no scope.
                    return "=" + firstCrossAggregateMethod;
                case DisplayType.RowTotal:
                case DisplayType.ColumnTotal:
                case DisplayType.ParentRowTotal:
                case DisplayType.ParentColumnTotal:
                    // Every total variant is a ratio of the cell aggregate to the CrossAggregate
                    // over the given column and row groups. For Sum, Amount, C and R the result is
                    // "=Sum(Fields!Amount.Value) / CrossAggregate(Fields!Amount.Value, "Sum", "C",
                    // "R")".
                    string secondCrossAggregateMethod = CreateCrossAggregationExpression(
                        sourceFieldName, aggregationMethodName, columnGroupName, rowGroupName);
                    return "=" + firstCrossAggregateMethod + " / " + secondCrossAggregateMethod;
                // Value and total types that are not handled here give an empty string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns argument values for CrossAggregateExpression.
        /// </summary>
        /// <param name="arguments"> The settings with which an Expression is generated.</param>
        /// <returns> A tuple containing arguments used to CrossAggregateExpression.</returns>
        internal static (string ColumnArgument, string RowArgument) GetArgumentsForCrossAggregationExpression(CrossAggregationArguments arguments)
        {
            switch (arguments.DisplayType)
            {
                // A row total spans the whole tablix across columns, so the tablix scope takes the
                // column slot.
                case DisplayType.RowTotal:
                    return (arguments.TablixScopeName, arguments.RowName);

                case DisplayType.ColumnTotal:
                    return (arguments.ColumnName, arguments.TablixScopeName);

                // In a total expression, the parent names are replaced by the total-specific
                // names.
                case DisplayType.ParentColumnTotal:
                    return ((arguments.IsTotal ? arguments.TotalParentColumnName : arguments.ParentColumnName), arguments.RowName);

                case DisplayType.ParentRowTotal:
                    return (arguments.ColumnName, (arguments.IsTotal ? arguments.TotalParentRowName : arguments.ParentRowName));

                default:
                    return (string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// Storage of argument parameters that are passed to the CrossAggregateExpression.
    /// </summary>
    internal readonly struct CrossAggregationArguments
    {
        /// <summary>
        /// Storage of CrossAggregateExpression argument parameters.
        /// </summary>
        /// <param name="displayType">A member who refers to a set of aggregate values in a tablix.</param>
        /// <param name="parentColumnName">The name of the parent column.</param>
        /// <param name="parentRowName">The name of the parent row.</param>
        /// <param name="rowName">The name of the row.</param>
        /// <param name="columnName">The name of the column.</param>
        /// <param name="tablixScopeName">The name of tablix.</param>
        /// <param name="isTotal">Indicates whether to generate a Total expression or not.</param>
        /// <param name="totalParentColumnName">Current grouping column name or parent column grouping name that is used when a Total expression is generated.</param>
        /// <param name="totalParentRowName">Current grouping row name or parent row grouping name that is used when a Total expression is generated.</param>
        public CrossAggregationArguments(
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

        /// <summary>
        /// A member who refers to a set of aggregate values in a tablix.
        /// </summary>
        internal DisplayType DisplayType { get; }

        /// <summary>
        /// The name of the parent column.
        /// </summary>
        internal string ParentColumnName { get; }

        /// <summary>
        /// The name of the parent row.
        /// </summary>
        internal string ParentRowName { get; }

        /// <summary>
        /// The name of the row.
        /// </summary>
        internal string RowName { get; }

        /// <summary>
        /// The name of the column.
        /// </summary>
        internal string ColumnName { get; }

        /// <summary>
        /// The name of tablix.
        /// </summary>
        internal string TablixScopeName { get; }

        /// <summary>
        /// Indicates whether to generate a Total expression or not.
        /// </summary>
        internal bool IsTotal { get; }

        /// <summary>
        /// Current grouping column name or parent column grouping name that is used when a Total expression is generated.
        /// </summary>
        internal string TotalParentColumnName { get; }

        /// <summary>
        /// Current grouping row name or parent row grouping name that is used when a Total expression is generated.
        /// </summary>
        internal string TotalParentRowName { get; }
    }
}
