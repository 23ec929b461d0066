/*
 * Builds the report's document map as a tree of DocumentMapNode values whose children are produced
 * lazily through factories. When the map source is Labels, each visible section's body items are
 * walked, and every item with a non-empty label becomes a node. For other sources, heading entries
 * are collected, flattened, and rebuilt into a tree by level with a stack before being mapped.
 * DocumentMapState carries the level path (ReportScope), the numeric path counter and the tablix
 * label map, and each labeled node pushes a new state for its children. HandleTablixLabels
 * inspects auto-merged table and tablix cells so that repeated lower cells are skipped and
 * bookmarks can be redirected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Table = GrapeCity.ActiveReports.Rendering.Components.Table.Table;
using Tablix = GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class DocumentMapBuilder2
    {
        /// <summary>
        /// Sentinel compared by reference in MakeNode; a tree item whose Item is this object gets
        /// its label from the numeric path of its levels instead of from a label.
        /// </summary>
        private static readonly object MissingItem = new object();

        /// <summary>
        /// Tree item that wraps a section, or null for the synthetic root of the headings path,
        /// with a child sequence supplied up front; GetChildren hands back that enumerable as
        /// given, so a lazy sequence is re-enumerated on each call.
        /// </summary>
        private sealed class SectionNode : ITreeNode2, ITreeItem
        {
            private readonly IEnumerable<ITreeItem> items;
            private readonly object item;

            public SectionNode(object item, IEnumerable<ITreeItem> items)
            {
                this.item = item;
                this.items = items;
            }

            public object Item => item;
            public IEnumerable<ITreeItem> GetChildren() => items;
        }

        /// <summary>
        /// Node of the tree rebuilt by ToTree; Level decides nesting, and ContentItem lets
        /// GetContentItem return the captured content item without searching descendants.
        /// </summary>
        private class HeadingNode : ITreeNode2, ITreeItem
        {
            public HeadingNode(object item, int level)
            {
                Item = item;
                Level = level;
            }

            /// <summary>
            /// Copies item and content item from a flat entry; the caller picks the level, either
            /// the explicit heading level or the implicit depth.
            /// </summary>
            public HeadingNode(HeadingEntry node, int level)
            {
                Item = node.Item;
                ContentItem = node.ContentItem;
                Level = level;
            }

            public object Item { get; private set; }
            public readonly int Level;
            public readonly List<HeadingNode> Kids = new List<HeadingNode>();
            public readonly IReportItem ContentItem;
            public IEnumerable<ITreeItem> GetChildren() => Kids;
        }

        /// <summary>
        /// Flat record produced by HeadingItems. ImplicitLevel is the nesting depth of
        /// heading-bearing ancestors counted from 1, HeadingLevel is the style level (0 when
        /// heading levels are not used), and Kids is a lazy sequence of deeper entries.
        /// </summary>
        private struct HeadingEntry
        {
            public int ImplicitLevel;
            public int HeadingLevel;
            public object Item;
            public IReportItem ContentItem;
            public IEnumerable<HeadingEntry> Kids;
        }

        /// <summary>
        /// Holds the level path of the enclosing labeled ancestors plus the provider, report and
        /// map shared by the whole walk; Push returns a new scope rather than changing this one.
        /// </summary>
        private class ReportScope
        {
            public readonly DocumentMapProvider DocumentMapContext;
            public readonly DocumentMap DocumentMap;
            private readonly int[] levels;
            private readonly DocumentMapSource documentMapSource;

            public ReportScope(
                DocumentMapProvider context,
                IReport report,
                DocumentMap documentMap,
                DocumentMapSource documentMapSource
            )
            {
                DocumentMapContext = context;
                Report = report;
                DocumentMap = documentMap;
                Report = report;
                // The root scope starts with an empty level path, so top-level Labels nodes get
                // the path {1}.
                levels = new int[0];
                this.documentMapSource = documentMapSource;
            }

            private ReportScope(
               ReportScope documentMapContext,
                int[] levels
            )
            {
                DocumentMapContext = documentMapContext.DocumentMapContext;
                Report = documentMapContext.Report;
                DocumentMap = documentMapContext.DocumentMap;
                this.levels = levels;
                this.documentMapSource = documentMapContext.documentMapSource;
            }

            public IReport Report { get; private set; }

            /// <summary>
            /// Labels source appends 1 to the parent path, e.g. parent {1,1} gives {1,1,1}.
            /// Headings source returns only the item's own heading level. Other sources return the
            /// style heading level, with 0 mapped to 1. Neither of those last two is prefixed with
            /// the parent path.
            /// </summary>
            public int[] GetLevels(object Item)
            {
                var level = 0;
                if (this.documentMapSource == DocumentMapSource.Labels)
                {
                    level = 1;
                }
                else if (this.documentMapSource == DocumentMapSource.Headings)
                {
                    // A single-element array; the nesting of heading nodes comes from ToTree, not
                    // from this path.
                    level = DocumentMapBuilder2.GetHeadingLevel(Item);
                    return new[] { level };
                }
                else
                {
                    // Only text boxes and IStyle objects have a style here; anything else falls
                    // back to appending 1 to the parent path.
                    var style = GetStyle(Item);
                    if (style != null)
                    {
                        level = style.HeadingLevel;
                        return new[] { level == 0 ? 1 : level };
                    }
                    else
                    {
                        level = 1;
                    }
                }

                // Reached only for Labels and for items without a style.
                return levels.Concat(new[] { level }).ToArray();
            }

            public ReportScope Push(int[] levels) => new ReportScope(this, levels);

            private IStyle GetStyle(object a)
            {
                if (a is ITextBox textboxStyle)
                {
                    return textboxStyle.Style;
                }

                if (a is IStyle style)
                {
                    return style;
                }

                return null;
            }
        }

        /// <summary>
        /// Per-scope walk state. nextNumeric starts at 0 in every instance, and Push passes the
        /// labels map down so the child shares it. The field initializer gives each new state,
        /// including pushed ones, its own empty NotUsedCells set.
        /// </summary>
        private class DocumentMapState
        {
            private readonly int[] numerics;
            private int nextNumeric;
            public readonly HashSet<ITextBox> NotUsedCells = new HashSet<ITextBox>();
            private Dictionary<string, IReportItem> labelsMap;

            public DocumentMapState(
                DocumentMapProvider context,
                IReport report,
                DocumentMap documentMap,
                DocumentMapSource documentMapSource)
            {
                LevelScope = new ReportScope(context, report, documentMap, documentMapSource);
                numerics = new int[0];
            }

            private DocumentMapState(
                ReportScope levelScope,
                int[] numerics,
                Dictionary<string, IReportItem> labelsMap)
            {
                LevelScope = levelScope;
                this.numerics = numerics;
                this.labelsMap = labelsMap;
            }

            public ReportScope LevelScope { get; private set; }

            /// <summary>
            /// Increments this state's counter, so successive calls append 1, 2, 3… to the parent's
            /// numerics; e.g. with numerics {2}, the third call returns {2,3}.
            /// </summary>
            public int[] GetNumerics()
            {
                var parentNums = numerics;
                var thisnum = new[] { ++nextNumeric };
                return parentNums.Concat(thisnum).ToArray();
            }

            public DocumentMapState Push(
                int[] levels,
                int[] numerics,
                Dictionary<string, IReportItem> labelsMap)
            {
                return new DocumentMapState(LevelScope.Push(levels), numerics, labelsMap);
            }

            /// <summary>
            /// Created on first access; because MapItem passes this getter's result to Push, the
            /// same dictionary object travels down the chain of states.
            /// </summary>
            public Dictionary<string, IReportItem> TablixLabelsMap
            {
                get
                {
                    if (labelsMap == null)
                    {
                        labelsMap = new Dictionary<string, IReportItem>();
                    }
                    return labelsMap;
                }
            }
        }

        /// <summary>
        /// Returns DocumentMapNode.Empty when there are no visible sections or the source is None.
        /// Otherwise it returns an unlabeled root whose children come from a factory, so no walk
        /// happens until children are requested.
        /// </summary>
        public static DocumentMapNode Build(DocumentMapProvider context, IReport report)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (report == null)
                throw new ArgumentNullException(nameof(report));

            var documentMap = report.GetDocumentMap();
            var documentMapSource = documentMap.Source;

            // The report is cast to ReportBase; an IReport of another type throws
            // InvalidCastException here.
            if (!((ReportBase)report).VisibleReportSections.Any() || documentMapSource == DocumentMapSource.None)
                return DocumentMapNode.Empty;

            return new DocumentMapNode(
                label: null,
                bookmark: null,
                levels: null,
                numerics: null,
                childrenFn:
                    documentMapSource == DocumentMapSource.Labels
                    ? LabelsMapNodes(context, report, documentMap, documentMapSource)
                    : HeadingsMapNodes(context, report, documentMap, documentMapSource));
        }

        private static Func<IEnumerable<DocumentMapNode>> LabelsMapNodes(
            DocumentMapProvider context, IReport report, DocumentMap documentMap, DocumentMapSource source)
        {
            // Each invocation of the returned function starts a fresh DocumentMapState, so
            // numbering restarts from 1.
            return () => LabelsMapNodesEnum(context, report, documentMap, source);
        }

        private static IEnumerable<DocumentMapNode> LabelsMapNodesEnum(
            DocumentMapProvider context,
            IReport report,
            DocumentMap documentMap,
            DocumentMapSource documentMapSource)
        {
            var documentMapConetxt = new DocumentMapState(context, report, documentMap, documentMapSource);
            // SectionNodeOf keeps body items in collection order, unlike SectionItems on the
            // headings path, which sorts them by Top.
            var sections = ((ReportBase)report).VisibleReportSections.Select(a => SectionNodeOf(a));
            foreach (var section in sections)
            {
                foreach (var node in MapItem(documentMapConetxt, section))
                {
                    yield return node;
                }
            }
        }

        private static Func<IEnumerable<DocumentMapNode>> HeadingsMapNodes(
            DocumentMapProvider context, IReport report, DocumentMap documentMap, DocumentMapSource source)
        {
            // All sections' items are merged under one synthetic SectionNode, and heading entries
            // are collected from depth 1 and flattened through Kids. Each entry becomes a
            // HeadingNode using its heading level when positive, else its implicit depth, and
            // ToTree nests them before mapping.
            return () =>
            {
                var documentMapConetxt = new DocumentMapState(context, report, documentMap, source);
                var sections = ((ReportBase)report).VisibleReportSections;
                return MapChildren(
                    ToTree(
                        HeadingItems(new SectionNode(null, sections.SelectMany(a => SectionItems(a))), documentMapConetxt, 1)
                        .Flatten(a => a.Kids)
                        .Select(a => new HeadingNode(a, a.HeadingLevel > 0 ? a.HeadingLevel : a.ImplicitLevel))),
                    documentMapConetxt);
            };
        }

        /// <summary>
        /// Walks the children of item. Hidden children and children in hidden table columns are
        /// skipped. A child with heading text becomes an entry whose Kids are searched one level
        /// deeper. Any other child is recursed at the same level, so headings inside plain
        /// containers surface at the container's depth.
        /// </summary>
        private static IEnumerable<HeadingEntry> HeadingItems(
            ITreeItem item,
            DocumentMapState documentMapContext,
            int level
        )
        {
            var source = documentMapContext.LevelScope.DocumentMap.Source;
            // True whenever the Headings bit is set in source, not only when source equals
            // Headings.
            var useHeadingLevels = (source & DocumentMapSource.Headings) == DocumentMapSource.Headings;
            var columnIndex = 0;
            // Columns are known only when item wraps a TableRowComponent; the child's position is
            // used directly as the column index.
            var columns = (item.Item as TableRowComponent)?.OwnerTable.Columns;

            foreach (var child in item.Children())
            {
                var index = columnIndex++;
                // Because && binds tighter than ||, this reads as (column exists and is hidden) or
                // (child is hidden).
                if (columns?[index] != null && columns[index].Hidden || IsHidden(child.Item))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(GetHeadingText(child.Item, source)))
                {
                    var headingLevel = useHeadingLevels ? GetHeadingLevel(child.Item) : 0;
                    // When source is exactly Headings, text without a positive heading level falls
                    // through to recursion instead of producing an entry.
                    if (source != DocumentMapSource.Headings || headingLevel > 0)
                    {
                        yield return new HeadingEntry
                        {
                            ImplicitLevel = level,
                            HeadingLevel = headingLevel,
                            Item = child.Item,
                            ContentItem = child.GetContentItem(),
                            Kids = HeadingItems(child, documentMapContext, level + 1)
                        };
                        // The entry's Kids already cover this child's subtree, so it is not
                        // recursed again below.
                        continue;
                    }
                }
                else
                {
                    // Only children without heading text are inspected for auto-merged cells.
                    HandleTablixLabels(documentMapContext, child.Item);
                }

                foreach (var grandChildren in HeadingItems(child, documentMapContext, level))
                {
                    yield return grandChildren;
                }
            }
        }

        private static SectionNode SectionNodeOf(ReportSectionBase section)
        {
            return new SectionNode(section, section.Body.ReportItems.Select(a => a.ToRenderTreeItem()));
        }

        /// <summary>
        /// Items are sorted by Top. A labeled section wraps its items in a SectionNode so the
        /// section itself can become a heading, since GetHeadingLevel returns 1 for a labeled
        /// section.
        /// </summary>
        private static IEnumerable<ITreeItem> SectionItems(ReportSectionBase section)
        {
            var items = section.Body.ReportItems.OrderBy(a => a.Top).Select(a => a.ToRenderTreeItem());
            if (!string.IsNullOrEmpty(section.Label))
            {
                return new[] { new SectionNode(section, items) };
            }

            return items;
        }

        /// <summary>
        /// Keeps a stack of open ancestors and pops until the top has a lower level, then attaches
        /// the node and pushes it. Levels 1,2,2,1,3 give the first 1 two children, and the 3 goes
        /// straight under the second 1. Node levels are at least 1, so the level-0 root is never
        /// popped.
        /// </summary>
        private static HeadingNode ToTree(IEnumerable<HeadingNode> nodes)
        {
            var root = new HeadingNode(null, 0);
            var stack = new Stack<HeadingNode>();
            stack.Push(root);
            foreach (var node in nodes)
            {
                while (node.Level <= stack.Peek().Level)
                {
                    stack.Pop();
                }

                stack.Peek().Kids.Add(node);
                stack.Push(node);
            }

            return root;
        }

        /// <summary>
        /// Records auto-merged duplicates. For a Table, a lower cell repeating the cell above goes
        /// into NotUsedCells. For a Tablix the same is done, and a differing lower label may be
        /// mapped to the first cell of the current run.
        /// </summary>
        private static void HandleTablixLabels(DocumentMapState context, object item)
        {
            if (item is Table table &&
                table.Definition.Details is { })
            {
                // Only detail cells with a non-default AutoMergeMode count; the upper-cased names
                // of their contained items form the set used by CellEqualityMember.
                var textBoxes = table.Definition.Details.TableRows.SelectMany(a => a.TableCells).Where(a => a.AutoMergeMode != default).ToList();
                if (textBoxes.Count > 0)
                {
                    var tableHeaderCells = new HashSet<string>(textBoxes.Select(a => ((ReportComponentContainer)a).ReportItems.SingleOrDefault()).Where(a => !(a is null)).Select(a => a.Name.ToUpperInvariant()));
                    // These are the detail rows of every detail group in one list; a pair of rows
                    // is needed before anything can be compared.
                    var cells = table.Details.SelectMany(a => a.Rows).ToList();
                    if (cells.Count > 1)
                    {
                        // Grid in which each spanning cell sits only at its top-left slot; other
                        // covered slots stay null.
                        var arrayRow = GetSpreadSheetTable(cells, table.Columns.Count);
                        for (var column = 0; column < table.Columns.Count; column++)
                        {
                            for (var row = 1; row < cells.Count; row++)
                            {
                                // Compares each cell with the cell that follows its span. An upper
                                // cell at grid row 0 with RowSpan 3 and row = 1 is compared with
                                // grid row 1 + 3 - 1 = 3; with 3 rows in total it is skipped,
                                // because 3 >= 3.
                                if (arrayRow[row - 1, column] is { } upLeftCell)
                                {
                                    if (row + upLeftCell.RowSpan - 1 >= cells.Count)
                                    {
                                        continue;
                                    }

                                    var upperCellIsWk = upLeftCell.RowSpan > 1;
                                    var upperRowIdx = !upperCellIsWk ? row : row + upLeftCell.RowSpan - 1;
                                    if (arrayRow[upperRowIdx, column] is { } downLeftCell)
                                    {
                                        var firstUpperCell = upLeftCell.ReportItems.First();
                                        var firstDownerCell = downLeftCell.ReportItems.First();
                                        if (firstUpperCell is ITextBox leftRowUpTextBox && firstDownerCell is ITextBox leftRowDownerTextbox)
                                        {
                                            if (CellEqualityMember(leftRowUpTextBox, leftRowDownerTextbox, tableHeaderCells))
                                            {
                                                // The lower cell's text box is recorded so MapItem
                                                // skips it when it is reached.
                                                context.NotUsedCells.Add(downLeftCell.ReportItems.Cast<ITextBox>().SingleOrDefault());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Scans each column top to bottom. isFirstRow marks the start of a run of matching
            // vertical pairs, and firstRowCell holds the upper cell where the current run began.
            if (item is Tablix tablix)
            {
                var textBoxes = tablix.Definition.TablixBody.TablixRows.SelectMany(a => a.TablixCells)
                    .Where(a => a.AutoMergeMode != default).ToList();
                if (textBoxes.Count > 0)
                {
                    var tableHeaderCells = new HashSet<string>(textBoxes
                        .Select(a => a.CellContents?.ReportItem)
                        .Where(a => !(a is null))
                        .Select(a => a.Name.ToUpperInvariant()));
                    if (tablix.Rows > 1)
                    {
                        ITablixCell firstRowCell = null;
                        bool isFirstRow = true;
                        for (var column = 0; column < tablix.Body.ColumnCollection.Count; column++)
                        {
                            for (var row = 1; row < tablix.Rows; row++)
                            {
                                // Cells are picked by position, using the column index within each
                                // row's cell list.
                                var up = tablix.Body.RowCollection[row - 1].Cells.ToList()[column];
                                var low = tablix.Body.RowCollection[row].Cells.ToList()[column];
                                // Upper cells with no contents or no positive column span are not
                                // compared.
                                if (up?.CellContents == null || up.CellContents.ColSpan <= 0)
                                {
                                    continue;
                                }

                                if (low?.CellContents == null)
                                {
                                    continue;
                                }

                                if (!(up.CellContents.ReportItem is ITextBox leftRowUpTextBox)
                                    || !(low.CellContents.ReportItem is ITextBox leftRowDownTextbox)
                                    || !CellEqualityMember(leftRowUpTextBox, leftRowDownTextbox, tableHeaderCells))
                                {
                                    // A mismatch ends the run, so the next matching pair starts a
                                    // new one at its upper cell.
                                    isFirstRow = true;
                                    continue;
                                }

                                if (isFirstRow)
                                {
                                    firstRowCell = up;
                                    isFirstRow = false;
                                }

                                string cellLeftValue = leftRowDownTextbox?.ContentValue;
                                string cellUpValue = leftRowUpTextBox?.ContentValue;
                                var isHeaderCell = GetDocumentMapItemLabel(leftRowDownTextbox);

                                // Matching values mark the lower text box as unused; otherwise the
                                // lower cell's label, if non-empty and not yet mapped, is tied to
                                // the run's first cell for bookmarking.
                                if (cellUpValue == cellLeftValue)
                                {
                                    context.NotUsedCells.Add(leftRowDownTextbox);
                                }
                                else
                                {
                                    if (isHeaderCell != string.Empty
                                        && !context.TablixLabelsMap.ContainsKey(isHeaderCell)
                                    )
                                    {
                                        context.TablixLabelsMap.Add(
                                            isHeaderCell, firstRowCell.CellContents.ReportItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for text boxes recorded in this state's NotUsedCells. Otherwise it scans
        /// the item itself, as a side effect, so cells inside it are recorded before its children
        /// are mapped.
        /// </summary>
        private static bool ItemNotPresentInTablix(DocumentMapState context, ITreeItem renderTreeItem)
        {
            if (renderTreeItem.Item is ITextBox textBox && context.NotUsedCells.Contains(textBox)) return true;
            HandleTablixLabels(context, renderTreeItem.Item);
            return false;
        }

        /// <summary>
        /// Lays rows into a rows-by-c grid. upperCellRowSpan counts the remaining rows of a
        /// vertical span starting in a column, and attachCols holds its width so later rows skip
        /// past it. Example: row 0 has A (RowSpan 2) then B; in row 1, cell C meets counter 2 at
        /// column 0, which drops to 1, and C lands in column 1.
        /// </summary>
        static private ITableCell[,] GetSpreadSheetTable(IList<ITableRow> rows, int c)
        {
            var arrayRow = new ITableCell[rows.Count, c];

            var upperCellRowSpan = new int[c];
            var attachCols = new int[c];
            for (var iRows = 0; iRows < rows.Count; iRows++)
            {
                var cellsList = rows[iRows].Cells.ToList();
                var curPos = 0;
                for (var icell = 0; icell < cellsList.Count; icell++)
                {
                    var cel = cellsList[icell];
                    while (upperCellRowSpan[curPos] > 1)
                    {
                        upperCellRowSpan[curPos]--;
                        curPos += attachCols[curPos];
                    }

                    if (cel.RowSpan > 1)
                    {
                        attachCols[curPos] = cel.ColSpan;
                        upperCellRowSpan[curPos] = cel.RowSpan;

                    }

                    arrayRow[iRows, curPos] = cel;
                    curPos += cel.ColSpan;
                }

                // A row that fills fewer than c columns still counts down the spans from curPos
                // onward.
                if (curPos != c)
                {
                    for (var idx = curPos; idx < upperCellRowSpan.Length; idx++)
                    {
                        upperCellRowSpan[idx]--;
                    }
                }
            }

            return arrayRow;
        }

        /// <summary>
        /// Each call of the returned function maps the children anew and wraps the result with
        /// Memoize.
        /// </summary>
        static private Func<IEnumerable<DocumentMapNode>> GetChildrenFactory(
                ITreeItem item,
                DocumentMapState documentMapNodeContext
            ) => () => MapChildren(item, documentMapNodeContext).Memoize();

        /// <summary>
        /// Concatenates MapItem results for each child; an unlabeled child contributes its own
        /// mapped children, which flattens it into the parent.
        /// </summary>
        static private IEnumerable<DocumentMapNode> MapChildren(
                ITreeItem item,
                DocumentMapState documentMapNodeContext
            ) => item.Children()
            .SelectMany(child => MapItem(documentMapNodeContext, child));

        /// <summary>
        /// A HeadingNode or labeled item becomes one node, and its children are mapped under a
        /// pushed state. Any other item is transparent: its mapped children are returned in its
        /// place, using the same state. Hidden items and recorded duplicate cells produce nothing.
        /// </summary>
        private static IEnumerable<DocumentMapNode> MapItem(
            DocumentMapState documentMapContext,
            ITreeItem renderTreeItem)
        {
            if (IsHidden(renderTreeItem.Item) || ItemNotPresentInTablix(documentMapContext, renderTreeItem))
                return Enumerable.Empty<DocumentMapNode>();

            var scope = documentMapContext.LevelScope;
            var label = GetDocumentMapItemLabel(renderTreeItem.Item);

            var documentMapContext1 = documentMapContext;
            var levels = new int[0];
            var numerics = new int[0];
            if (renderTreeItem is HeadingNode || !string.IsNullOrEmpty(label))
            {
                levels = scope.GetLevels(renderTreeItem.Item);
                // Only report items consume a numeric; sections and other objects get an empty
                // numeric path.
                if (renderTreeItem.Item is IReportItem)
                {
                    numerics = documentMapContext.GetNumerics();
                }

                // The node itself is made with the parent state below, while its children use this
                // pushed state.
                documentMapContext1 = documentMapContext.Push(levels, numerics,
                    documentMapContext.TablixLabelsMap);
            }

            //Calculate the children
            var getChildren = GetChildrenFactory(renderTreeItem, documentMapContext1);

            if (renderTreeItem is HeadingNode || !string.IsNullOrEmpty(label))
            {
                var node = MakeNode(
                    documentMapContext: documentMapContext,
                    renderTreeItem: renderTreeItem,
                    label: label,
                    levels: levels,
                    numerics: numerics,
                    getchildren: getChildren);
                return new[] { node };
            }

            // The factory runs right away, so an unlabeled item's children appear at the parent's
            // level.
            return getChildren();
        }

        /// <summary>
        /// Chooses the label, redirects the bookmark through the tablix label map, and builds the
        /// node. For a report item it registers the node, rebuilds it with the heading text as
        /// label, registers again and returns the second node.
        /// </summary>
        static private DocumentMapNode MakeNode(
           DocumentMapState documentMapContext,
           ITreeItem renderTreeItem,
           string label,
           int[] levels,
           int[] numerics,
           Func<IEnumerable<DocumentMapNode>> getchildren
           )
        {
            var victim = documentMapContext.LevelScope;
            var scopedItem = renderTreeItem.Item as IReportItem;
            if (renderTreeItem.Item == MissingItem)
            {
                label = NumericPath(victim, levels);
            }

            // A label mapped by HandleTablixLabels points the bookmark at the first cell of its
            // merged run instead of at this item.
            var bookmark = CanMakeBookmark(
                documentMapContext.TablixLabelsMap.TryGetValue(label, out var tablixItem) ? tablixItem.ToRenderTreeItem() : renderTreeItem,
                victim,
                getchildren);
            var node = new DocumentMapNode(label, bookmark, levels, numerics, getchildren);
            if (scopedItem != null)
            {
                victim.DocumentMapContext.RegisterNode(scopedItem, node);
                label = GetHeadingText(scopedItem, victim.DocumentMap.Source);
                node = new DocumentMapNode(label, bookmark, levels, numerics, getchildren);
                victim.DocumentMapContext.RegisterNode(scopedItem, node);
            }

            return node;
        }

        /// <summary>
        /// Bookmark precedence is fixed page content, then a section, then the item's content item.
        /// Otherwise the first non-empty child bookmark is used, which enumerates children and may
        /// return null.
        /// </summary>
        static private string CanMakeBookmark(
            ITreeItem item,
            ReportScope scope,
            Func<IEnumerable<DocumentMapNode>> getChildren)
        {
            if (item.Item is IFixedPageContent documentItem)
            {
                return scope.DocumentMapContext.Anchors.CreateBookmark(documentItem);
            }

            if (item.Item is ReportSectionBase section)
            {
                return scope.DocumentMapContext.Anchors.CreateBookmark(section);
            }

            if (item.GetContentItem() is IReportItem itemWithBookmark)
            {
                return scope.DocumentMapContext.Anchors.CreateBookmark(itemWithBookmark);
            }

            return getChildren()
                .Select(a => a.Bookmark)
                .FirstOrDefault(a => !string.IsNullOrEmpty(a));
        }

        private static string GetDocumentMapItemLabel(object a)
        {
            // Returns "" when the object is not an IDocumentMapItem or its label is null.
            return (a as IDocumentMapItem)?.Label ?? "";
        }

        private static string NumericPath(ReportScope victim, int[] strings)
        {
            // The report is passed as a function, so it is read only if JoinLevelNumbers asks for
            // it.
            return TocTextBox.JoinLevelNumbers(strings, () => victim.Report);
        }

        /// <summary>
        /// For the Headings and All sources, an empty label falls back to the content of a text box
        /// with a positive heading level; other sources return the label as is, possibly "".
        /// </summary>
        internal static string GetHeadingText(object a, DocumentMapSource documentMapSource)
        {
            var isLabel = documentMapSource == DocumentMapSource.Headings ||
                          documentMapSource == DocumentMapSource.All;
            var label = GetDocumentMapItemLabel(a);
            if (!isLabel || !string.IsNullOrEmpty(label)) return label;
            return GetHeadingLabel(a);
        }

        private static string GetHeadingLabel(object a)
        {
            if (a is ITextBox textbox && textbox.Style.HeadingLevel > 0)
            {
                return textbox.ContentValue;
            }

            // Non-text-boxes and text boxes without a heading level yield null, so callers test
            // with string.IsNullOrEmpty.
            return null;
        }

        private static int GetHeadingLevel(object a)
        {
            switch (a)
            {
                case ITextBox textbox:
                    return textbox.Style.HeadingLevel;

                case IStyle styledObject:
                    return styledObject.HeadingLevel;

                // A labeled section counts as a level-1 heading, and an unlabeled one as none.
                case ReportSectionBase reportSection:
                    return string.IsNullOrEmpty(reportSection.Label) ? 0 : 1;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Toggle receivers are checked first; other report items use Hidden, and any other object,
        /// such as a section, is never hidden.
        /// </summary>
        private static bool IsHidden(object a)
        {
            if (a is IToggleReceiver toggleReceiver)
            {
                return toggleReceiver.Hidden;
            }

            return a is IReportItem item && item.Hidden;
        }

        /// <summary>
        /// A HeadingNode with a captured content item returns it directly. Otherwise the first
        /// IReportItem found by flattening the item through its children is returned, or null when
        /// none is found.
        /// </summary>
        public static IReportItem GetContentItem(this ITreeItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            if (item is HeadingNode renderTreeNode)
            {
                if (renderTreeNode.ContentItem != null)
                {
                    return renderTreeNode.ContentItem;
                }
            }

            return item.Flatten(child => child.Children())
                .FirstOrDefault(a => a.Item is IReportItem)
                .IfNotNull(a => a.Item as IReportItem);
        }

        /// <summary>
        /// True only when the upper name is one of the auto-merge cell names, the content values
        /// are equal as strings, and the names match ignoring case. For example, "Region"/"REGION"
        /// with values "East"/"East" and "REGION" in the set gives true.
        /// </summary>
        private static bool CellEqualityMember(
                ITextBox leftUpper,
                ITextBox leftLower,
                HashSet<string> tableHeaders
            )
        {
            if (tableHeaders
                .Contains(leftUpper.Name.ToUpperInvariant())
                && string.Equals(leftUpper.ContentValue, leftLower.ContentValue))
                return string.Equals(leftUpper.Name, leftLower.Name, StringComparison.InvariantCultureIgnoreCase);

            return false;
        }
    }
}
