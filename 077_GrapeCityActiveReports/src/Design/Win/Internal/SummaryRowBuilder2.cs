/*
 * Builds the summary rows for the rows layout, one row for each entry in the summary map from
 * SummaryMapBuilder. Each row has an empty cell for every grouping column followed by one cell per
 * data column.
 */
using System.Collections.Generic;
using System.Linq;
using PageReportWriter = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SummaryRowBuilder2
    {
        /// <summary>
        /// Lazy. The map key chooses the summary expression and its set holds the data-column
        /// indexes that get one. With 2 groupings, 3 columns and set {1}, the row has 5 cells:
        /// cells 0 and 1 are empty and cell 3 holds the summary for column 1. Every data-column
        /// cell, empty or not, gets its column's summary style through its first report item taken
        /// as a TextBox.
        /// </summary>
        internal static IEnumerable<PageReportWriter.TableRow> CreateSummaryRows(TableDataSettings tableWizardSettings)
        { int groupCount = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count(); int columnCount = tableWizardSettings.TableColumnsSettings?.Columns != null ? tableWizardSettings.TableColumnsSettings.Columns.Count() : 0; int cellCount = columnCount + groupCount; Dictionary<string, HashSet<int>> summaryMap = SummaryMapBuilder.GetSummaryMap(tableWizardSettings.TableColumnsSettings, columnCount); foreach (var p in summaryMap) { var cells = new PageReportWriter.TableCell[cellCount]; for (int i = 0; i < groupCount; i++) { cells[i] = TableLayoutHelper.CreateTableCell(string.Empty, false, 1); } for (int i = groupCount; i < cells.Length; i++) { GroupingColumnSettings column = tableWizardSettings.TableColumnsSettings.Columns.ElementAt(i - groupCount); if (p.Value.Contains(i - groupCount)) { string fieldName = column.SourceFieldName; string format = StyleExpressionFormatter.CreateFormatExpression(column.FormatType); string expression = SummaryMapBuilder.GetSummaryExpression(p.Key, fieldName, format); cells[i] = TableLayoutHelper.CreateTableCell(fieldName, expression, 1, ""); } else { cells[i] = TableLayoutHelper.CreateTableCell(string.Empty, false, 1); } SummaryStyler.ApplySummaryStyle(column, cells[i].ReportItems[0] as PageReportWriter.TextBox); } yield return TableLayoutHelper.CreateTableRow(cells); } } } }
