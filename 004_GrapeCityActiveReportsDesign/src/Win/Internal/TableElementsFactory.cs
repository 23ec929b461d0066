/*
 * Builds the parts of a report Table from wizard column and group settings: header, detail, footer
 * and group sections, plus rows, cells and text boxes. CreateTableHeader and CreateTableDetails
 * both go through CreateColumnRow. Besides building one cell per column through a supplied cell
 * creator, that method also resizes or adds the table's TableColumns. Every cell wraps exactly one
 * text box, created through the base factory's CreateComponent and given the default style before
 * any column-specific alignment or format. Footer sections take rows built elsewhere, such as
 * those from SummaryRowFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TableElementsFactory : ReportItemFactory
    {
        public TableElementsFactory(INameCreationService2 nameCreationService) : base(nameCreationService)
        {
        }

        /// <summary>
        /// The header's first row is a title row spanning every column. The caption row is added
        /// only when there are column settings. Without settings, one empty column, sized as if the
        /// table had a single column, is added to the table here instead.
        /// </summary>
        internal Header CreateTableHeader(
            Table table,
            string dataSetName,
            IEnumerable<ColumnSetting>? columnsSettings,
            Report report,
            Length initialWidth,
            bool limitColumnMaxSize = false)
        {
            Header header = new();

            int columnsCount = columnsSettings != null ? columnsSettings.Count() : 0;
            // The span falls back to 1 when there are no columns; three settings give a title cell
            // with ColSpan 3.
            TableRow dataSetRow = this.CreateDataSetRow(dataSetName, columnsCount <= 0 ? 1 : columnsCount);
            header.TableRows.Add(dataSetRow);

            if (columnsCount > 0)
            {
                TableRow columnsRow = this.CreateColumnRow(
                    table, columnsSettings, report, this.CreateColumnHeaderTableCell, initialWidth, limitColumnMaxSize);
                header.TableRows.Add(columnsRow);
            }
            else
            {
                TableColumn column = this.CreateEmptyTableColumn(report, table, initialWidth, limitColumnMaxSize);
                table.TableColumns.Add(column);
            }

            return header;
        }

        private TableRow CreateDataSetRow(string dataSetName, int columnsCount)
        {
            // The data set name is title-cased and shown as literal text, not as an expression.
            string displayedValue = TitleCaseConverter.Convert(dataSetName);
            TableCell tableCell = this.CreateTableCell(displayedValue, false, columnsCount);
            TextBoxStyleHelper2.ApplyStylesToTextBox("Center", string.Empty, tableCell.ReportItems[0] as TextBox);

            return this.CreateTableRow(new[] {tableCell});
        }

        /// <summary>
        /// Builds the single detail row, whose cells hold field expressions. Like the header's
        /// caption row, it resizes existing TableColumns or adds missing ones, so the width from
        /// whichever call runs last is the one kept.
        /// </summary>
        internal Details CreateTableDetails(Table table, IEnumerable<ColumnSetting>? columnsSettings, Report report, Length initialWidth)
        {
            TableRow columnsRow = this.CreateColumnRow(
                table, columnsSettings, report, this.CreateDetailColumnTableCell, initialWidth);

            Details details = new();
            details.TableRows.Add(columnsRow);

            return details;
        }

        internal TableColumn CreateEmptyTableColumn(Report report, Table table, Length initialWidth, bool limitColumnMaxSize = false)
        {
            // The width is calculated for a column count of 1, starting from the table's left
            // position.
            Length width = ColumnWidthCalculator.CalculateColumnWidth(report, table.Left, 1, initialWidth, limitColumnMaxSize);

            return new() {Width = width};
        }
        
        /// <summary>
        /// Reuses columns already on the table by index and appends the rest, giving every column
        /// the same width. For example, a table with 2 columns and 4 settings keeps and resizes the
        /// first 2 and adds 2 more. Existing columns beyond the settings count are left untouched.
        /// The creator decides what the cell holds: a caption or a field expression.
        /// </summary>
        private TableRow CreateColumnRow(
            Table table,
            IEnumerable<ColumnSetting>? columnsSettings,
            Report report,
            Func<ColumnSetting, TableCell> tableCellCreator,
            Length initialWidth,
            bool limitColumnMaxSize = false)
        {
            var columnsCount = columnsSettings.Count();

            Length width = ColumnWidthCalculator.CalculateColumnWidth(report, table.Left, columnsCount, initialWidth, limitColumnMaxSize);

            TableCell[] tableCells = new TableCell[columnsCount];
            for (int index = 0; index < columnsCount; index++)
            {
                if (index + 1 <= table.TableColumns.Count)
                {
                    table.TableColumns[index].Width = width;
                }
                else
                {
                    table.TableColumns.Add(new TableColumn() {Width = width});
                }

                ColumnSetting tableColumnSettings = columnsSettings.ElementAt(index);

                tableCells[index] = tableCellCreator(tableColumnSettings);

                TextBox textBox = tableCells[index]?.ReportItems[0] as TextBox;
                // MergePolicyColumn settings are centred. Date columns keep their date format with
                // centre alignment, and other types get centre alignment with no format. All other
                // settings use their own alignment and format type.
                if (tableColumnSettings is MergePolicyColumn tableColumnSettingsPageReport)
                {
                    if (tableColumnSettings.FormatType == FormatType.Date)
                    {
                        TextBoxStyleHelper2.ApplyStylesToTextBox(
                            (AlignmentType.Center, tableColumnSettings.FormatType), textBox);
                    }
                    else
                    {
                        TextBoxStyleHelper2.ApplyStylesToTextBox("Center", string.Empty, textBox);
                    }
                }
                else
                {
                    TextBoxStyleHelper2.ApplyStylesToTextBox(
                        (tableColumnSettings.AlignmentType, tableColumnSettings.FormatType), textBox);
                }

                
                if (tableColumnSettings is MergePolicyColumn && tableColumnSettings is MergePolicyColumn tableColumnSettings2)
                {
                    // The merge policy is copied to the cell only when it differs from the default
                    // value, so otherwise the cell keeps its own AutoMergeMode.
                    if (tableColumnSettings2.MergePolicy != default(MergePolicy))
                    {
                       tableCells[index].AutoMergeMode = tableColumnSettings2.MergePolicy;
                    }
                }
               
            }

            return this.CreateTableRow(tableCells);
        }

        /// <summary>
        /// Header cells show the column's caption text as a literal.
        /// </summary>
        private Func<ColumnSetting, TableCell> CreateColumnHeaderTableCell
        {
            get
            {
                return tableColumnSettings => this.CreateTableCell(tableColumnSettings.HeaderText, false);
            }
        }

        /// <summary>
        /// Detail cells get an expression built from the column's source field name.
        /// </summary>
        private Func<ColumnSetting, TableCell> CreateDetailColumnTableCell
        {
            get
            {
                return tableColumnSettings => this.CreateTableCell(tableColumnSettings.SourceFieldName, true);
            }
        }

        internal Footer CreateTableFooter(IEnumerable<TableRow> footerSummaryRows)
        {
            Footer footer = new();
            footer.TableRows.AddRange(footerSummaryRows);

            return footer;
        }

        internal TableGroup CreateTableGroup()
        {
            TableGroup tableGroup = new();

            return tableGroup;
        }

        /// <summary>
        /// The group header is a single centred cell spanning all columns, with at least one
        /// column. Its value fills the header pattern with the title-cased field name and the
        /// field's default expression. RepeatOnNewPage follows the group setting.
        /// </summary>
        internal Header CreateTableGroupHeader(TableGroupSettings groupSettings, int countColumns, string tableGroupSuffix, string tableName)
        {
            var header = new Header() {RepeatOnNewPage = groupSettings.RepeatGroupHeader};

            var groupExpressionFieldName = TitleCaseConverter.Convert(groupSettings.SourceFieldName);
            var groupExpressionValue = string.Format(
                ReportDefaults.HeaderFieldExpressionValuePattern, groupExpressionFieldName,
                AggregationExpressionBuilder2.CreateDefaultExpression(groupSettings.SourceFieldName, false));
            TableCell tableCell = this.CreateTableCell(
                groupSettings.SourceFieldName,
                groupExpressionValue,
                countColumns <= 0 ? 1 : countColumns, (ColumnFormatting.CreateAlignmentExpression(AlignmentType.Center)));

            // The name is set only when the cell actually holds a report item. It is built from
            // the table name and the group suffix.
            if (tableCell.ReportItems.Count > 0)
            {
                tableCell.ReportItems[0].Name = string.Format(ReportDefaults.TableGroupCellNamePattern,tableName, tableGroupSuffix);
            }

            TableRow tableRow = this.CreateTableRow(new[] {tableCell});

            header.TableRows.Add(tableRow);

            return header;
        }

        internal Footer CreateTableGroupFooter(TableGroupSettings groupSettings, IEnumerable<TableRow> footerSummaryRows)
        {
            // RepeatOnNewPage follows the group's RepeatGroupFooter setting.
            var footer = new Footer() {RepeatOnNewPage = groupSettings.RepeatGroupFooter};
            footer.TableRows.AddRange(footerSummaryRows);

            return footer;
        }

        /// <summary>
        /// When isExpressionFields is true, the field name is turned into a default aggregation
        /// expression. When it is false, the name becomes the displayed literal text.
        /// </summary>
        internal TableCell CreateTableCell(string sourceFieldName, bool isExpressionFields = true, int colSpan = 1)
        {
            TableCell tableCell = new() {ColSpan = colSpan};
            TextBox textBox = this.CreateTextBoxForCell(sourceFieldName, isExpressionFields);

            tableCell.ReportItems.Add(textBox);

            return tableCell;
        }

        /// <summary>
        /// The expression string is used as given. Alignment overrides the default style only when
        /// a non-blank value is passed.
        /// </summary>
        internal TableCell CreateTableCell(string dataElementName, string expressionValue, int colSpan = 1, string alignText = "")
        {
            TableCell tableCell = new TableCell() { ColSpan = colSpan };
            TextBox textBox = this.CreateTextBoxForCell(dataElementName, expressionValue);
            if (!string.IsNullOrWhiteSpace(alignText))
            {
                textBox.Style.TextAlign = alignText;
            }

            tableCell.ReportItems.Add(textBox);

            return tableCell;
        }
        /// <summary>
        /// Every row gets the default row height converted to global units. A null or empty cell
        /// array gives a row with no cells.
        /// </summary>
        internal TableRow CreateTableRow(TableCell[]? cells = null)
        {
            TableRow tableRow = new() {Height = LengthUnitConverter.ConvertToGlobalUnits(ReportDefaults.RowHeight)};

            if (cells != null && cells.Length != 0)
            {
                tableRow.TableCells.AddRange(cells);
            }

            return tableRow;
        }

        private TextBox CreateTextBoxForCell(string dataElementName, string expressionValue)
        {
            TextBox textBox = (TextBox) this.CreateComponent(typeof(TextBox));
            textBox.Value = ExpressionInfo.FromString(expressionValue);
            TextBoxStyleHelper2.SetDefaultStyleToTextBox(textBox);

            return textBox;
        }

        private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields = true)
        {
            TextBox textBox = (TextBox) this.CreateComponent(typeof(TextBox));
            textBox.Value = isExpressionFields
                ? ExpressionInfo.FromString(AggregationExpressionBuilder2.CreateDefaultExpression(sourceFieldName, true))
                : sourceFieldName;
            TextBoxStyleHelper2.SetDefaultStyleToTextBox(textBox);

            return textBox;
        }

        internal Table CreateTable()
        {
            return (Table) this.CreateComponent(typeof(Table));
        }
    }
}
