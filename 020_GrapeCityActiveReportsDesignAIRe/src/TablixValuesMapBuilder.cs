/*
 * Builds the rectangular matrix of body cell values. Column descriptors come from
 * ColumnSegmentsBuilder when there is a column hierarchy, and from FlatValuesBuilder otherwise.
 * Row descriptors come from RowSegmentsBuilder, or else a single scope-named row. Every row
 * descriptor is crossed with every column descriptor, and each cell gets a cloned value whose
 * expression is wrapped in an aggregate for the tablix scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class TablixValuesMapBuilder : IBuilder<TablixCellValue[,]>
    {
        /// <summary>
        /// Despite the name, these are the raw tablix values, repeated under each column segment.
        /// </summary>
        private readonly IEnumerable<TablixCellValue> _columnValuesDescriptors;
        private readonly string _tablixScopeName;
        private readonly TablixGroup _columnGroupsHierarchy;
        private readonly TablixGroup _rowGroupsHierarchy;

        public TablixValuesMapBuilder(IEnumerable<TablixCellValue> tablixValues, string tablixScopeName, TablixGroup rowGroupsHierarchy, TablixGroup columnGroupsHierarchy)
        {
            _columnValuesDescriptors = tablixValues;
            _tablixScopeName = tablixScopeName;
            _rowGroupsHierarchy = rowGroupsHierarchy;
            _columnGroupsHierarchy = columnGroupsHierarchy;
        }

        private TablixCellValue[,] BuildValuesMap()
        {
            IEnumerable<ValueDescriptor> columnValuesDescriptors;
            if (_columnGroupsHierarchy != null)
            {
                columnValuesDescriptors = new ColumnSegmentsBuilder(_columnGroupsHierarchy, _columnValuesDescriptors, _tablixScopeName).Build();
            }
            else
            {
                columnValuesDescriptors = FlatValuesBuilder.Build(this._columnValuesDescriptors, this._tablixScopeName);
            }

            IEnumerable<ValueDescriptor> rowDescriptors;
            if (_rowGroupsHierarchy != null)
            {
                rowDescriptors = new RowSegmentsBuilder(_rowGroupsHierarchy, _tablixScopeName).Build();
            }
            else
            {
                rowDescriptors = CreateEmptyRowDescriptors();
            }

            return CreateValuesMap(rowDescriptors, columnValuesDescriptors);
        }

        /// <summary>
        /// With no row hierarchy, the matrix gets exactly one row, named after the scope.
        /// </summary>
        private IEnumerable<ValueDescriptor> CreateEmptyRowDescriptors()
        {
            return new List<ValueDescriptor>
            {
                new ValueDescriptor(){RowName = _tablixScopeName, ParentRowName = _tablixScopeName}
            };
        }

        private TablixCellValue[,] CreateValuesMap(
            IEnumerable<ValueDescriptor> rowsDescriptors,
            IEnumerable<ValueDescriptor> columnDescriptors)
        {
            // Rows follow the row descriptor order and columns follow the column descriptor order.
            // With one row group Region with a total and 2 values with no column groups, the
            // matrix is 2 × 2: the leaf row, then the total row.
            TablixCellValue[,] tablixValues = new TablixCellValue[rowsDescriptors.Count(), columnDescriptors.Count()];
            for (int nRowIndex = 0; nRowIndex < rowsDescriptors.Count(); nRowIndex++)
            {
                ValueDescriptor rowDescriptor = rowsDescriptors.ElementAt(nRowIndex);
                for (int nColumnIndex = 0; nColumnIndex < columnDescriptors.Count(); nColumnIndex++)
                {
                    ValueDescriptor descriptor = columnDescriptors.ElementAt(nColumnIndex);
                    tablixValues[nRowIndex, nColumnIndex] = CreateTablixValue(descriptor, rowDescriptor);
                }
            }

            return tablixValues;
        }

        private TablixCellValue CreateTablixValue(ValueDescriptor sourceColumnValueDescriptor, ValueDescriptor sourceRowValueDescriptor)
        {
            // Cloned per cell so the column descriptor, which is reused for every row, is not
            // changed; the expression below is written on the value object returned by the clone.
            var nTablixValueDescriptor = sourceColumnValueDescriptor.Clone() as ValueDescriptor;
            nTablixValueDescriptor.RowName = sourceRowValueDescriptor.RowName;
            nTablixValueDescriptor.ParentRowName = sourceRowValueDescriptor.ParentRowName;
            nTablixValueDescriptor.TotalParentRowName = sourceRowValueDescriptor.TotalParentRowName;
            // The total flag comes from the row side, replacing the column descriptor's own flag.
            nTablixValueDescriptor.IsTotal = sourceRowValueDescriptor.IsTotal;

            // Reads the cell's current expression and replaces it with the aggregate-wrapped one;
            // only the value and the scope name feed it.
            nTablixValueDescriptor.Value.ExpressionValue = CreateExpression(nTablixValueDescriptor);

            return nTablixValueDescriptor.Value;
        }

        private string CreateExpression(ValueDescriptor valueDescriptor)
        {
            return ValueExpressionBuilder.Build(valueDescriptor.Value, _tablixScopeName);
        }

        public TablixCellValue[,] Build()
        {
            return BuildValuesMap();
        }
    }
}
