/*
 * Converts tables in both directions between the page report object model (PageReportModel) and
 * the JSON design model (RdlDesign). The model-to-JSON Convert copies the table's own properties,
 * converts columns, header, footer, details and groups through the overloads below, and then lets
 * ReportModelConverter fill in the shared report item and data region properties. The
 * JSON-to-model Convert runs the same steps in reverse, filling missing JSON values from
 * ReportDefaults2 (aliased as ChartDefaults) or from PreventOrphanedHeaderDesignTime. Rows are the
 * least symmetric part: model rows list only real cells, while JSON rows become a fixed-width grid
 * in which slots covered by spans are null, and ConvertTableCells drops those nulls again. Many
 * methods return lazy Select sequences, which callers materialize with ToArray or AddRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Tools;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using RdlDesign = GrapeCity.ActiveReports.Rdl.Json.Design;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal class TableConverter
    {
            /// <summary>
            /// Fallback for PreventOrphanedHeader on both tables and groups when the JSON value is
            /// null. PreventOrphanedFooter falls back to ChartDefaults instead.
            /// </summary>
            private const bool PreventOrphanedHeaderDesignTime = true;

        public static RdlDesign.Table Convert(PageReportModel.Table table)
        {
            // RepeatBlankRows folds in the RepeatToFill flag. If RepeatToFill is set and
            // RepeatBlankRows still holds its default value, FillPage is written; otherwise
            // RepeatBlankRows is copied as is. The reverse Convert derives RepeatToFill back from
            // FillPage or FillGroup.
            var jsonTable = new RdlDesign.Table
            {
                FrozenRows = table.FrozenRows,
                FrozenColumns = table.FrozenColumns,
                DetailDataElementName = table.DetailDataElementName,
                DetailDataCollectionName = table.DetailDataCollectionName,
                DetailDataElementOutput = table.DetailDataElementOutput,
                FillPage = table.FillPage,
                RepeatBlankRows = table.RepeatToFill && table.RepeatBlankRows == default(PageReportModel.RepeatBlankRows) ? PageReportModel.RepeatBlankRows.FillPage : table.RepeatBlankRows,
            };

            jsonTable.PreventOrphanedFooter = table.PreventOrphanedFooter;
            jsonTable.PreventOrphanedHeader = table.PreventOrphanedHeader;
            jsonTable.OverflowName = table.OverflowName;
            jsonTable.FixedWidth = table.FixedWidth;
            jsonTable.FixedHeight = table.FixedHeight;
            // ToArray forces the lazy column and group sequences so the JSON table holds concrete
            // arrays.
            jsonTable.TableColumns = ConvertTableColumns(table.TableColumns).ToArray();
            jsonTable.Header = ConvertTableHeader(table.Header);
            jsonTable.Footer = ConvertTableFooter(table.Footer);
            jsonTable.Details = ConvertTableDetails(table.Details);
            jsonTable.TableGroups = ConvertTableGroups(table.TableGroups).ToArray();
            jsonTable.MaxDetailsPerPage = table.MaxDetailsPerPage;

            // Properties common to all report items and data regions are copied by
            // ReportModelConverter after the table-specific ones.
            ReportModelConverter.ConvertReportItem(jsonTable, table);
            ReportModelConverter.ConvertDataRegion(jsonTable, table);

            return jsonTable;
        }

        public static IEnumerable<RdlDesign.TableColumn> ConvertTableColumns(PageReportModel.TableColumnCollection tableColumns)
        {
            return tableColumns.Select(column => new RdlDesign.TableColumn
            {
                Width = column.Width,
                Visibility = column.Visibility,
                FixedHeader = column.FixedHeader,
                AutoWidth = column.AutoWidth,
            });
        }

        public static IEnumerable<RdlDesign.TableRow> ConvertTableRows(PageReportModel.TableRowCollection tableRows)
        {
            // Returning early keeps tableRows[0] below from being read on an empty collection.
            if (tableRows.Count == 0)
            {
                return Enumerable.Empty<RdlDesign.TableRow>();
            }

            // The grid width is the sum of the first row's ColSpans, so the first row must cover
            // every column. For example, cells with ColSpan 1, 2 and 1 give four slots per row.
            var count = tableRows[0].TableCells.Sum(cell => cell.ColSpan);
            // Every slot is pre-filled with an empty TableCell so that spans from earlier rows can
            // null out slots in later rows before those rows are visited. This depends on the rows
            // being enumerated in order, which the callers' ToArray does.
            var allRowsCells = new RdlDesign.TableCell[tableRows.Count][];

            for (var i = 0; i < allRowsCells.Length; i++)
            {
                allRowsCells[i] = new RdlDesign.TableCell[count];
                for (var j = 0; j < allRowsCells[i].Length; j++)
                {
                    allRowsCells[i][j] = new RdlDesign.TableCell();
                }
            }

            return tableRows.Select((row, rowIndex) =>
            {
                var rowCells = allRowsCells[rowIndex];

                var baseCellIndex = 0;
                row.TableCells.ForEach(cell =>
                {
                    // The search finds the first non-null slot at or after baseCellIndex, skipping
                    // slots already claimed by row spans from above. For example, if row 0 has a
                    // cell at slot 0 with RowSpan 2, slot 0 of row 1 is null, so row 1's first
                    // cell lands in slot 1. If no free slot remains, the cell is dropped.
                    var cellIndex = Array.FindIndex(rowCells, baseCellIndex, item => item != null);
                    if (cellIndex == -1)
                        return;

                    // The next cell's search starts just past the columns this cell spans.
                    baseCellIndex = cellIndex + cell.ColSpan;

                    // Only the first report item of a cell is carried over. A cell with no items
                    // gets a null Item.
                    rowCells[cellIndex].Item = cell.ReportItems.Count > 0 ? cell.ReportItems[0] : null;
                    rowCells[cellIndex].RowSpan = cell.RowSpan;
                    rowCells[cellIndex].ColSpan = cell.ColSpan;
                    rowCells[cellIndex].AutoMergeMode = cell.AutoMergeMode;

                    // cells covered by this cell's spans are no longer actual cells. set them to null.
                    for (var j = 0; j < rowCells[cellIndex].ColSpan; j++)
                    {
                        // The j > 0 check keeps the cell's own slot while nulling the other slots
                        // it spans in its row.
                        if (j > 0)
                            rowCells[cellIndex + j] = null;

                        // Each spanned column is also nulled in the rows below. For example, a
                        // cell at slot 1 with ColSpan 2 and RowSpan 2 in row r nulls rowCells[2],
                        // allRowsCells[r+1][1] and allRowsCells[r+1][2].
                        for (var i = 1; i < rowCells[cellIndex].RowSpan; i++)
                        {
                            allRowsCells[rowIndex + i][cellIndex + j] = null;
                        }
                    }
                });

                // TableCells is the full-width slot array, including null entries for span-covered
                // positions.
                return new RdlDesign.TableRow
                {
                    Height = row.Height,
                    Visibility = row.Visibility,
                    Action = ReportModelConverter.ConvertAction(row.Action),
                    TableCells = rowCells
                };
            });
        }

        public static RdlDesign.TableHeader ConvertTableHeader(PageReportModel.Header header)
        {
            // A missing header, or one with no rows, becomes null rather than an empty header
            // object. The footer and details converters below follow the same rule.
            if (header == null || header.TableRows.Count == 0)
                return null;

            return new RdlDesign.TableHeader
            {
                FixedHeader = header.FixedHeader,
                TableRows = ConvertTableRows(header.TableRows).ToArray(),
                RepeatOnNewPage = header.RepeatOnNewPage,
            };
        }

        public static RdlDesign.TableFooter ConvertTableFooter(PageReportModel.Footer footer)
        {
            if (footer == null || footer.TableRows.Count == 0)
                return null;

            return new RdlDesign.TableFooter
            {
                PrintAtBottom = footer.PrintAtBottom,
                TableRows = ConvertTableRows(footer.TableRows).ToArray(),
                RepeatOnNewPage = footer.RepeatOnNewPage
            };
        }

        public static RdlDesign.TableDetails ConvertTableDetails(PageReportModel.Details details)
        {
            if (details == null || details.TableRows.Count == 0)
                return null;

            return new RdlDesign.TableDetails
            {
                TableRows = ConvertTableRows(details.TableRows).ToArray(),
                Group = ReportModelConverter.ConvertGrouping(details.Grouping),
                SortExpressions = ReportModelConverter.ConvertSorting(details.Sorting),
                Visibility = details.Visibility,
                KeepTogether = details.KeepTogether
            };
        }

        /// <summary>
        /// Group headers and footers reuse the header and footer converters, so groups with no rows
        /// there get null sections.
        /// </summary>
        public static IEnumerable<RdlDesign.TableGroup> ConvertTableGroups(PageReportModel.TableGroupCollection tableGroups)
        {
            return tableGroups.Select(group => new RdlDesign.TableGroup
            {
                Group = ReportModelConverter.ConvertGrouping(group.Grouping),
                SortExpressions = ReportModelConverter.ConvertSorting(group.Sorting),
                Header = ConvertTableHeader(group.Header),
                Footer = ConvertTableFooter(group.Footer),
                Visibility = group.Visibility,
                KeepTogether = group.KeepTogether,
                PreventOrphanedFooter = group.PreventOrphanedFooter,
                PreventOrphanedHeader = group.PreventOrphanedHeader,
            });
        }

        /// <summary>
        /// Reverse conversion. Null JSON values become zero, empty strings, ChartDefaults values or
        /// the design-time constant.
        /// </summary>
        public static PageReportModel.Table Convert(RdlDesign.Table table)
        {
            // A zero FixedWidth or FixedHeight is replaced by a Length built from a null string
            // instead of keeping the zero.
            var prTable = new PageReportModel.Table
            {
                FrozenRows = table.FrozenRows ?? 0,
                FrozenColumns = table.FrozenColumns ?? 0,
                DetailDataElementName = table.DetailDataElementName ?? string.Empty,
                DetailDataCollectionName = table.DetailDataCollectionName ?? string.Empty,
                DetailDataElementOutput = table.DetailDataElementOutput ?? ChartDefaults.DataElementOutput,
                FillPage = table.FillPage ?? ChartDefaults.FillPage,
                RepeatToFill = table.RepeatBlankRows == PageReportModel.RepeatBlankRows.FillPage || table.RepeatBlankRows == PageReportModel.RepeatBlankRows.FillGroup,
                RepeatBlankRows = table.RepeatBlankRows.GetValueOrDefault(),
                PreventOrphanedFooter = table.PreventOrphanedFooter ?? ChartDefaults.PreventOrphanedFooter,
                PreventOrphanedHeader = table.PreventOrphanedHeader ?? PreventOrphanedHeaderDesignTime,
                OverflowName = table.OverflowName ?? string.Empty,
                FixedWidth = table.FixedWidth.IsZero ? (PageReportModel.Length)(string)null : table.FixedWidth,
                FixedHeight = table.FixedHeight.IsZero ? (PageReportModel.Length)(string)null : table.FixedHeight,
                MaxDetailsPerPage = table.MaxDetailsPerPage,
                Header = ConvertTableHeader(table.Header),
                Footer = ConvertTableFooter(table.Footer),
                Details = ConvertTableDetails(table.Details)
            };

            // Null column and group arrays are treated as empty. AddRange enumerates the lazy
            // results here.
            prTable.TableColumns.AddRange(ConvertTableColumns(table.TableColumns ?? Array.Empty<RdlDesign.TableColumn>()));
            prTable.TableGroups.AddRange(ConvertTableGroups(table.TableGroups ?? Array.Empty<RdlDesign.TableGroup>()));

            ReportModelConverter.ConvertReportItem(prTable, table);
            ReportModelConverter.ConvertDataRegion(prTable, table);

            return prTable;
        }

        /// <summary>
        /// A null column entry still produces a column, with zero width, new visibility and default
        /// flags.
        /// </summary>
        public static IEnumerable<PageReportModel.TableColumn> ConvertTableColumns(RdlDesign.TableColumn[] tableColumns)
        {
            return tableColumns.Select(column => new PageReportModel.TableColumn()
            {
                Width = column?.Width ?? PageReportModel.Length.Zero,
                Visibility = column?.Visibility ?? new(),
                FixedHeader = column?.FixedHeader ?? ChartDefaults.FixedHeader,
                AutoWidth = column?.AutoWidth ?? ChartDefaults.AutoWidth
            });
        }

        public static IEnumerable<PageReportModel.TableCell> ConvertTableCells(RdlDesign.TableCell[] tableCells)
        {
            // Null slots are the span-covered positions produced by the forward ConvertTableRows.
            // Filtering them out returns the list to real cells only. Missing spans default to 1.
            return tableCells.Where(cell => cell != null).Select(cell =>
            {
                var prCell = new PageReportModel.TableCell
                {
                    RowSpan = cell.RowSpan.GetValueOrDefault(1),
                    ColSpan = cell.ColSpan.GetValueOrDefault(1),
                    AutoMergeMode = cell.AutoMergeMode.GetValueOrDefault()
                };
                // The item is added only when present, which mirrors the forward direction keeping
                // just the first item.
                if (cell.Item != null)
                    prCell.ReportItems.Add(cell.Item);
                return prCell;
            });
        }

        public static IEnumerable<PageReportModel.TableRow> ConvertTableRows(RdlDesign.TableRow[] tableRows)
        {
            // A null row becomes a zero-height row with no cells rather than being skipped.
            return tableRows.Select(row =>
            {
                var rlsRow = new PageReportModel.TableRow
                {
                    Height = row?.Height ?? PageReportModel.Length.Zero,
                    Visibility = row?.Visibility ?? new(),
                    Action = ReportModelConverter.ConvertAction(row?.Action)
                };
                rlsRow.TableCells.AddRange(ConvertTableCells(row?.TableCells ?? Array.Empty<RdlDesign.TableCell>()));

                return rlsRow;
            });
        }

        /// <summary>
        /// Unlike the forward direction, a null header still yields a Header object, with no rows
        /// and default flags.
        /// </summary>
        public static PageReportModel.Header ConvertTableHeader(RdlDesign.TableHeader header)
        {
            var rlsHeader = new PageReportModel.Header
            {
                FixedHeader = header?.FixedHeader ?? ChartDefaults.FixedHeader,
                RepeatOnNewPage = header?.RepeatOnNewPage ?? false
            };
            rlsHeader.TableRows.AddRange(ConvertTableRows(header?.TableRows ?? Array.Empty<RdlDesign.TableRow>()));

            return rlsHeader;
        }

        /// <summary>
        /// Same shape as the header converter. A null footer yields an empty Footer using the
        /// ChartDefaults PrintAtBottom value.
        /// </summary>
        public static PageReportModel.Footer ConvertTableFooter(RdlDesign.TableFooter footer)
        {
            var rlsFopter = new PageReportModel.Footer
            {
                PrintAtBottom = footer?.PrintAtBottom ?? ChartDefaults.PrintAtBottom,
                RepeatOnNewPage = footer?.RepeatOnNewPage ?? false
            };
            rlsFopter.TableRows.AddRange(ConvertTableRows(footer?.TableRows ?? Array.Empty<RdlDesign.TableRow>()));

            return rlsFopter;
        }

        /// <summary>
        /// A null details section yields an empty Details object. Grouping is still passed through
        /// ConvertGrouping with a null argument.
        /// </summary>
        public static PageReportModel.Details ConvertTableDetails(RdlDesign.TableDetails details)
        {
            var rlsDetails = new PageReportModel.Details
            {
                Grouping = ReportModelConverter.ConvertGrouping(details?.Group),
                Visibility = details?.Visibility ?? new(),
                KeepTogether = details?.KeepTogether ?? false,
            };
            rlsDetails.TableRows.AddRange(ConvertTableRows(details?.TableRows ?? Array.Empty<RdlDesign.TableRow>()));
            // Sorting is appended to the collection that already exists on Details rather than
            // assigned, and null sort expressions are treated as empty.
            rlsDetails.Sorting.AddRange(ReportModelConverter.ConvertSorting(details?.SortExpressions ?? Array.Empty<RdlDesign.SortExpression>()));

            return rlsDetails;
        }

        /// <summary>
        /// A null group entry still produces a group, with null-derived grouping, empty header and
        /// footer, and default orphan flags.
        /// </summary>
        public static IEnumerable<PageReportModel.TableGroup> ConvertTableGroups(RdlDesign.TableGroup[] tableGroups)
        {
            return tableGroups.Select(group =>
            {
                var rlsGroup = new PageReportModel.TableGroup
                {
                    Grouping = ReportModelConverter.ConvertGrouping(group?.Group),
                    Header = ConvertTableHeader(group?.Header),
                    Footer = ConvertTableFooter(group?.Footer),
                    Visibility = group?.Visibility ?? new(),
                    KeepTogether = group?.KeepTogether ?? false,
                    PreventOrphanedFooter = group?.PreventOrphanedFooter ?? ChartDefaults.PreventOrphanedFooter,
                    PreventOrphanedHeader = group?.PreventOrphanedHeader ?? PreventOrphanedHeaderDesignTime
                };
                // Like details, group sorting is added to the group's existing Sorting collection.
                rlsGroup.Sorting.AddRange(ReportModelConverter.ConvertSorting(group?.SortExpressions ?? Array.Empty<RdlDesign.SortExpression>()));

                return rlsGroup;
            });
        }
    }
}
