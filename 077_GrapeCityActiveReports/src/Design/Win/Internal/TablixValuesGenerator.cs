/*
 * Turns the wizard's value and group settings into tablix body content. ValueConverter and
 * GroupConverter map settings objects to TablixValue and GroupDescriptor. TablixValuesBuilder has
 * ValuesMapBuilder cross every row descriptor with every column descriptor into a grid of per-cell
 * cloned values, each carrying an aggregate expression for its scope. It then turns that grid into
 * body rows and hands the rows builder back for later styling. CornerBuilder separately lays out
 * the corner: one header row naming the dataset, spanning all row-group columns and column levels,
 * followed by empty rows for the remaining levels.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using DisplayType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using FormatType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using AlignmentType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IStyleApplier = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.IStylePatch;
	internal class TablixValuesBuilder
    {
        /// <summary>
        /// The produced rows are appended after any rows the body already holds. The rows builder
        /// is returned as IStyleApplier so the caller can apply its styles once the rest of the
        /// tablix is styled.
        /// </summary>
        internal static IStyleApplier SetValues(Tablix tablix, GroupDescriptor rows, GroupDescriptor columns, IEnumerable<TablixValue> values, TypeOrderGroup typeOrderGroup, Length columnHeight, TablixBuilder generator)
        {
            var generator2 = new ValuesMapBuilder(values, tablix.Name, rows, columns, typeOrderGroup);
            // The grid passed on has one row per row descriptor and one column per column
            // descriptor.
            IBuilder<IEnumerable<TablixRow>> builder = new TablixValueRowsBuilder(generator2.Build(), columnHeight, generator); 
            var tablixRows = builder.Build().ToList();

            for (int i = 0; i < tablixRows.Count(); i++)
            {
                tablix.TablixBody.TablixRows.Add(tablixRows.ElementAt(i));
            }
            return builder as IStyleApplier;
        }
    }

    /// <summary>
    /// Produces a row-major grid of TablixValue in which each cell joins one row scope with one
    /// column scope and gets its own aggregate expression.
    /// </summary>
    internal class ValuesMapBuilder : IBuilder<TablixValue[,]>
    {
        private IEnumerable<TablixValue> values;
        private string tablixName;
        GroupDescriptor rows;
        GroupDescriptor columns;
        TypeOrderGroup _groupsTypeEnum;

        public ValuesMapBuilder(IEnumerable<TablixValue> values, string tablixName, GroupDescriptor rows, GroupDescriptor columns, TypeOrderGroup groupsTypeEnum)
        {
            this.values = values;
            this.tablixName = tablixName;
            this.rows = rows;
            this.columns = columns;
            _groupsTypeEnum = groupsTypeEnum;
        }

        private TablixValue[,] BuildValuesMap()
        {
            IEnumerable<ValueDescriptor> columnsValues;
            // With column groups, the column descriptors come from the combined group; without
            // them, they come straight from the value list.
            if (columns != null)
                columnsValues = new FlatValueSegmentBuilder(columns, values, tablixName).Build();
            else
                columnsValues = ValueDescriptorMapper.Build(values, tablixName);

            IEnumerable<ValueDescriptor> rowsValues;
            if (rows != null)
                rowsValues = new SequentialGroupSegmentBuilder(rows, tablixName, _groupsTypeEnum).Build();
            else
                rowsValues = CreateRowValues();

            return CreateValuesMap(rowsValues, columnsValues);
        }

        private IEnumerable<ValueDescriptor> CreateRowValues()
        {
            // This single descriptor uses the tablix name as both row and parent row, which stands
            // for the whole tablix. When both expression paths come back as that name,
            // CreateExpression forces GrandTotal.
            return new List<ValueDescriptor>() { new ValueDescriptor() { RowName = tablixName, ParentRowName = tablixName } };
        }

        private TablixValue[,] CreateValuesMap(IEnumerable<ValueDescriptor> rowDescriptors, IEnumerable<ValueDescriptor> columnDescriptors)
        {
            // For example, 2 row descriptors and 4 column descriptors give a 2 × 4 grid of 8
            // cells, filled row by row.
            var result = new TablixValue[rowDescriptors.Count(), columnDescriptors.Count()];

            for (int rowIndex = 0; rowIndex < rowDescriptors.Count(); rowIndex++)
            {
                var rowData = rowDescriptors.ElementAt(rowIndex);

                for (int columnIndex = 0; columnIndex < columnDescriptors.Count(); columnIndex++)
                {
                    var columnData = columnDescriptors.ElementAt(columnIndex);

                    result[rowIndex, columnIndex] = CreateTablixValue(columnData, rowData);
                }
            }

            return result;
        }

        private TablixValue CreateTablixValue(ValueDescriptor column, ValueDescriptor row)
        {
            // The column descriptor is cloned, including its TablixValue, because each cell
            // overwrites the row names, DisplayType and ExpressionValue. A single shared instance
            // would leave every cell of a column with the last row's expression.
            var value = column.Clone() as ValueDescriptor;
            // Row scope fields and the total flag come from the row descriptor; column scope
            // fields stay as cloned.
            value.RowName = row.RowName;
            value.ParentRowName = row.ParentRowName;
            value.TotalParentRowName = row.TotalParentRowName;
            value.IsTotal = row.IsTotal;

            value.Value.ExpressionValue = CreateExpression(value);

            return value.Value;
        }

        private string CreateExpression(ValueDescriptor value)
        {
            var (columnPath, rowPath) = AggregationExpressionBuilder.GetCrossExpressionArguments(value, tablixName);

            // DisplayType is forced to GrandTotal in two cases: both paths equal the tablix name,
            // or the type is not already GrandTotal and the validator rejects it for these paths.
            if ((columnPath == rowPath && columnPath == tablixName)
                || value.Value.DisplayType != DisplayType.GrandTotal
                    && !DataBindingWizard.Services.Builders.TablixWizardBuilders.Core.TablixValuesBuilders.AggregationExpressionBuilder.DisplayTypeValidator.Validate(columnPath, rowPath, value.Value.DisplayType))
            {
                value.Value.DisplayType = DisplayType.GrandTotal;
            }

            // Build still sees the source field name that ValueConverter put in ExpressionValue.
            // CreateTablixValue then replaces it with the returned string.
            return AggregationExpressionBuilder.Build(columnPath, rowPath, value.Value, tablixName);
        }

        /// <inheritdoc />
        public TablixValue[,] Build()
        {
            return BuildValuesMap();
        }
    }

    /// <summary>
    /// Describes one cell's scope: the row and column names, their parents and total parents, the
    /// total flag and the value.
    /// </summary>
    internal sealed class ValueDescriptor : System.ICloneable
    {
        public string ParentColumnName { get; set; }

        public string ParentRowName { get; set; }

        public string ColumnName { get; set; }

        public string RowName { get; set; }

        public TablixValue Value { get; set; }

        public bool IsTotal { get; set; }

        public string TotalParentRowName { get; set; }

        public string TotalParentColumnName { get; set; }

        public object Clone()
        {
            // Every property is copied, and Value is itself cloned when not null, so descriptors
            // made from one column never share a TablixValue.
            return new ValueDescriptor() { Value = Value?.Clone() as TablixValue, ParentColumnName = ParentColumnName, TotalParentColumnName = TotalParentColumnName, TotalParentRowName = TotalParentRowName, ColumnName = ColumnName, ParentRowName = ParentRowName, RowName = RowName, IsTotal = IsTotal };
        }
    }

    internal static class ValueConverter
    {
        internal static TablixValue Convert(TablixValueSettings type)
        {
            // Null settings yield a TablixValue with default properties, so each setting still
            // yields one element.
            if (type == null)
                return new TablixValue();

            return new TablixValue()
            {
                AggregateType = type.AggregateType,
                DisplayType = type.DisplayType,
                ExpressionValue = type.SourceFieldName,
                FormatType = type.FormatType,
            };
        }

        internal static IEnumerable<TablixValue> Convert(IEnumerable<TablixValueSettings> types)
        {
            // Conversion is lazy through yield, and each step counts and indexes types again. The
            // callers shown turn the result into a list once.
            for (int i = 0; i < types.Count(); i++)
            {
                yield return ValueConverter.Convert(types.ElementAt(i));
            }
        }
    }

    internal static class GroupConverter
    {
        internal static GroupDescriptor Convert(GroupItemSettings group)
        {
            // Null settings yield a descriptor with default properties, so each setting still
            // yields one element.
            if(group == null)
                return new GroupDescriptor();

            // DisplayTotalRowFirst maps to DisplayTotalBeforeGroup and IncludeTotalRow to
            // IncludeTotal. GroupName, HeaderText, FormatType, AlignmentType and InternalGroups
            // keep their defaults.
            return new GroupDescriptor()
            {
                SourceFieldName = group.SourceFieldName,
                SortingItem = group.SortingItem,
                DisplayTotalBeforeGroup = group.DisplayTotalRowFirst,
                IncludeTotal = group.IncludeTotalRow,
                StartGroupOnNewPage = group.StartGroupOnNewPage,
                ExpandCollapseGroup = group.ExpandCollapseGroup
            };
        }

        internal static IEnumerable<GroupDescriptor> Convert(IEnumerable<GroupItemSettings> types)
        {
            for (int i = 0; i < types.Count(); i++)
            {
                yield return GroupConverter.Convert(types.ElementAt(i));
            }
        }
    }

    internal class GroupDescriptor
    {
        /// <summary>
        /// Уникальное имя группы
        /// </summary>
        internal string GroupName { get; set; }

        /// <summary>
        /// Порядок сортировки
        /// </summary>
        internal SortingOption SortingItem { get; set; }

        /// <summary>
        /// Поле по которому сгруппированы значения
        /// </summary>
        internal string SourceFieldName { get; set; }

        /// <summary>
        /// Текст в ячейке заголовка группы
        /// </summary>
        internal string HeaderText { get; set; }

        /// <summary>
        /// The descriptor nested inside this one; GroupConverter leaves it null.
        /// </summary>
        internal GroupDescriptor InternalGroups { get; set; }

        /// <summary>
        /// Нужно ли показывать итоговую строку или итоговый столбец для данной группы
        /// </summary>
        internal bool IncludeTotal { get; set; }

        /// <summary>
        /// Нужно ли показывать строку или столбец итога выше значений группы
        /// </summary>
        internal bool DisplayTotalBeforeGroup { get; set; }

        /// <summary>
        /// Формат данных для этой колонки.
        /// </summary>
        internal FormatType FormatType { get; set; }

        /// <summary>
        /// Выравнивание данных для данной колонки.
        /// </summary>
        internal AlignmentType AlignmentType { get; set; }

        /// <summary>
        /// Разделить на страницы
        /// </summary>
        internal bool StartGroupOnNewPage { get; set; }

        /// <summary>
        /// Развернуть
        /// </summary>
        internal bool ExpandCollapseGroup { get; set; }
    }


    /// <summary>
    /// Builds the tablix corner: a header row whose first cell shows the dataset name, followed by
    /// one empty row for each column level beyond the first.
    /// </summary>
    internal class CornerBuilder : ElementsFactoryHolder, IBuilder<TablixCorner>
    {
        private readonly string _dataSetName;
        private readonly int _rowGroupsCount;
        private readonly int _columnLevelCount;

        public CornerBuilder(string dataSetName, int rowGroupsCount, int columnLevelCount, TablixBuilder generator):base(generator)
        {
            _dataSetName = dataSetName;
            _rowGroupsCount = rowGroupsCount;
            _columnLevelCount = columnLevelCount;
        }

        private TablixCorner BuildTablixCorner()
        {
            var corner = ElementsFactory.GetOrCreateCorner();
            AddHeaderCornerRow(corner);
            AddEmptyCornerRows(corner);

            return corner;
        }

        private void AddEmptyCornerRows(TablixCorner corner)
        {
            // For example, 3 column levels add 2 empty rows, while 1 level or none adds no rows.
            var emptyRowsCount = _columnLevelCount - 1;

            if (emptyRowsCount <= 0)
                return;

            for (int k = 0; k < emptyRowsCount; k++)
            {
                var row = ElementsFactory.CreateTablixCornerRow();
                // Each empty row gets one cell per row-group column even where the header cell's
                // row span covers it, so every corner row has the same cell count.
                for (int j = 0; j < _rowGroupsCount; j++)
                {
                    row.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
                }
                corner.TablixCornerRows.Add(row);
            }
        }

        private void AddHeaderCornerRow(TablixCorner corner)
        {
            var headerRow = BuildHeaderTablixCornerRow();
            corner.TablixCornerRows.Add(headerRow);
        }

        private TablixCornerRow BuildHeaderTablixCornerRow()
        {
            var headerRow = ElementsFactory.CreateTablixCornerRow();
            var dataSetCornerCell = CreateDataSetNameTablixCornerCell();
            headerRow.TablixCornerCell.Add(dataSetCornerCell);

            // The header row holds the named cell plus rowGroupsCount - 1 empty cells; for
            // example, 3 row groups give 1 named and 2 empty cells.
            for (int j = 0; j < _rowGroupsCount - 1; j++)
            {
                headerRow.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
            }

            return headerRow;
        }

        private TablixCornerCell CreateDataSetNameTablixCornerCell()
        {
            string dataSetName = CaseSplitter.Convert(_dataSetName);

            var dataSetCornerCell = ElementsFactory.CreateTablixCornerCell(string.Empty, dataSetName);
            TextBoxStyler.ApplyDefaultHeaderStyle(dataSetCornerCell.CellContents?.ReportItem as TextBox);

            // Spans are set only when above 1. For example, 3 row groups and 2 column levels give
            // a cell with RowSpan 2 and ColSpan 3, covering the whole corner.
            if (_columnLevelCount > 1)
            {
                dataSetCornerCell.CellContents.RowSpan = _columnLevelCount;
            }
            if (_rowGroupsCount > 1)
            {
                dataSetCornerCell.CellContents.ColSpan = _rowGroupsCount;
            }

            return dataSetCornerCell;
        }

        /// <inheritdoc />
        public TablixCorner Build()
        {
            return BuildTablixCorner();
        }
    }
}
