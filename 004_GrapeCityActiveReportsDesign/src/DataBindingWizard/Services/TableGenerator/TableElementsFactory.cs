/*
 * Builds page-report table parts for the data binding wizard. The header has a title row that
 * shows the converted data set name spanning every column, then a column header row. The details
 * row holds field expressions, and footers and group headers and footers are built around given
 * summary rows. Column widths come from ColumnTools.CalculateColumnWidth and are written into the
 * table's TableColumns while rows are built, so the header and details calls both resize the same
 * table. Each cell holds one text box created through CreateComponent with the default style, then
 * aligned and formatted per column.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator
{
    internal class TableElementsFactory : BaseElementsFactory
    {
        public TableElementsFactory(IReportWizardNameCreationService nameCreationService)
            : base(nameCreationService)
        {
        }

        /// <summary>
        /// A null or empty settings list gives a count of 0, so the title cell spans 1 and a single
        /// empty column is added instead of a header row. With 3 settings, the title spans 3 and a
        /// 3-cell header row is added.
        /// </summary>
        internal Header CreateTableHeader(Table table, string dataSetName, IEnumerable<ColumnSettings>? columnsSettings, Report report, Length initialWidth, bool limitColumnMaxSize = false)
        {
            var header = new Header();
            var countColumns = columnsSettings?.Count() ?? 0;
            var dataSetRow = CreateDataSetRow(dataSetName, countColumns <= 0 ? 1 : countColumns);
            header.TableRows.Add(dataSetRow);

            if (countColumns > 0)
            {
                var colHeadersRow = CreateColumnRow(table, columnsSettings, report, CreateColumnHeaderTableCell, initialWidth, limitColumnMaxSize);
                header.TableRows.Add(colHeadersRow);
            }
            else
            {
                var emptyTableColumn = CreateEmptyTableColumn(report, table, initialWidth, limitColumnMaxSize);
                table.TableColumns.Add(emptyTableColumn);
            }

            return header;
        }

        /// <summary>
        /// The title is literal text, not a field expression, and is centered.
        /// </summary>
        private TableRow CreateDataSetRow(string dataSetName, int columnsCount)
        {
            var readyDataSetName = CamelCaseConverter.CamelCaseConverter.Convert(dataSetName);
            var dataSetCell = CreateTableCell(readyDataSetName, false, columnsCount);
            // ReportItems[0] is the text box that CreateTableCell adds to the cell.
            StyleTools.ApplyStylesToTextBox("Center", string.Empty, dataSetCell.ReportItems[0] as TextBox);
            var dataSetRow = CreateTableRow(new[] { dataSetCell });
            return dataSetRow;
        }

        /// <summary>
        /// Detail cells bind to field expressions; the column widths are rewritten using
        /// limitColumnMaxSize at its default of false.
        /// </summary>
        internal Details CreateTableDetails(Table table, IEnumerable<ColumnSettings>? columnsSettings, Report report, Length initialWidth)
        {
            var colDetailsRow = CreateColumnRow(table, columnsSettings, report, CreateDetailColumnTableCell, initialWidth);
            var details = new Details();
            details.TableRows.Add(colDetailsRow);
            return details;
        }

        /// <summary>
        /// The width is computed as if the table had a single column.
        /// </summary>
        internal TableColumn CreateEmptyTableColumn(Report report, Table table, Length initialWidth, bool limitColumnMaxSize = false)
        {
            var currWidth = ColumnTools.CalculateColumnWidth(report, table.Left, 1, initialWidth, limitColumnMaxSize);
            return new TableColumn
            {
                Width = currWidth
            };
        }

        /// <summary>
        /// Column i is reused when the table already has it and appended otherwise, and every one
        /// gets the same width. For example, a table with 1 column and 4 settings gets column 0
        /// resized and three columns added. Columns beyond the settings count are left unchanged.
        /// </summary>
        private TableRow CreateColumnRow(Table table, IEnumerable<ColumnSettings>? columnsSettings, Report report, Func<ColumnSettings, TableCell> tableCellCreator, Length initialWidth, bool limitColumnMaxSize = false)
        {
            var countColumns = columnsSettings.Count();
            var currWidth = ColumnTools.CalculateColumnWidth(report, table.Left, countColumns, initialWidth, limitColumnMaxSize);
            var cells = new TableCell[countColumns];
            for (var i = 0; i < countColumns; i++)
            {
                if (i + 1 <= table.TableColumns.Count)
                {
                    table.TableColumns[i].Width = currWidth;
                }
                else
                {
                    table.TableColumns.Add(new TableColumn() { Width = currWidth });
                }

                // ElementAt walks the sequence again on each pass when the input is not an indexed
                // collection.
                var column = columnsSettings.ElementAt(i);
                cells[i] = tableCellCreator.Invoke(column);
                var textBox = cells[i]?.ReportItems[0] as TextBox;
                // Group columns are always centered and keep a date format only when their format
                // type is Date. Other columns use their own alignment and format.
                if (column is GroupColumnSettings)
                {
                    if (column.FormatType == FormatType.Date)
                    {
                        StyleTools.ApplyStylesToTextBox((AlignmentType.Center, column.FormatType), textBox);
                    }
                    else
                    {
                        StyleTools.ApplyStylesToTextBox("Center", string.Empty, textBox);
                    }
                }
                else
                {
                    StyleTools.ApplyStylesToTextBox((column.AlignmentType, column.FormatType), textBox);
                }

                // Set AutoMerge for the cell
                if (column is GroupColumnSettings columnSettings && columnSettings.MergePolicy != MergePolicy.None)
                {
                    // Merging is applied only to group columns whose policy is not None.
                    cells[i].AutoMergeMode = columnSettings.MergePolicy;
                }
            }

            return CreateTableRow(cells);
        }

        /// <summary>
        /// Header cells show HeaderText as literal text, while detail cells below wrap
        /// SourceFieldName in the default field expression.
        /// </summary>
        private Func<ColumnSettings, TableCell> CreateColumnHeaderTableCell => tableColumnSettings => CreateTableCell(tableColumnSettings.HeaderText, false);

        private Func<ColumnSettings, TableCell> CreateDetailColumnTableCell => tableColumnSettings => CreateTableCell(tableColumnSettings.SourceFieldName);

        internal Footer CreateTableFooter(IEnumerable<TableRow> footerSummaryRows)
        {
            var footer = new Footer();
            footer.TableRows.AddRange(footerSummaryRows);
            return footer;
        }

        internal TableGroup CreateTableGroup() => new();

        /// <summary>
        /// Creates a header for the table group.
        /// </summary>
        /// <param name="groupSettings">The settings for the table group.</param>
        /// <param name="countColumns">The number of columns in the table.</param>
        /// <param name="tableGroupSuffix">The suffix to be added to the group header cell name.</param>
        /// <param name="tableName">The name of the table.</param>
        /// <returns>A header component with the specified settings and properties.</returns>
        internal Header CreateTableGroupHeader(TableGroupingSettings groupSettings, int countColumns, string tableGroupSuffix, string tableName)
        {
            var groupHeader = new Header { RepeatOnNewPage = groupSettings.RepeatGroupHeader };
            var dataSetName = CamelCaseConverter.CamelCaseConverter.Convert(groupSettings.SourceFieldName);
            // The value fills Constants.HeaderFieldExpressionValuePattern with the converted field
            // name and the default expression for the field.
            var expressionValue = string.Format(Constants.HeaderFieldExpressionValuePattern, dataSetName,
                AggregationFactoryBase.CreateDefaultExpression(groupSettings.SourceFieldName, false));
            var tableCell = CreateTableCell(
                groupSettings.SourceFieldName,
                expressionValue,
                countColumns <= 0 ? 1 : countColumns,
                TypeResolvers.CreateAlignmentExpression(AlignmentType.Center));
            if (tableCell.ReportItems.Count > 0)
            {
                // The text box is named from Constants.TableGroupCellNamePattern using the table
                // name and the suffix.
                tableCell.ReportItems[0].Name = string.Format(Constants.TableGroupCellNamePattern, tableName, tableGroupSuffix);
            }

            var headerTableRow = CreateTableRow(new[] { tableCell });
            groupHeader.TableRows.Add(headerTableRow);
            return groupHeader;
        }

        internal Footer CreateTableGroupFooter(TableGroupingSettings groupSettings, IEnumerable<TableRow> footerSummaryRows)
        {
            var groupFooter = new Footer { RepeatOnNewPage = groupSettings.RepeatGroupFooter };
            groupFooter.TableRows.AddRange(footerSummaryRows);
            return groupFooter;
        }

        /// <summary>
        /// When isExpressionFields is true the value is the default expression for the field; when
        /// false the text is cast directly to an expression.
        /// </summary>
        internal TableCell CreateTableCell(string sourceFieldName, bool isExpressionFields = true, int colSpan = 1)
        {
            var tableCell = new TableCell { ColSpan = colSpan };

            var textBox = CreateTextBoxForCell(sourceFieldName, isExpressionFields);
            tableCell.ReportItems.Add(textBox);
            return tableCell;
        }

        /// <summary>
        /// The expression string is used as given; a non-blank alignText overrides the TextAlign
        /// set by the default style because it is applied afterwards.
        /// </summary>
        internal TableCell CreateTableCell(string dataElementName, string expressionValue, int colSpan = 1, string alignText = "")
        {
            var tableCell = new TableCell { ColSpan = colSpan };

            var textBox = CreateTextBoxForCell(dataElementName, expressionValue);
            if (!string.IsNullOrWhiteSpace(alignText))
            {
                textBox.Style.TextAlign = (ExpressionInfo)alignText;
            }

            tableCell.ReportItems.Add(textBox);
            return tableCell;
        }

        internal TableRow CreateTableRow(TableCell[]? cells = null)
        {
            // Row height is the Constants.RowHeight value converted to global units; a null or
            // empty array gives a row with no cells.
            var tableRow = new TableRow { Height = UnitConverter.ConvertToGlobalUnits(Constants.RowHeight) };
            if (cells != null && cells.Length > 0)
            {
                tableRow.TableCells.AddRange(cells);
            }

            return tableRow;
        }

        /// <summary>
        /// The two overloads differ by the type of the second argument, so passing a string selects
        /// this one and passing a bool selects the field-expression one.
        /// </summary>
        private TextBox CreateTextBoxForCell(string dataElementName, string expressionValue)
        {
            var textBox = (TextBox)CreateComponent(typeof(TextBox));
            textBox.Value = ExpressionInfo.FromString(expressionValue);
            StyleTools.SetDefaultStyleToTextBox(textBox);
            return textBox;
        }

        private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields = true)
        {
            var textBox = (TextBox)CreateComponent(typeof(TextBox));
            textBox.Value = isExpressionFields
                ? ExpressionInfo.FromString(AggregationFactoryBase.CreateDefaultExpression(sourceFieldName, true))
                : (ExpressionInfo)sourceFieldName;
            StyleTools.SetDefaultStyleToTextBox(textBox);
            return textBox;
        }

        /// <summary>
        /// The table is created through the base factory's CreateComponent, as the text boxes are.
        /// </summary>
        internal Table CreateTable() => (Table)CreateComponent(typeof(Table));
    }
}
