/*
 * Builds PageReportModel table pieces for the table wizard. These are a header with a
 * dataset-title row and a column-caption row, a detail row of field expressions, group headers and
 * footers, footers, and single-TextBox cells. CreateColumnRow also sizes the table's TableColumns:
 * it overwrites existing widths and appends columns until their count matches the column settings,
 * with all columns getting the same width from ColumnWidthCalculator. Header and detail creation
 * therefore both resize the same table. Every cell made here holds exactly one TextBox at
 * ReportItems[0], and styling and summary code elsewhere rely on that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GroupingColumnSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.ColumnSettings;
    internal static class TableLayoutHelper
    {
        /// <summary>
        /// For three columns, the header gets a dataset row spanning 3 and then a row of three
        /// captions. With no columns, the dataset row spans 1, no caption row is added, and one
        /// empty column is appended so the table still has a column.
        /// </summary>
        internal static Header CreateTableHeader(Table table, string dataSetName, IEnumerable<GroupingColumnSettings> columns, Report report, Length tableWidth, bool isFixedWidth = false)
        {
            Header header = new Header();
            var columnsNumber = columns != null ? columns.Count() : 0;
            TableRow dataSetRow = CreateDataSetRow(dataSetName, columnsNumber <= 0 ? 1 : columnsNumber);
            header.TableRows.Add(dataSetRow);
            if (columnsNumber > 0)
            {
                TableRow tableRow = CreateColumnRow(table, columns, report, CreateColumnHeaderTableCell, tableWidth, isFixedWidth);
                header.TableRows.Add(tableRow);
            }
            else
            {
                TableColumn tableColumn = CreateEmptyTableColumn(report, table, tableWidth, isFixedWidth);
                table.TableColumns.Add(tableColumn);
            }

            return header;
        }

        private static TableRow CreateDataSetRow(string dataSetName, int colSpan)
        {
            // The dataset name goes through CaseSplitter.Convert and is stored as literal text,
            // not a field expression, and then centered.
            var dataSetTableCell = CreateTableCell(CaseSplitter.Convert(dataSetName), false, colSpan);
            TextBoxStyleApplier.ApplyStylesToTextBox("Center", string.Empty, dataSetTableCell.ReportItems[0] as TextBox);
            return CreateTableRow(new[] { dataSetTableCell });
        }

        /// <summary>
        /// The detail row calls CreateColumnRow again, so it resets column widths to match the
        /// detail columns.
        /// </summary>
        internal static Details CreateTableDetails(Table table, IEnumerable<GroupingColumnSettings> columns, Report report, Length tableWidth)
        {
            TableRow tableRow = CreateColumnRow(table, columns, report, CreateDetailColumnTableCell, tableWidth, false);
            Details details = new Details()
            {
                TableRows = { tableRow }
            };
            return details;
        }

        internal static TableColumn CreateEmptyTableColumn(Report report, Table table, Length tableWidth, bool isFixedWidth = false)
        {
            // The width is computed for a single column from the table's left position and the
            // requested table width.
            var width = ColumnWidthCalculator.CalculateColumnWidth(report, table.Left, 1, tableWidth, isFixedWidth);
            var result = new TableColumn()
            {
                Width = width,
            };
            return result;
        }

        /// <summary>
        /// Columns beyond columnsNumber that already exist in the table keep their widths. Because
        /// columns is enumerated by Count and then ElementAt for each index, a lazy sequence is
        /// re-enumerated many times.
        /// </summary>
        private static TableRow CreateColumnRow(Table table, IEnumerable<GroupingColumnSettings> columns, Report report, Func<GroupingColumnSettings, TableCell> createCell, Length tableWidth, bool isFixedWidth = false)
        {
            var columnsNumber = columns.Count();
            var width = ColumnWidthCalculator.CalculateColumnWidth(report, table.Left, columnsNumber, tableWidth, isFixedWidth);

            TableCell[] tableCells = new TableCell[columnsNumber];
            for (int i = 0; i < columnsNumber; ++i)
            {
                if (i + 1 <= table.TableColumns.Count)
                {
                    table.TableColumns[i].Width = width;
                }
                else
                {
                    table.TableColumns.Add(new TableColumn()
                    {
                        Width = width
                    });
                }

                GroupingColumnSettings currentWizardColumn = columns.ElementAt(i);
                tableCells[i] = createCell(currentWizardColumn);
                var currentTextBox = (tableCells[i]?.ReportItems[0] as TextBox);

                // Mergeable columns are centered with no format; all other columns use their own
                // alignment and format type.
                if (currentWizardColumn is MergeableColumn)
                {
                    TextBoxStyleApplier.ApplyStylesToTextBox("Center", string.Empty, currentTextBox);
                }
                else
                {
                    TextBoxStyleApplier.ApplyStylesToTextBox((currentWizardColumn.AlignmentType, currentWizardColumn.FormatType), currentTextBox);
                }
                var expression = currentWizardColumn as MergeableColumn;
                // AutoMergeMode is set only when the column asks for a merge policy other than
                // NoMerge.
                if (expression != null && expression.MergePolicy != MergePolicyTypes.NoMerge)
                {
                    tableCells[i].AutoMergeMode = expression.MergePolicy;
                }

            }

            var newRow = CreateTableRow(tableCells);
            return newRow;
        }

        /// <summary>
        /// Header cells show the column's caption as literal text.
        /// </summary>
        private static Func<GroupingColumnSettings, TableCell> CreateColumnHeaderTableCell => (column) => CreateTableCell(column.HeaderText, false);

        /// <summary>
        /// Detail cells turn the source field name into a field expression through the default
        /// aggregation builder.
        /// </summary>
        private static Func<GroupingColumnSettings, TableCell> CreateDetailColumnTableCell => (column) => CreateTableCell(column.SourceFieldName);

        internal static Footer CreateTableFooter(IEnumerable<TableRow> rows)
        {
            Footer footer = new Footer();
            footer.TableRows.AddRange(rows);
            return footer;
        }

        internal static TableGroup CreateTableGroup()
        {
            var tableGroup = new TableGroup();
            return tableGroup;
        }

        /// <summary>
        /// The group header is a single centered cell spanning colSpan columns (at least 1). Its
        /// value is the header pattern filled with the split field caption and the field's default
        /// expression. Its TextBox is named from the table and group names, and it repeats on new
        /// pages when the group settings ask for it.
        /// </summary>
        internal static Header CreateTableGroupHeader(HeaderFooterGroupSettings groupSettings, int colSpan, string groupName, string tableName)
        {
            var header = new Header() { RepeatOnNewPage = groupSettings.RepeatGroupHeader };
            string fieldCaption = CaseSplitter.Convert(groupSettings.SourceFieldName);
            string valueExpression = string.Format(ReportDefaults.HeaderFieldExpressionValuePattern, fieldCaption, AggregationExpressionBuilder2.CreateDefaultExpression(groupSettings.SourceFieldName, false));

            var cell = CreateTableCell(
                groupSettings.SourceFieldName,
                valueExpression,
                colSpan <= 0 ? 1 : colSpan,
                StyleExpressionFormatter.CreateAlignmentExpression(AlignmentType.Center)
            );
            if (cell.ReportItems.Count > 0)
            {
                cell.ReportItems[0].Name = string.Format(
                    ReportDefaults.TableGroupCellNamePattern,
                    tableName,
                    groupName
                );
            }
            var row = CreateTableRow(new[] { cell });

            header.TableRows.Add(row);

            return header;
        }

        /// <summary>
        /// The rows come from the caller, such as summary rows, and repeat on each page only if the
        /// group settings say so.
        /// </summary>
        internal static Footer CreateTableGroupFooter(HeaderFooterGroupSettings groupSettings, IEnumerable<TableRow> rows)
        {
            Footer footer = new Footer() { RepeatOnNewPage = groupSettings.RepeatGroupFooter };
            footer.TableRows.AddRange(rows);
            return footer;
        }

        /// <summary>
        /// With isField true, value is a field name made into an expression; with false, it is
        /// stored as literal text.
        /// </summary>
        internal static TableCell CreateTableCell(string value, bool isField = true, int colSpan = 1)
        {
            TableCell tableCell = new TableCell() { ColSpan = colSpan };
            TextBox textBox = CreateTextBoxForCell(value, isField);
            tableCell.ReportItems.Add(textBox);
            return tableCell;
        }

        /// <summary>
        /// This overload takes an explicit expression. textAlign is applied only when it is not
        /// blank, and it is stored as an expression.
        /// </summary>
        internal static TableCell CreateTableCell(string fieldName, string expression, int colSpan = 1, string textAlign = "")
        {
            TableCell tableCell = new TableCell() { ColSpan = colSpan };
            TextBox textBox = CreateTextBoxForCell(fieldName, expression);
            if (!string.IsNullOrWhiteSpace(textAlign))
            {
                textBox.Style.TextAlign = (ExpressionInfo)textAlign;
            }
            tableCell.ReportItems.Add(textBox);
            return tableCell;
        }

        /// <summary>
        /// Every row gets the default row height in global units; null or empty cells leave the row
        /// with no cells.
        /// </summary>
        internal static TableRow CreateTableRow(TableCell[] cells = null)
        {
            var result = new TableRow 
            { 
                Height = LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.RowHeight)
            };

            if (cells != null && cells.Length > 0)
            {
                result.TableCells.AddRange(cells);
            }

            return result;
        }
        private static TextBox CreateTextBoxForCell(string fieldName, string expression)
        {
            TextBox textBox =
                new TextBox
                {
                    Value = ExpressionInfo.Parse(expression),
                };

            TextBoxStyleApplier.SetDefaultStyleToTextBox(textBox);
            return textBox;
        }

        private static TextBox CreateTextBoxForCell(string value, bool isField = true)
        {
            TextBox textBox =
                new TextBox
                {
                    Value = isField ? ExpressionInfo.Parse(AggregationExpressionBuilder2.CreateDefaultExpression(value, true)) : (ExpressionInfo)value,
                };

            TextBoxStyleApplier.SetDefaultStyleToTextBox(textBox);
            return textBox;
        }

        /// <summary>
        /// Every table created here gets the same name, the default table name followed by 1.
        /// </summary>
        internal static Table CreateTable()
        {
            var table = new Table();
            table.Name = $"{ReportDefaults.TableName}{1}";
            return table;
        }
    }
}
