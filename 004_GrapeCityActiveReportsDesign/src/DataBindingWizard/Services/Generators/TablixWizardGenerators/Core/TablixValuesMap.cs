/*
 * Builds the grid of value cells for a tablix: one row per row descriptor and one column per
 * column descriptor. Column descriptors come from the column group tree combined with the values,
 * or from the values alone when there are no column groups. Row descriptors come from the row
 * group tree, or are a single tablix-scoped descriptor when there are no row groups. Each cell
 * clones its column descriptor and copies in the row descriptor's names and total flag. The cell's
 * display type may then be forced to GrandTotal, and its ExpressionValue is replaced with an
 * aggregate expression for that row and column scope pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders.FlatGroupsBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core
{
    internal class TablixValuesMap : ITablixBuilder<TablixValue[,]>
    {
        private readonly IEnumerable<TablixValue> _tablixValues;
        private readonly string _tablixScopeName;
        private readonly GroupValue _rowGroupsHierarchy;
        private readonly GroupValue _columnGroupsHierarchy;
        private readonly TypeOrderGroup _typeOrderGroup;

        public TablixValuesMap(IEnumerable<TablixValue> tablixValues, string tablixScopeName, GroupValue rowGroupsHierarchy, GroupValue columnGroupsHierarchy, TypeOrderGroup typeOrderGroup)
        {
            _tablixValues = tablixValues;
            _tablixScopeName = tablixScopeName;
            _rowGroupsHierarchy = rowGroupsHierarchy;
            _columnGroupsHierarchy = columnGroupsHierarchy;
            _typeOrderGroup = typeOrderGroup;
        }

        private TablixValue[,] BuildValuesMap()
        {
            IEnumerable<ValueDescriptor> columnValues;
            // Values are passed only to the column side, so each cell's TablixValue comes from its
            // column descriptor, while row descriptors supply only row names and the total flag.
            if (_columnGroupsHierarchy != null)
            {
                columnValues = new FlatColumnGroupsBuilder(_columnGroupsHierarchy, _tablixValues,
                    _tablixScopeName).Build();
            }
            else 
            {
                columnValues = FlatValuesBuilder.Build(_tablixValues, _tablixScopeName);
            }

            IEnumerable<ValueDescriptor> rowValues;
            if (_rowGroupsHierarchy != null)
            {
                // The order type affects only how row groups are flattened; column flattening does
                // not use it.
                rowValues = new FlatRowGroupsBuilder(_rowGroupsHierarchy, _tablixScopeName, _typeOrderGroup).Build();
            } else
            {
                rowValues = CreateEmptyRowDescriptors();
            }

            return CreateValuesMap(rowValues, columnValues);
        }

        private IEnumerable<ValueDescriptor> CreateEmptyRowDescriptors()
        {
            // A descriptor whose row and parent row are both the tablix scope gives exactly one
            // grid row, aggregated over the whole tablix.
            return new List<ValueDescriptor>() {new ValueDescriptor() { RowName = _tablixScopeName, ParentRowName = _tablixScopeName }};
        }

        private TablixValue[,] CreateValuesMap(IEnumerable<ValueDescriptor> rowsDescriptors, IEnumerable<ValueDescriptor> columnDescriptors)
        {
            // Index [i, j] is row descriptor i and column descriptor j. For example, 2 row
            // descriptors and 3 column descriptors give 6 cells, and no descriptors on either side
            // gives an empty grid.
            var tablixValues = new TablixValue[rowsDescriptors.Count(), columnDescriptors.Count()];

            for (int i = 0; i < rowsDescriptors.Count(); i++)
            {
                var sourceRowValueDescriptor = rowsDescriptors.ElementAt(i);
                for (int j = 0; j < columnDescriptors.Count(); j++)
                {
                    var sourceColumnValueDescriptor = columnDescriptors.ElementAt(j);

                    tablixValues[i, j] = CreateTablixValue(sourceColumnValueDescriptor, sourceRowValueDescriptor);
                }
            }

            return tablixValues;
        }

        private TablixValue CreateTablixValue(ValueDescriptor sourceColumnValueDescriptor, ValueDescriptor sourceRowValueDescriptor)
        {
            // Cloning gives every cell its own Value. Without it, the expression and display type
            // written for one row would overwrite those of every other row sharing the same column
            // descriptor.
            var targetValueDescriptor = sourceColumnValueDescriptor.Clone() as ValueDescriptor;
            // Row-side fields come from the row descriptor, while ColumnName, ParentColumnName and
            // TotalParentColumnName stay as cloned from the column descriptor.
            targetValueDescriptor.RowName = sourceRowValueDescriptor.RowName;
            targetValueDescriptor.ParentRowName = sourceRowValueDescriptor.ParentRowName;
            targetValueDescriptor.TotalParentRowName = sourceRowValueDescriptor.TotalParentRowName;
            targetValueDescriptor.IsTotal = sourceRowValueDescriptor.IsTotal;

            targetValueDescriptor.Value.ExpressionValue = CreateExpression(targetValueDescriptor);
            return targetValueDescriptor.Value;
        }

        private string CreateExpression(ValueDescriptor valueDescriptor)
        {
            // In the test below, && binds tighter than ||, so it reads as: (both scopes equal the
            // tablix scope) or (the display type is not Default and fails validation for this
            // scope pair).
            var scopeArgs = AggregationExpressionBuilder.GetCrossExpressionArguments(valueDescriptor, _tablixScopeName);

            // The display type becomes GrandTotal when both scopes equal the tablix scope, or when
            // a non-Default display type fails validation for this scope pair. This changes the
            // cell's Value in place before the expression is built.
            if (scopeArgs.columnGroupName == scopeArgs.rowGroupName && scopeArgs.columnGroupName == _tablixScopeName ||
                valueDescriptor.Value.DisplayType != DisplayType.Default && !AggregationExpressionBuilder.DisplayTypeValidator.Validate(scopeArgs.columnGroupName, scopeArgs.rowGroupName, valueDescriptor.Value.DisplayType))
            {
                valueDescriptor.Value.DisplayType = DisplayType.GrandTotal;

            }
            // The expression is built after any GrandTotal override, so it reflects the final
            // display type stored on the cell's Value.
            return AggregationExpressionBuilder.Build(scopeArgs.columnGroupName, scopeArgs.rowGroupName, valueDescriptor.Value, _tablixScopeName);
        }


        /// <summary>
        /// Each call rebuilds the whole grid from the stored inputs.
        /// </summary>
        public TablixValue[,] Build()
        {
            return BuildValuesMap();
        }
    }
}
