/*
 * Builds the parts of a report table (details, header, groups, summary rows and footer) from
 * TableSettingsModel through two ITableBuilder implementations. WizardTableBuilder composes the
 * helpers in this file, and DirectTableBuilder calls other factories. CreateGroups and
 * CreateFooter both take footer summary rows, so CreateSummaryRows has to run before either of
 * them. Grouping columns are converted into ordinary column settings so the header can show group
 * fields ahead of data columns.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using FormatType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Yields groups lazily, one per grouping, so they are built only when the result is
    /// enumerated, and they are rebuilt on each enumeration.
    /// </summary>
    internal static class TableGroupBuilder2
    {
        internal static IEnumerable<TableGroup> Build(TableSettingsModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows, TableElementsFactory tableElementsFactory)
        {
            for (var groupingIndex = 0; groupingIndex < tableWizardSettings.TableGroupingsSettings.TableGroupings.Count(); groupingIndex++)
            {
                var grouping = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(groupingIndex);
                var group = tableElementsFactory.CreateTableGroup();

                if (grouping.IncludeGroupFooter)
                {
                    // Each group footer gets its own cloned rows, so no group shares row instances
                    // with footerSummaryRows or with another group.
                    var cloned = footerSummaryRows.Clone(tableElementsFactory.CreateComponent);
                    group.Footer = tableElementsFactory.CreateTableGroupFooter(grouping, cloned);
                }

                // The table name and the grouping's position are passed together, so groups of the
                // same table are told apart by index.
                GroupingSettingsApplier.AddGroupingToGroup(
                    grouping, group, table.Name, groupingIndex, grouping.StartGroupOnNewPage);

                GroupingSettingsApplier.AddSortingToGroup(grouping, group);

                group.PreventOrphanedFooter = false;
                yield return group;
            }
        }
    }
    internal static class TableHeaderBuilder
    {
        public static Header Build(Table table, TableSettingsModel tableWizardSettings, Report report, Length initialWidth, TableElementsFactory tableElementsFactory, bool limitColumnMaxSize = false)
        {
            var columns = new List<ColumnSetting>();
            if (tableWizardSettings.TableColumnsSettings?.Columns != null)
            {
                columns.AddRange(tableWizardSettings.TableColumnsSettings.Columns);
            }
            // Grouping columns are inserted at the front in reverse order, so they keep their
            // original order. Groupings [A, B] with columns [X, Y] give [A, B, X, Y].
            for (var i = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count() - 1; i >= 0; i--)
            {
                columns.Insert(0, tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i).Convert());
            }
            return tableElementsFactory.CreateTableHeader(
                table, tableWizardSettings.TableFieldsSettings.DataSetName, columns, report, initialWidth, limitColumnMaxSize);
        }
    }
    internal class SummaryRowBuilder
    {
        /// <summary>
        /// Produces one row per entry of the summary map, with one cell per grouping level followed
        /// by one cell per column.
        /// </summary>
        internal static IEnumerable<TableRow> CreateSummaryRows(TableSettingsModel tableWizardSettings, TableElementsFactory tableElementsFactory)
        {
            var levelCount = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count();
            // With 2 groupings and 3 columns there are 5 cells. Cells 0 and 1 stay empty, and
            // cells 2 to 4 map to columns 0 to 2. When there are no columns the count equals the
            // level count and the column loop never runs.
            var totalCellsCount = levelCount +
                                  (tableWizardSettings.TableColumnsSettings?.Columns != null
                                      ? tableWizardSettings.TableColumnsSettings.Columns.Count()
                                      : 0);
            var summaryMapDic = TableSummaryHelper.GetSummaryMap(
                tableWizardSettings.TableColumnsSettings,
                tableWizardSettings.TableColumnsSettings?.Columns != null
                    ? tableWizardSettings.TableColumnsSettings.Columns.Count()
                    : 0);
            foreach (var summaryRow in summaryMapDic)
            {
                var cells = new TableCell[totalCellsCount];

                //Add group level cells
                for (var i = 0; i < levelCount; i++)
                    cells[i] = tableElementsFactory.CreateTableCell(string.Empty, false, 1);

                //Add columns & totals
                for (var i = levelCount; i < cells.Length; i++)
                {
                    var column = tableWizardSettings.TableColumnsSettings.Columns.ElementAt(i - levelCount);
                    // A column gets a summary expression only when its index is listed for this
                    // summary key, and otherwise it gets an empty cell. Both kinds of cell receive
                    // the column's summary style, but the group level cells do not.
                    if (summaryRow.Value.Contains(i - levelCount))
                    {
                        var fieldName = column.SourceFieldName;
                        var format = ColumnFormatting.CreateFormatExpression(column.FormatType);
                        var expression = TableSummaryHelper.GetSummaryExpression(
                            summaryRow.Key, fieldName, format);
                        cells[i] = tableElementsFactory.CreateTableCell(fieldName, expression,1,"");
                    }
                    else
                    {
                        cells[i] = tableElementsFactory.CreateTableCell(string.Empty, false, 1);
                    }
                    column.ApplySummaryStyle(((ReportComponentContainer)cells[i]).ReportItems[0] as TextBox);
                }
                yield return tableElementsFactory.CreateTableRow(cells);
            }
        }
    }
    internal static class GroupingColumnConverter
    {
        /// <summary>
        /// A null setting yields a column with only the merge policy. Otherwise the source field is
        /// copied, and the header is the title-cased field name. Date fields use the short date
        /// format and all other fields use Normal.
        /// </summary>
        internal static MergePolicyColumn Convert(this TableGroupSettings type, GrapeCity.ActiveReports.PageReportModel.MergePolicy mergePolicy = default)
        {
            if (type == null)
            {
                return new MergePolicyColumn(mergePolicy);
            }
            return new MergePolicyColumn(mergePolicy)
            {
                SourceFieldName = type.SourceFieldName,
                SourceFieldType = type.SourceFieldType,
                SortingItem = type.SortingItem,
                HeaderText = TitleCaseConverter.Convert(type.SourceFieldName),
                FormatType = type.SourceFieldType.IsDateFieldType() ? FormatType.ShortDate : FormatType.Normal
            };
        }
    }
    /// <summary>
    /// Unlike WizardTableBuilder, this builder's header lists only the data columns, without
    /// grouping columns in front.
    /// </summary>
    internal class DirectTableBuilder(TableElementsFactory tableElementsFactory) : ITableBuilder
    {
        public Details CreateDetails(
            TableSettingsModel tableWizardSettings, Report report, Table table, Length initialWidth)
        {
            // No details section is created when there are no data columns, and callers receive
            // null.
            if (tableWizardSettings.TableColumnsSettings?.Columns == null ||
                tableWizardSettings.TableColumnsSettings.Columns.Count() <= 0) return null;

            var details = tableElementsFactory.CreateTableDetails(
                table, tableWizardSettings.TableColumnsSettings.Columns, report, initialWidth);

            ExpandCollapseToggler.AddExpandCollapseToDetails(tableWizardSettings, table, details);

            return details;
        }

        public IEnumerable<TableGroup> CreateGroups(
            TableSettingsModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows)
            => TableGroupBuilder.CreateTableGroups(tableWizardSettings, table, footerSummaryRows, tableElementsFactory);

        public Header CreateHeader(Table table,
            TableSettingsModel tableWizardSettings, Report report, Length initialWidth, bool limitColumnMaxSize = false)
            => tableElementsFactory.CreateTableHeader(table, tableWizardSettings.TableFieldsSettings.DataSetName,
                tableWizardSettings.TableColumnsSettings.Columns, report, initialWidth, limitColumnMaxSize);

        public Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows)
            => tableElementsFactory.CreateTableFooter(footerSummaryRows);

        public IEnumerable<TableRow> CreateSummaryRows(TableSettingsModel tableWizardSettings)
            => SummaryRowFactory.CreateSummaryRows(tableWizardSettings, tableElementsFactory);
    }
    /// <summary>
    /// Routes each part to the builders in this file, so its header and summary rows include one
    /// leading cell per grouping level.
    /// </summary>
    internal class WizardTableBuilder(TableElementsFactory tableElementsFactory) : ITableBuilder
    {
        public Details CreateDetails(
            TableSettingsModel tableWizardSettings,
            Report report,
            Table table,
            Length initialWidth)
            => DetailsBuilder.Build(tableWizardSettings, report, table, initialWidth, tableElementsFactory);

        public IEnumerable<TableGroup> CreateGroups(
            TableSettingsModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows)
            => TableGroupBuilder2.Build(tableWizardSettings, table, footerSummaryRows, tableElementsFactory);

        public Header CreateHeader(
            Table table,
            TableSettingsModel tableWizardSettings,
            Report report,
            Length initialWidth,
            bool limitColumnMaxSize = false)
            => TableHeaderBuilder.Build(table, tableWizardSettings, report, initialWidth, tableElementsFactory, limitColumnMaxSize);

        public Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows) =>
            tableElementsFactory.CreateTableFooter(footerSummaryRows);

        public IEnumerable<TableRow> CreateSummaryRows(TableSettingsModel tableWizardSettings)
            => SummaryRowBuilder.CreateSummaryRows(tableWizardSettings, tableElementsFactory);
    }
}
