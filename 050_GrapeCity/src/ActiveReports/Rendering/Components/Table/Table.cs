/*
 * Builds the render component for a table data region: header, footer, group and detail rows are
 * produced as components over the table's data scope, along with column, frozen-area and repeat
 * settings from the definition. Groups are built one nesting level at a time by CreateGroups, and
 * Details either flattens the top-level groups' details or builds them from the table's own list
 * scope. CreateFillDetails supports blank filler rows at the end of a page. It finds the last
 * full-width detail row, records the RowNumber values seen in its scope, and returns a factory of
 * hollow detail rows that keep row styling but carry no data. Those hollow rows answer RowNumber
 * by counting on from the recorded values. GetOriginalMatrix and GetRepeatingMatrix resolve row
 * and column spans so that filler cells shrink their spans over rows that are not repeated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.Helpers;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using TableDefinition = GrapeCity.ActiveReports.PageReportModel.Table;
using IDataScope = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope;

namespace GrapeCity.ActiveReports.Rendering.Components.Table
{
    /// <summary>
    /// Data region component for one table definition; most properties rebuild their components on
    /// each access rather than caching them.
    /// </summary>
    internal sealed class Table : DataRegion, ITableDataRegion, ITable
    {
        public Table(TableProgram program, IDataScopeInternal dataScope) : base(program, dataScope)
        {
        }

        /// <summary>
        /// The constructor only accepts a TableProgram, so this cast matches what the base class
        /// stores.
        /// </summary>
        private TableProgram MyProgram => (TableProgram)Program;
        public TableDefinition Definition => (TableDefinition)ReportItemDefinition;
        /// <summary>
        /// Header and Footer create a fresh set of row components on every read, and FrozenRows and
        /// RenderComponents each read Header again.
        /// </summary>
        public ITableHeaderFooterRows Header => CreateHeaderFooter(Definition.Header, DataScope);
        public ITableHeaderFooterRows Footer => CreateHeaderFooter(Definition.Footer, DataScope);

        /// <summary>
        /// The top-level groups start at nesting level 0; the cast requires the table's scope to be
        /// a ListDataScope and throws otherwise.
        /// </summary>
        public IItemCollection<ITableGroup> TableGroups => CreateGroups((ListDataScope)DataScope, 0);

        /// <summary>
        /// groupIndex selects the entry in Definition.TableGroups; past the last level the result
        /// is empty. For example, with two table groups, index 2 yields no groups, which ends the
        /// nesting.
        /// </summary>
        public IItemCollection<ITableGroup> CreateGroups(ListDataScope data, int groupIndex)
        {
            var def = Definition;
            return groupIndex >= def.TableGroups.Count
                ? ItemCollectionExtensions.Empty<ITableGroup>()
                : data.GetMembers().Select<GroupDataScope, ITableGroup>(scope => new TableGroupComponent(this, groupIndex, scope)).ToLazyItemCollection();
        }

        /// <summary>
        /// Without groups, details come straight from the table scope; with groups, each top-level
        /// group's Details are concatenated in group order.
        /// </summary>
        public IItemCollection<ITableDetail> Details
        {
            get
            {
                var groups = TableGroups;
                // Any() enumerates the lazy group collection, and TableGroups is then enumerated
                // again by SelectMany.
                if (!groups.Any())
                {
                    return CreateDetails((ListDataScope)DataScope);
                }
                else
                {
                    return groups.SelectMany(x => x.Details).ToLazyItemCollection();
                }
            }
        }


        /// <summary>
        /// Builds one detail component per member of the given scope, or none when the definition
        /// has no details or the program marks them statically hidden.
        /// </summary>
        public IItemCollection<ITableDetail> CreateDetails(ListDataScope data)
        {
            if (Definition.Details == null || MyProgram.DetailsStaticallyHidden)
            {
                return ItemCollectionExtensions.Empty<ITableDetail>();
            }

            var details = Definition.Details;

            // A detail grouping with a Parent expression is recursive, so members are walked in
            // hierarchy order and each is paired with the next. The flag is true when no next
            // member exists or the next one's ParentLevel is not this member. For example, for
            // members A, A1 (child of A) and B, A gets false while A1 and B get true. This
            // collection is built eagerly.
            if (details.Grouping != null && !details.Grouping.Parent.IsNullOrEmpty())
            {
                return data.GetHierarchyMembers()
                    .SelectWithNext<GroupDataScope, ITableDetail>((scope, nextScope) =>
                        new TableDetailComponent(
                            this,
                            details,
                            scope,
                            nextScope == null || !ReferenceEquals(nextScope.ParentLevel, scope)
                        )
                    ).ToItemCollection();
            }

            // Non-recursive details always pass false for the flag and are created lazily.
            return data.GetMembers().Select<GroupDataScope, ITableDetail>(scope => new TableDetailComponent(this, details, scope, false)).ToLazyItemCollection();
        }

        /// <summary>
        /// A table without details never emits detail data; otherwise the RDL setting is converted
        /// in the context of the definition.
        /// </summary>
        public DataElementOutput DetailDataElementOutput =>
            Definition.Details == null
                ? DataElementOutput.NoOutput
                : RenderTools.ConvertRdlDataElementOutput(Definition.DetailDataElementOutput, Definition);

        /// <summary>
        /// An explicit name wins; otherwise a grouped detail with at least one group expression
        /// uses the group name plus "_Collection", so group "G1" gives "G1_Collection".
        /// </summary>
        public string DetailDataCollectionName
        {
            get
            {
                string dataContentName = Definition.DetailDataCollectionName;
                if (string.IsNullOrEmpty(dataContentName))
                {
                    // default to the group name if we're in a grouped detail row, else to Detail
                    if (Definition.Details?.Grouping != null &&
                        Definition.Details.Grouping.GroupExpressions.Count > 0)
                    {
                        dataContentName = Definition.Details.Grouping.Name + "_Collection";
                    }
                    else
                    {
                        dataContentName = "Detail_Collection";
                    }
                }

                return dataContentName;
            }
        }

        /// <summary>
        /// Same fallback as DetailDataCollectionName without the suffix: a grouped detail named
        /// "G1" gives "G1", otherwise "Detail".
        /// </summary>
        public string DetailDataElementName
        {
            get
            {
                string dataRowName = Definition.DetailDataElementName;
                if (string.IsNullOrEmpty(dataRowName))
                {
                    // default to the group name if we're in a grouped detail row, else to Detail
                    if (Definition.Details?.Grouping != null &&
                        Definition.Details.Grouping.GroupExpressions.Count > 0)
                    {
                        dataRowName = Definition.Details.Grouping.Name;
                    }
                    else
                    {
                        dataRowName = "Detail";
                    }
                }

                return dataRowName;
            }
        }

        /// <inheritdoc />
        public bool NewGroupingSection => Definition.Details?.Grouping?.NewSection ?? false;

        /// <summary>
        /// Columns supplied by the program take priority; the fallback list is built once from the
        /// definition and cached in _columns.
        /// </summary>
        public IItemCollection<ITableColumn> Columns
        {
            get
            {
                if (MyProgram.Columns != null)
                {
                    return MyProgram.Columns;
                }
                return _columns ?? (_columns = Definition.TableColumns
                    .Cast<TableColumn>()
                    .Select<TableColumn, ITableColumn>(col => new TableColumnComponent(this, col, DataScope))
                    .ToItemCollection());
            }
        }

        /// <summary>
        /// Reported unconditionally for this table component, independent of the definition.
        /// </summary>
        bool ITable.CanGrowHorizontally => true;

        [Obsolete("This property is obsolete. Use RepeatBlankRows instead.")]
        bool ITable.RepeatToFill => Definition.RepeatToFill;
        /// <inheritdoc />
        public RepeatBlankRows RepeatBlankRows => Definition.RepeatBlankRows;
        public bool PreventOrphanedFooter => Definition.PreventOrphanedFooter;

        /// <summary>
        /// Lazily yields detail components first, then every header cell, then every footer cell.
        /// The cast assumes header and footer rows are TableRowComponent instances, which
        /// CreateRows produces.
        /// </summary>
        public override IEnumerable<IRenderComponent> RenderComponents
        {
            get
            {
                foreach (var detail in Details)
                {
                    yield return detail;
                }

                foreach (var cell in Header.Cast<TableRowComponent>().SelectMany(row => row.Cells.Cast<IRenderComponent>(), (row, c) => c))
                {
                    yield return cell;
                }

                foreach (var cell in Footer.Cast<TableRowComponent>().SelectMany(row => row.Cells.Cast<IRenderComponent>(), (row, c) => c))
                {
                    yield return cell;
                }
            }
        }

        /// <summary>
        /// Cache for the definition-based column list; it is only used when the program supplies no
        /// columns.
        /// </summary>
        private IItemCollection<ITableColumn>? _columns;

        /// <summary>
        /// Zip pairs each row with its renderer by position and stops at the shorter sequence.
        /// </summary>
        public IEnumerable<ITableRow> CreateRows(TableRowCollection rows, IEnumerable<TableRowRenderer> programs, IDataScopeInternal dataScope)
        {
            return rows.Zip<TableRow, TableRowRenderer, ITableRow>(programs, (row, program) => new TableRowComponent(this, row, program, dataScope));
        }

        /// <summary>
        /// One renderer per row definition, each bound to this table's definition and program.
        /// </summary>
        public IEnumerable<TableRowRenderer> CreateRowsPrograms(TableRowCollection rows)
        {
            return rows.Select(x => new TableRowRenderer(x, Definition, MyProgram));
        }

        /// <summary>
        /// Every row in the header or footer shares the same data scope.
        /// </summary>
        public ITableHeaderFooterRows CreateHeaderFooter(HeaderFooter definition, IDataScopeInternal dataScope)
        {
            var programs = CreateRowsPrograms(definition.TableRows);
            return new TableHeaderFooterRows(definition, CreateRows(definition.TableRows, programs, dataScope));
        }

        /// <summary>
        /// Frozen rows never exceed the header rows that are not hidden; for example, FrozenRows 3
        /// with 2 visible header rows gives 2.
        /// </summary>
        public int FrozenRows => Math.Min(Definition.FrozenRows, Header.Count(r => !r.Hidden));

        /// <summary>
        /// Caps the definition's frozen column count at the number of table columns.
        /// </summary>
        public int FrozenColumns
        {
            get
            {
                return Definition.FrozenColumns <= Definition.TableColumns.Count
                    ? Definition.FrozenColumns
                    : Definition.TableColumns.Count;
            }
        }

        /// <summary>
        /// The program's delegate is evaluated against the current data scope on every read.
        /// </summary>
        public int MaxDetailsPerPage => MyProgram.MaxDetailsPerPage.Invoke(DataScope);

        // Used to implement "prevent orphaned header"
        public bool PreventOrphanedHeader => Definition.PreventOrphanedHeader;

        /// <summary>
        /// Creates a delegate which renders a filler row, which has the same style as the last row of the detail
        /// of the Table which is to be rendered, or returns null when none are needed.
        /// </summary>
        /// <param name="group">We're going to render the filler after this group. We will use the bottom-most
        /// detail row ITableRow instance generated when rendering this group as a base for creating the filler instances.</param>
        public Func<int, ITableDetail> CreateFillDetails(ITableGroup? group)
        {
            // A filler is only useful when some detail row is marked to repeat as a blank row.
            var detailRows = Definition.Details?.TableRows;
            if (detailRows == null || detailRows.Count == 0 || detailRows.All(x => x.RepeatAsBlankRow == RepeatAsBlankRow.None))
            {
                // Nothing to repeat in the details table - so no filler requested anyway.
                return null;
            }

            // Without a group, the search descends through all top-level groups; otherwise it
            // stays inside the given group.
            var lastDetailRow = group == null ? LastDetailRow(TableGroups, () => Details) : LastDetailRow(group.SubGroups, () => group.Details);

            // If no full-width detail row exists, only the unscoped RowNumber is seeded at 0, so
            // the first filler reports 1. Otherwise the RowNumber values are taken from that row's
            // scope.
            IReadOnlyDictionary<string, int> scopedRowNumbers = lastDetailRow == null ? new Dictionary<string, int> { { "", 0 } } : ExtractRowNumberValues(((TableRowComponent)lastDetailRow).DataScope);

            // Create returns null when every detail row counts as hidden for repeating, so no
            // filler can be built.
            var fillRowFn = HollowTableDetail.Create(Definition, RenderingContext);
            if (fillRowFn == null) return null;

            // The index is zero-based, and each call builds a new hollow scope whose RowNumber
            // continues from the recorded values.
            return (index) => fillRowFn.Invoke(CreateHollowScope(scopedRowNumbers, index));
        }

        /// <summary>
        /// Constructs an IDataScope which uses the right evaluation context so that RowNumber() values work properly.
        /// </summary>
        private HollowScope CreateHollowScope(IReadOnlyDictionary<string, int> scopedRowNumbers, int index)
        {
            // Adds one because index 0 is the first row after the last real row. If the last row's
            // RowNumber() was 7, filler index 2 reports 7 + 3 = 10.
            var hollowExpressionContext = new ExpressionContext(DataScope.EvaluationContext, scopedRowNumbers,
                index + 1);
            return new HollowScope(hollowExpressionContext);
        }

        /// <summary>
        /// Scans the data content fields for unqualified RowNumber calls and reads each one's value
        /// by its field position. The key is the first argument as a constant string, or empty when
        /// there are no arguments or the constant evaluates to null.
        /// </summary>
        private static IReadOnlyDictionary<string, int> ExtractRowNumberValues(IDataScopeInternal lastDataScope)
        {
            var data = new Dictionary<string, int>();
            foreach ((ExpressionInfo expr, int i) in lastDataScope.DataContent.Fields.Select((expr, i) => (expr, i)))
            {
                if (expr is FunctionExpressionInfo function && function.Qualifier == null && string.Equals(function.MethodName, "RowNumber", StringComparison.OrdinalIgnoreCase))
                {
                    var val = Convert.ToInt32(lastDataScope.GetFieldValue(i));
                    var scope = function.Arguments.Length == 0
                        ? string.Empty
                        : function.Arguments[0].EvalConstString() ?? string.Empty;
                    // A later RowNumber field with the same scope key overwrites an earlier one.
                    data[scope] = val;
                }
            }

            return data;
        }

        /// <summary>
        /// With subgroups, recursion descends into each one, and the result is whatever the last
        /// subgroup yields.
        /// </summary>
        private ITableRow? LastDetailRow(IItemCollection<ITableGroup> subGroups, Func<IItemCollection<ITableDetail>> detailsFn)
        {
            if (subGroups.Any())
            {
                return subGroups.Select(s => LastDetailRow(s.SubGroups, () => s.Details)).LastOrDefault();
            }

            // Keeps only rows whose cell ColSpans add up to the column count, which excludes rows
            // partly covered by a rowspan from above. With 3 columns, a row with cells spanning 1
            // and 2 qualifies. Among the qualifying rows, the last is taken.
            return detailsFn()
                .SelectMany(d => d.Rows, (d, r) => new { d, r })
                .Where(a => a.r.Cells.Sum(c => c.ColSpan) == Columns.Count)
                .Select(a => a.r)
                .LastOrDefault();
        }

        /// <summary>
        /// Yields one entry per row: null for rows treated as hidden, otherwise a per-column array
        /// describing which cell to draw there and how many of its spanned rows to drop. The whole
        /// result is null when every row is hidden.
        /// </summary>
        internal static IEnumerable<TableCellInfo[]?> GetRepeatingMatrix(IList<TableRow> tableRows, int columnsCount)
        {
            // Rows not marked to repeat count as hidden. A marked row counts as hidden only when
            // its Hidden expression is constant and evaluates to true, so a data-dependent
            // visibility counts as visible.
            var hiddenRows = tableRows.Select(row => row.RepeatAsBlankRow != RepeatAsBlankRow.None
                                  ? row.Visibility?.Hidden.IsConstant == true && Convert.ToBoolean(row.Visibility.Hidden.EvalConst(false))
                                  : true)
                                  .ToList();
            if (hiddenRows.Count(hidden => hidden) == tableRows.Count)
            {
                return null;// all hidden - repeat as blank naturally does nothing. We need to avoid enumerating empty fill rows in this case.
            }

            // The matrix holds each cell at its starting row and column; positions covered by
            // spans are null.
            var matrix = GetOriginalMatrix(tableRows, columnsCount);

            return tableRows.Select((row, i) =>
            {
                if (hiddenRows[i]) return null;
                // let's repeat 'row' for these columns
                var cells = new TableCellInfo[columnsCount];
                for (int col = 0; col < columnsCount; col++)
                {
                    var cell = matrix[i, col];
                    if (cell != null)
                    {
                        // A cell starting in this row keeps its span, minus the hidden rows inside
                        // it. A RowSpan 3 cell at row 0 with row 1 hidden gets SkippedRows 1, so
                        // it renders with RowSpan 2.
                        if (cell.RowSpan <= 1)
                        {
                            cells[col] = new TableCellInfo
                            {
                                Cell = cell,
                                SkippedRows = 0
                            };
                        }
                        else
                        {
                            cells[col] = new TableCellInfo
                            {
                                Cell = cell,
                                SkippedRows = Enumerable.Range(i + 1, cell.RowSpan - 1).Count(r => hiddenRows[r])
                            };
                        }
                    }
                    else
                    {
                        // A covered position may belong to a span that started in a hidden row, so
                        // the loop searches upward for that cell so that this visible row can take
                        // it over.
                        for (int originatingRow = i - 1; originatingRow >= 0; originatingRow--)
                        {
                            // When the row directly above is visible, any span covering this
                            // position is already drawn from there, so nothing is emitted.
                            if (originatingRow == i - 1 && !hiddenRows[originatingRow]) break;
                            cell = matrix[originatingRow, col];
                            if (cell != null)
                            {
                                // Stops at a cell in a visible row, because that row draws it, or
                                // at a cell whose span ends above row i.
                                if (!hiddenRows[originatingRow] || originatingRow + cell.RowSpan - 1 < i) break;

                                // skipRows counts the rows from the cell's origin down to this
                                // one. For a RowSpan 3 cell at hidden row 0, row 1 gets skipRows
                                // 1, and any hidden rows among those below row 1 inside the span
                                // are added.
                                int skipRows = i - originatingRow;
                                // When the remaining span is one row or less, no rows below need
                                // checking.
                                if (cell.RowSpan - skipRows <= 1)
                                {
                                    cells[col] = new TableCellInfo
                                    {
                                        Cell = cell,
                                        SkippedRows = skipRows
                                    };
                                    break;
                                }

                                cells[col] = new TableCellInfo
                                {
                                    Cell = cell,
                                    SkippedRows = skipRows + Enumerable.Range(i + 1, cell.RowSpan - skipRows - 1).Count(r => hiddenRows[r])
                                };
                                break;
                            }
                        }
                    }
                }

                return cells;
            });
        }

        /// <summary>
        /// Places each cell at its starting column by skipping columns still covered by rowspans
        /// from earlier rows. rwSpan[k] holds the rows left for a span starting at column k, and
        /// cSpan[k] holds its width. Cells beyond colCount are ignored.
        /// </summary>
        private static TableCell[,] GetOriginalMatrix(IList<TableRow> rows, int colCount)
        {
            // Undo rowspan and colspan
            // Let's re-create a matrix for ease processing
            var matrix = new TableCell[rows.Count, colCount];
            var rwSpan = new int[colCount];
            var cSpan = new int[colCount];
            // go over the matrix
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                int rowCellCount = row.TableCells.Count;
                int k = 0;
                if (rowCellCount > colCount) rowCellCount = colCount;
                for (int j = 0; j < rowCellCount; j++)
                {
                    var cell = row.TableCells[j];
                    // Skips columns still under a rowspan while counting that span down. With a
                    // RowSpan 2 cell at column 0 of row 0, row 1 decrements rwSpan[0] to 1 and
                    // moves k to 1, so row 1's first cell lands in column 1.
                    while (rwSpan[k] > 1)
                    {
                        rwSpan[k]--;
                        k += cSpan[k];
                    }
                    // Only cells that span several rows are recorded, keyed by their start column.
                    if (cell.RowSpan > 1)
                    {
                        cSpan[k] = cell.ColSpan;
                        rwSpan[k] = cell.RowSpan;
                    }
                    matrix[i, k] = cell;
                    k += cell.ColSpan;
                }

                // Spans to the right of the row's last placed cell are never reached by the while
                // loop, so they are counted down here.
                if (k != colCount)
                {
                    for (int l = k; l < rwSpan.Length; l++)
                    {
                        rwSpan[l]--;
                    }
                }
            }

            return matrix;
        }

        /// <summary>
        /// A render component with the same background and layout as a detail row, but with no report items in it.
        /// It works as a prototype for the hollow detail row which we'll repeat N times to fill the remainder of a page.
        /// </summary>
        private class HollowTableDetail : RenderComponent, ITableDetail, ISectionRegion
        {
            /// <summary>
            /// Holds already-built hollow rows; everything else about the detail has fixed values.
            /// </summary>
            public HollowTableDetail(IItemCollection<ITableRow> rows)
            {
                Rows = rows;
            }

            /// <summary>
            /// Builds one row factory per repeating-matrix entry, with null for hidden rows, and
            /// takes each row's height from the matching detail row. Both Selects are lazy, so each
            /// CreateRows call re-enumerates them and rebuilds the row factories.
            /// </summary>
            public static Func<IDataScopeInternal, HollowTableDetail> Create(TableDefinition originalDef, IReportRenderingContext ctx)
            {
                var rowFns = GetRepeatingMatrix(originalDef.Details.TableRows, originalDef.TableColumns.Count)?.Select(
                    (row, i) =>
                    {
                        if (row == null) return null;
                        return HollowTableRow.Create(row, originalDef.Details.TableRows[i].Height, ctx);
                    });
                if (rowFns == null) return null;

                IItemCollection<ITableRow> CreateRows(IDataScopeInternal dataScope)
                {
                    return rowFns.Where(fn => fn != null).Select(fn => fn(dataScope)).ToItemCollection<ITableRow>();
                }

                // Every call produces a new detail whose rows are bound to the given scope.
                return dataScope => new HollowTableDetail(CreateRows(dataScope));
            }

            public IItemCollection<ITableRow> Rows { get; }
            /// <summary>
            /// The filler detail never breaks pages, ends sections, keeps together, toggles or
            /// hides.
            /// </summary>
            public PageBreakLocation PageBreak => PageBreakLocation.None;
            public EndSection EndSection => EndSection.None;
            public bool KeepTogether => false;
            public string? ToggleItem => null;
            public bool Hidden => false;
            public bool NewSection => false;
        }

        /// <summary>
        /// Row with no label or action whose cells are produced by per-column factories for a given
        /// scope.
        /// </summary>
        private class HollowTableRow : ITableRow, IDocumentMapItem
        {
            /// <summary>
            /// A null cell position, meaning covered by a span, yields no factory. Otherwise the
            /// cell's first report item and a program for it are prepared once, and First throws if
            /// the cell has no items.
            /// </summary>
            public static Func<IDataScopeInternal, HollowTableRow> Create(TableCellInfo[] row, Length rowHeight, IReportRenderingContext ctx)
            {
                var cellsFns = row.Select((cell, i) =>
                {
                    var rdlCell = cell.Cell;
                    if (rdlCell == null) return null;

                    var item = rdlCell.ReportItems.First();
                    var program = new ReportItemProgram<ReportItem>(ctx, item, Content.Empty, null, true);

                    return new Func<IDataScopeInternal, ITableCell>(dataScope =>
                        new HollowCell(rdlCell, new HollowItem(item, ctx, dataScope, program), cell.SkippedRows));
                }).ToList(); // make it a list so we don't recreate this

                IEnumerable<ITableCell> Cells(IDataScopeInternal dataScope)
                {
                    // Only non-null factories run, so covered positions produce no cell; this
                    // sequence is lazy.
                    return cellsFns.Where(fn => fn != null).Select(fn => fn(dataScope));
                }

                return dataScope => new HollowTableRow(Cells(dataScope), rowHeight);
            }

            public HollowTableRow(IEnumerable<ITableCell> cells, Length height)
            {
                Cells = cells;
                Height = height;
            }

            public string? ToggleItem => null;
            public bool Hidden => false;
            public string Label => null;
            public IAction Action => NullAction.Instance;
            public IEnumerable<ITableCell> Cells { get; }
            public Length Height { get; }
            public bool CanShrink => false;
            /// <summary>
            /// The default enum value, because filler rows are never themselves repeated.
            /// </summary>
            public RepeatAsBlankRow RepeatAsBlankRow => default;
        }

        /// <summary>
        /// Cell that reuses the original cell's span and merge settings, with its row span reduced
        /// by rows dropped from the fill.
        /// </summary>
        private class HollowCell : ITableCell, IReportItemContainer
        {
            private readonly TableCell _originalDef;
            private readonly IReportItem _item;
            private readonly int _skippedRows;

            public HollowCell(TableCell originalDef, IReportItem item, int skippedRows)
            {
                _originalDef = originalDef;
                _item = item;
                _skippedRows = skippedRows;
            }

            public object GetService(Type serviceType) => null;
            public IEnumerable<IRenderComponent> RenderComponents { get { yield break; } }
            public IEnumerable<IReportItem> ReportItems
            {
                get { yield return _item; }
            }
            public MergePolicy AutoMerge => _originalDef.AutoMergeMode;
            public int ColSpan => _originalDef.ColSpan;
            /// <summary>
            /// RowSpan 3 with 1 skipped row gives 2.
            /// </summary>
            public int RowSpan => _originalDef.RowSpan - _skippedRows;
        }

        /// <summary>
        /// Text item standing in for a cell's report item: it has no value, output, geometry,
        /// bookmark or action, and keeps only the style the program evaluates against the hollow
        /// scope.
        /// </summary>
        public class HollowItem : ITextItem, IReportItemRender
        {
            private readonly ReportItem _originalDef;
            private readonly IReportRenderingContext _ctx;
            private readonly IDataScopeInternal _dataScope;
            private IStyle? _style;

            public HollowItem(ReportItem originalDef, IReportRenderingContext ctx, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program)
            {
                _originalDef = originalDef;
                _ctx = ctx;
                _dataScope = dataScope;
                TargetDevice = RomUtils.GetTargetDevice(_originalDef);
                Program = program;
            }

            public object GetService(Type serviceType) => null;

            public IEnumerable<IRenderComponent> RenderComponents
            {
                get { yield break; }
            }

            public string Label => null;
            /// <summary>
            /// The "#filler" prefix keeps the item's name distinct from the real item it copies.
            /// </summary>
            public string Name => "#filler" + _originalDef.Name;
            public string DataElementName => _originalDef.DataElementName;
            public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;
            public Length Top => Length.Empty;
            public Length Left => Length.Empty;
            public Length Width => Length.Empty;
            public Length Height => Length.Empty;
            public string Bookmark => null;
            public string ToolTip => null;
            public int ZIndex => _originalDef.ZIndex;
            /// <summary>
            /// The style is evaluated once per item against its own data scope and then cached.
            /// </summary>
            public IStyle Style => _style ?? (_style = _ctx.CreateStyle(Program.Style, _dataScope));
            public bool Hidden => false;
            public IAction Action => NullAction.Instance;
            public string ToggleItem => null;

            public void Initialize(IDataScope dataContext, IPropertyBag properties) { }
            public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button) => ChangeResult.None;

            public bool IsDynamicallyHidden => false;
            public string StyleName => (string)_originalDef.Style.StyleName;
            public TargetDeviceKind TargetDevice { get; }
            public bool KeepTogether => _originalDef.KeepTogether;
            /// <summary>
            /// DataElementStyle, Value, ContentValue and ReportItemKey are never assigned here, so
            /// they hold their type defaults.
            /// </summary>
            public DataElementStyle DataElementStyle { get; }
            public object Value { get; }
            public string ContentValue { get; }
            public IDataScopeInternal DataScope => _dataScope;
            public IReportItemProgram<ReportItem> Program { get; }
            public ReportItem ReportItemDefinition => _originalDef;
            public ReportItemKey ReportItemKey { get; }
            public bool RequiresRenderingServices => Program.RequiresRenderingServices;

            /// <summary>
            /// Shares the definition and program but rebinds to the new scope; the cached style is
            /// not carried over.
            /// </summary>
            public HollowItem Fork(IDataScopeInternal dataScope)
            {
                return new HollowItem(_originalDef, _ctx, dataScope, Program);
            }
        }

        /// <summary>
        /// Evaluation context that passes every call to the wrapped context except RowNumber, which
        /// it answers from the recorded values plus this row's offset.
        /// </summary>
        private class ExpressionContext : IEvaluationContext
        {
            private readonly IEvaluationContext _globalCtx;
            private readonly IReadOnlyDictionary<string, int> _rowNumbers;
            private readonly int _rowNumber;

            public ExpressionContext(IEvaluationContext globalCtx, IReadOnlyDictionary<string, int> rowNumbers, int rowNumber)
            {
                _globalCtx = globalCtx;
                _rowNumbers = rowNumbers;
                _rowNumber = rowNumber;
            }

            // delegate everything to `_globalCtx`, except RowNumber calls
            public object GetValue(string name) => _globalCtx.GetValue(name);
            public object Invoke(string name, object[] args)
            {
                if (!string.Equals(name, "RowNumber", StringComparison.OrdinalIgnoreCase))
                {
                    return _globalCtx.Invoke(name, args);
                }

                // No argument, or a single null argument, selects the unscoped key;
                // RowNumber("Group1") looks up "Group1".
                var scope = args.Length == 0 || (args.Length == 1 && args[0] == null) ? string.Empty : args[0].ToString();
                // A scope with no recorded RowNumber value evaluates to null.
                if (!_rowNumbers.TryGetValue(scope, out var val))
                {
                    return null;
                }

                return val + _rowNumber;
            }

            public CultureInfo Culture => _globalCtx.Culture;
            /// <summary>
            /// Forking keeps the row numbers, so forked contexts still answer RowNumber for the
            /// filler row.
            /// </summary>
            public IEvaluationContext Fork(RenderingContext renderingContext) => new ExpressionContext(_globalCtx.Fork(renderingContext), _rowNumbers, _rowNumber);
        }

        /// <summary>
        /// Data scope with no data: empty content, null fields and regions, no parents, and every
        /// expression treated as valid. Name and Id are never assigned, and only the evaluation
        /// context is meaningful.
        /// </summary>
        public class HollowScope : IDataScopeInternal
        {
            public HollowScope(IEvaluationContext ctx)
            {
                EvaluationContext = ctx;
            }

            public string Name { get; }
            public IDataScope[] Parents => Array.Empty<IDataScope>();
            public int Id { get; }
            public bool IsValid(ExpressionInfo expression) => true;
            public DataTree<object>.Scope Scope => null;
            public Content DataContent => Content.Empty;
            public object GetFieldValue(int index) => null;
            public IEvaluationContext EvaluationContext { get; }

            public IDataScopeInternal GetRegion(string name) => null;

            public object Evaluate(ExpressionInfo expr)
            {
                // A null expression yields null; others are evaluated through the context, which
                // routes RowNumber to ExpressionContext.
                return expr?.Evaluate(EvaluationContext).ToObject();
            }
        }

        /// <summary>
        /// Pairs a cell with how many rows of its span are left out of the filler; HollowCell
        /// subtracts SkippedRows from the cell's RowSpan.
        /// </summary>
        internal struct TableCellInfo
        {
            public TableCell Cell;
            public int SkippedRows;
        }
    }
}
