/*
 * Maps a tablix between the page report model and the JSON design model, in both directions. The
 * forward Convert copies the corner, the body and the row and column hierarchies. It builds one
 * array of level sizes from every distinct cumulative header offset, turns each header's size into
 * a count of those levels, and gives each leaf member a running body index. The reverse Convert
 * fills a new model tablix, putting defaults in place of absent values, and turns each level count
 * back into a size by adding up the level sizes it covers. Both directions hand data region and
 * report item properties to ReportModelConverter.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using Tablix = GrapeCity.ActiveReports.Rdl.Json.Design.Tablix;
using TablixBody = GrapeCity.ActiveReports.Rdl.Json.Design.TablixBody;
using TablixCell = GrapeCity.ActiveReports.Rdl.Json.Design.TablixCell;
using TablixRow = GrapeCity.ActiveReports.Rdl.Json.Design.TablixRow;
using TablixHierarchy = GrapeCity.ActiveReports.Rdl.Json.Design.TablixHierarchy;
using TablixMember = GrapeCity.ActiveReports.Rdl.Json.Design.TablixMember;
using TablixHeader = GrapeCity.ActiveReports.Rdl.Json.Design.TablixHeader;
using SortExpression = GrapeCity.ActiveReports.Rdl.Json.Design.SortExpression;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class TablixMapper
    {
        public static Tablix Convert(PageReportModel.Tablix tablix)
        {
            // Stays null when there is no corner. Otherwise it holds one array per corner row,
            // with a null entry for each cell without contents, so later cells keep their column
            // positions.
            TablixCell[][] cornerCells = null;
            if (tablix.TablixCorner != null)
                cornerCells = tablix.TablixCorner.TablixCornerRows.Select(row => row.TablixCornerCell.Select(cell => new
                {
                    cell,
                    cell.CellContents
                }).Select(x => x.CellContents == null ? null : new TablixCell(x.CellContents.ReportItem, x.CellContents.RowSpan, x.CellContents.ColSpan)).ToArray()).ToArray();
            // Fixed sizes that are not valid become null here; the reverse Convert turns null back
            // into Length.Empty.
            var result = new Tablix(ConvertHierarchy(tablix.TablixRowHierarchy), ConvertHierarchy(tablix.TablixColumnHierarchy), cornerCells, ConvertBody(tablix.TablixBody))
            {
                RepeatColumnHeaders = tablix.RepeatColumnHeaders,
                RepeatRowHeaders = tablix.RepeatRowHeaders,
                GroupsBeforeRowHeaders = tablix.GroupsBeforeRowHeaders,
                LayoutDirection = tablix.LayoutDirection,
                OverflowName = tablix.OverflowName,
                FixedWidth = tablix.FixedWidth.IsValid ? tablix.FixedWidth : (Length?)null,
                FixedHeight = tablix.FixedHeight.IsValid ? tablix.FixedHeight : (Length?)null,
                SortExpressions = ReportModelConverter.ConvertSorting(tablix.Sorting),
                FrozenRows = tablix.FrozenRows,
                FrozenColumns = tablix.FrozenColumns,
                RepeatToFill = tablix.RepeatToFill
            };
            ReportModelConverter.ConvertDataRegion(result, tablix);
            ReportModelConverter.ConvertReportItem(result, tablix);
            return result;
        }

        private static TablixBody ConvertBody(PageReportModel.TablixBody body)
        {
            // Each body cell keeps its slot: a cell without contents becomes a null entry, and
            // only cells with contents carry their spans and AutoMergeMode.
            return new TablixBody(body.TablixColumns.Select(column => column.Width), body.TablixRows.Select(row => new
            {
                row,
                cells = row.TablixCells.Select(cell => new
                {
                    cell,
                    cellContent = cell.CellContents
                }).Select(x => x.cellContent == null
                              ? null
                              : new TablixCell(x.cellContent.ReportItem, x.cellContent.RowSpan, x.cellContent.ColSpan)
                              {
                                  AutoMergeMode = x.cell.AutoMergeMode
                              }).ToArray()
            }).Select(t => new TablixRow(t.row.Height, t.cells)));
        }

        private static TablixHierarchy ConvertHierarchy(PageReportModel.TablixHierarchy hierarchy)
        {
            // Level sizes are shared by all members of this hierarchy. For a parent header of 1in
            // and a child header of 0.5in they are [1in, 0.5in].
            var levelSizes = hierarchy.TablixMembers.GetLeafLength().ToArray();
            // A new indexer is made for each hierarchy, so row leaves and column leaves are each
            // numbered from 0.
            var bodyIndex = GetIndexer();
            return new TablixHierarchy(levelSizes, ConvertHierarchyMember(hierarchy.TablixMembers, bodyIndex, 0, levelSizes));
        }

        private delegate int RowColumnIndexer(PageReportModel.TablixMember member);

        private static RowColumnIndexer GetIndexer()
        {
            // index is captured by the local function and shared across its calls. Leaf members
            // get 0, 1, 2 in the order they are passed in, and members with children get -1
            // without advancing the count.
            var index = 0;
            int Indexer(PageReportModel.TablixMember member) => member.TablixMembers == null || member.TablixMembers.Count == 0
                                                                    ? index++
                                                                    : -1;
            return Indexer;
        }

        private static IEnumerable<TablixMember> ConvertHierarchyMember(IEnumerable<PageReportModel.TablixMember> members,
                                                                        RowColumnIndexer bodyIndex, int startLevel,
                                                                        Length[] levelSizes)
        {
            // A null member list gives no members rather than an error.
            if (members == null)
                return Enumerable.Empty<TablixMember>();
            return members.Select(member => ConvertHierarchyMember(member, bodyIndex, startLevel, levelSizes));
        }

        private static TablixMember ConvertHierarchyMember(PageReportModel.TablixMember member, RowColumnIndexer bodyIndex, int startLevel, Length[] levelSizes)
        {
            var header = ConvertHeader(member.TablixHeader, startLevel, levelSizes);
            // A member without a header takes up no level, so its children start at the same
            // level. A header with no LevelCount counts as one level.
            var levelCount = header == null ? 0 : header.LevelCount.GetValueOrDefault(1);
            // BodyIndex is assigned before Children in this initializer, so the indexer sees a
            // parent before its descendants, and leaves are numbered depth-first from the first
            // member onward.
            var children = new TablixMember
            {
                Type = "tablixmember",
                Group = ReportModelConverter.ConvertGrouping(member.Grouping),
                SortExpressions = (member.Sorting ?? Enumerable.Empty<SortBy>()).
                    Select(sb => new SortExpression
                    {
                        Direction = sb.Direction,
                        Value = sb.SortExpression
                    }).ToArray(),
                Header = header,
                BodyIndex = bodyIndex(member),
                Children = ConvertHierarchyMember(member.TablixMembers, bodyIndex, startLevel + levelCount,
                                                  levelSizes).ToArray(),
                Visibility = member.Visibility,
                KeepWithGroup = member.KeepWithGroup,
                DataElementName = member.DataElementName,
                DataElementOutput = member.DataElementOutput,
                RepeatOnNewPage = member.RepeatOnNewPage,
                KeepTogether = member.KeepTogether
            };
            // BodyCount is the number of leaf body rows or columns under the member: 1 for a leaf,
            // otherwise the sum over its children. A group with two leaf children and one child
            // holding three leaves gets 5.
            children.BodyCount = children.Children?.Length > 0 ? children.Children.Select(child => child.BodyCount.GetValueOrDefault(1)).Sum() : 1;
            return children;
        }

        private static TablixHeader ConvertHeader(PageReportModel.TablixHeader header, int startLevel, Length[] levelSizes)
        {
            // A header without cell contents is treated as no header, so the member takes up no
            // level.
            if (header?.CellContents == null)
                return null;
            var levelCount = GetLevelCount(header, startLevel, levelSizes);
            return new TablixHeader
            {
                Item = header.CellContents.ReportItem,
                LevelCount = levelCount
            };
        }

        /// <summary>
        /// Counts how many consecutive level sizes, starting at startLevel, the header's size uses
        /// up. With levels [1440, 720] twips, a 2160-twip header at level 0 goes 2160, then 720,
        /// then 0, and returns 2.
        /// </summary>
        private static int GetLevelCount(PageReportModel.TablixHeader header, int startLevel, Length[] levelSizes)
        {
            if (header == null)
                return 0;
            var size = (int)header.Size.ToTwips();
            // The loop stops once the remaining size is no more than the number of levels plus
            // one, in twips. A remainder of a few twips therefore does not take up another level.
            var result = levelSizes.Length + 1;
            var i = startLevel;
            // The loop also stops at the last level, so a header larger than all remaining levels
            // counts only as the levels that are left.
            for (; size > result && i < levelSizes.Length; size -= (int)levelSizes[i].ToTwips(), i++) ;
            return i - startLevel;
        }

        private static IEnumerable<Length> GetLeafLength(this IEnumerable<PageReportModel.TablixMember> members)
        {
            // A set is used so that equal cumulative offsets reached through different branches
            // count as one level boundary.
            var offsets = new HashSet<Length>();
            AddOffsets(members, Length.Zero, offsets);
            var sorted = offsets.OrderBy(l => l).ToArray();
            // Sorted offsets are turned into widths by taking differences. Offsets {1in, 1.5in,
            // 2in} give [1in, 0.5in, 0.5in]. With no sized headers the result is empty.
            return sorted.Select((length, i) => i <= 0 ? length : length - sorted[i - 1]).ToArray();
        }

        private static void AddOffsets(IEnumerable<PageReportModel.TablixMember> members, Length offset, HashSet<Length> offsets)
        {
            foreach (var member in members)
            {
                // Children start from this member's end offset, or from the parent's offset when
                // this member adds no size.
                var cOffset = offset;
                if (member.TablixHeader != null)
                {
                    var itemSize = member.TablixHeader.Size;
                    // Headers that round to zero twips add no boundary, so they neither create a
                    // level nor move their children.
                    if ((int)itemSize.ToTwips() > 0)
                    {
                        cOffset = offset + itemSize;
                        offsets.Add(offset + itemSize);
                    }
                }

                if (member.TablixMembers.Count > 0)
                    AddOffsets(member.TablixMembers, cOffset, offsets);
            }
        }

        /// <summary>
        /// Design values that are null are replaced with model defaults: false, 0, empty strings,
        /// Length.Empty or the ReportDefaults2 values.
        /// </summary>
        public static PageReportModel.Tablix Convert(Tablix tablix)
        {
            var converted = new PageReportModel.Tablix
            {
                RepeatColumnHeaders = tablix.RepeatColumnHeaders ?? false,
                RepeatRowHeaders = tablix.RepeatRowHeaders ?? false,
                RepeatToFill = tablix.RepeatToFill ?? false,
                GroupsBeforeRowHeaders = tablix.GroupsBeforeRowHeaders ?? 0,
                LayoutDirection = tablix.LayoutDirection ?? ChartDefaults.LayoutDirection,
                OverflowName = tablix.OverflowName ?? string.Empty,
                FixedWidth = tablix.FixedWidth ?? Length.Empty,
                FixedHeight = tablix.FixedHeight ?? Length.Empty,
                FrozenRows = tablix.FrozenRows ?? 0,
                FrozenColumns = tablix.FrozenColumns ?? 0
            };
            ReportModelConverter.ConvertDataRegion(converted, tablix);
            ReportModelConverter.ConvertReportItem(converted, tablix);
            // Sorting is appended to the collection the new tablix already owns rather than
            // assigned.
            converted.Sorting.AddRange(ReportModelConverter.ConvertSorting(tablix.SortExpressions));
            ConvertHierarchy(converted.TablixRowHierarchy, tablix.RowHierarchy);
            ConvertHierarchy(converted.TablixColumnHierarchy, tablix.ColumnHierarchy);
            // Without a corner in the design model, TablixCorner is left as the model creates it.
            // Null corner cells become corner cells with null contents.
            if (tablix.Corner != null)
            {
                var corner = new TablixCorner();
                var cells = tablix.Corner.Select(row =>
                {
                    var cornerRow = new TablixCornerRow();
                    cornerRow.TablixCornerCell.AddRange(row.Select(cell => new TablixCornerCell
                    {
                        CellContents = cell != null
                                           ? CreateCellContents(cell.Item, cell.RowSpan, cell.ColSpan)
                                           : null
                    }));
                    return cornerRow;
                }).ToArray();
                corner.TablixCornerRows.AddRange(cells);
                converted.TablixCorner = corner;
            }
            // A null column list adds no columns.
            converted.TablixBody.TablixColumns.AddRange((tablix.Body.Columns ?? Enumerable.Empty<Length>()).Select(x => new TablixColumn
                                                        {
                                                            Width = x
                                                        }).ToArray());
            converted.TablixBody.TablixRows.AddRange(tablix.Body.Rows.Select(row =>
            {
                var tablixRow = new PageReportModel.TablixRow
                {
                    Height = row.Height ?? (Length)"0.25in"
                };
                tablixRow.TablixCells.AddRange(row.Cells.Select(cell => ConvertCell(cell)));
                return tablixRow;
            }).ToArray());
            return converted;
        }

        private static void ConvertHierarchy(PageReportModel.TablixHierarchy hierarchy, TablixHierarchy converted)
        {
            // Top-level members start at level 0. The hierarchy's LevelSizes are the table that
            // each header's level count is measured against.
            hierarchy.TablixMembers.AddRange(converted.Members.Select(member => ConvertHierarchyMember(member, 0, converted.LevelSizes)).ToArray());
        }

        private static PageReportModel.TablixMember ConvertHierarchyMember(TablixMember member, int level, Length[] levelSizes)
        {
            var levelCount = member.Header == null ? 0 : member.Header.LevelCount.GetValueOrDefault(1);
            var result = new PageReportModel.TablixMember
            {
                Grouping = ReportModelConverter.ConvertGrouping(member.Group),
                Visibility = member.Visibility ?? new Visibility(),
                KeepWithGroup = member.KeepWithGroup ?? ChartDefaults.KeepWithGroup,
                DataElementName = member.DataElementName ?? string.Empty,
                DataElementOutput = member.DataElementOutput ?? ChartDefaults.DataElementOutput,
                RepeatOnNewPage = member.RepeatOnNewPage ?? false,
                KeepTogether = member.KeepTogether ?? false
            };
            // Header size is the sum of the level sizes it covers, starting at this member's
            // level. With [1in, 0.5in], level 0 and LevelCount 2 it is 1.5in; LevelCount 1 gives
            // 1in; a header with LevelCount 0 gets Length.Zero.
            result.TablixHeader = member.Header == null
                                      ? null
                                      : new PageReportModel.TablixHeader
                                      {
                                          Size = levelCount > 1
                                                     ? Enumerable.Range(0, levelCount).Select(l => levelSizes[level + l])
                                                                 .Sum()
                                                     : levelCount == 1 ? levelSizes[level] : Length.Zero,
                                          CellContents = CreateCellContents(member.Header.Item),
                                          Parent = result
                                      };
            result.Sorting.AddRange((member.SortExpressions ?? Enumerable.Empty<SortExpression>()).Select(x => new SortBy
                                    {
                                        Direction = x.Direction ?? ChartDefaults.SortByDirection,
                                        SortExpression = x.Value ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString
                                    }).ToArray());
            // Children start at the level just past the levels this header covers. With no header
            // they start at the same level.
            if (member.Children != null)
                result.TablixMembers.AddRange(member.Children.Select(x => ConvertHierarchyMember(x, level + levelCount, levelSizes)).ToArray());
            return result;
        }

        /// <summary>
        /// item must not be null, because its Parent is set to the new contents. Missing spans
        /// default to 1.
        /// </summary>
        private static CellContents CreateCellContents(ReportItem item, int? rowSpan = default, int? colSpan = default)
        {
            var result = new CellContents
            {
                ReportItem = item,
                RowSpan = rowSpan ?? 1,
                ColSpan = colSpan ?? 1
            };
            result.ReportItem.Parent = result;
            return result;
        }

        private static PageReportModel.TablixCell ConvertCell(TablixCell cell)
        {
            // A null design cell still yields a model cell, with null contents and the default
            // MergePolicy, so each row keeps its cell count.
            return new PageReportModel.TablixCell
            {
                CellContents = cell != null ? CreateCellContents(cell.Item, cell.RowSpan, cell.ColSpan) : null,
                AutoMergeMode = cell?.AutoMergeMode ?? default(MergePolicy)
            };
        }
    }
}
