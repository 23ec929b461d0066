using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TablixHelpers
    {
        public static bool IsStatic(TablixMember a) => a.Grouping == null;

        public static bool IsHeader(TablixMember a) => a.Grouping != null;

        /// <summary>
		/// Gets a collection of total group members by the specified grouping level.
		/// </summary>
		/// <param name="members">A target collection of tablix grouping members.</param>
		/// <param name="level">The level of the needed members.</param>
		/// <param name="includeSublevels">true to get groups by all the sublevels; false to get groups by the specified level only.</param>
		/// <returns>A collection of total groups with the specified level.</returns>
		public static IEnumerable<TablixMember> GetGroupingTotals(IEnumerable<TablixMember> members, int level, bool includeSublevels = false)
        {
            // Totals are members with no Grouping. Their level is that of the enclosing group,
            // because GetHeaders only adds one to the level below a grouped member.
            return GetHeaders(members, 1, includeSublevels, (a, b) => IsStatic(a) && (includeSublevels ? b >= level : b == level));
        }

        /// <summary>
		/// Gets a collection of group header members by the specified grouping level.
		/// </summary>
		/// <param name="members">A target collection of tablix grouping members.</param>
		/// <param name="level">The level of the needed members.</param>
		/// <param name="includeSublevels">true to get groups by all the sublevels; false to get groups by the specified level only.</param>
		/// <returns>A collection of headered groups with the specified level.</returns>
		public static IEnumerable<TablixMember> GetGroupingHeaders(IEnumerable<TablixMember> members, int level, bool includeSublevels = false)
        {
            return GetHeaders(members, 1, includeSublevels, (a, b) => IsHeader(a) && (includeSublevels ? b >= level : b == level));
        }

        /// <summary>
		/// Gets all the report body (or data area) items limited by the specified grouping level of tablix.
		/// </summary>
		/// <param name="rows">A rows collection of the tablix, body of which the function needs to find.</param>
		/// <param name="members">A target collection of tablix body members.</param>
		/// <param name="groupLevel">The grouping level of the returning items.</param>
		/// <param name="includeSublevels">true to get items in all sublevels of the specified grouping level; false to get items of the specified grouping level only.</param>
		/// <param name="takeColumns">true to get items by the grouping columns only; false to get items by the grouping rows only.</param>
		/// <returns>An enumerable collection of items nested in the tablix data area limited by the specified grouping level.</returns>
		public static IEnumerable<ReportItem> GetBodyCells(IEnumerable<TablixRow> rows, IEnumerable<TablixMember> members, int groupLevel, bool includeSublevels, bool takeColumns)
        {
            int level = groupLevel;
            var bodyMembers = members.ToArray();
            do
            {
                // On later passes, the total members at the new level decide whether the loop goes
                // on. When no totals exist at that level, the loop ends.
                if (includeSublevels && level > groupLevel)
                    members = TablixHelpers.GetGroupingTotals(bodyMembers, level).ToArray();

                var range = TablixHelpers.GetBodyRangeByLevel(bodyMembers, level);
                // A level without a data range is skipped. Without includeSublevels, the do-while
                // still runs only once, so nothing is returned.
                if (range.Index < 0 || range.Count == 0)
                {
                    level++;
                    continue;
                }

                var cells = takeColumns ? GetColumnCells(rows, range) : GetRowCells(rows, range);
                foreach (var cell in cells)
                {
                    // Empty cells and cells without a report item are skipped, not returned as
                    // nulls.
                    if (cell?.CellContents?.ReportItem == null)
                        continue;

                    yield return cell.CellContents.ReportItem;
                }

                level++;
            }
            while (includeSublevels && members.Any());
        }

        /// <summary>
		/// Gets a collection of tablix headers (row, column or corner) by the specified level.
		/// </summary>
		/// <param name="members">A member collection of a tablix column, row or corner.</param>
		/// <param name="level">A level of the needed headers.</param>
		/// <param name="includeSublevels">true to get tablix headers by all the sublevels; false to get tablix headers by the specified level only.</param>
		/// <param name="filter">An additional filter of the needed tablix headers.</param>
		/// <returns>A collection of tablix headers with the specified level.</returns>
		private static IEnumerable<TablixMember> GetHeaders(IEnumerable<TablixMember> members, int level, bool includeSublevels, Func<TablixMember, int, bool> filter)
        {
            if (members == null)
                yield break;

            foreach (var member in members)
            {
                var header = member;
                // A null filter accepts every member that has a TablixHeader. Members without a
                // header are never yielded, but their children are still searched.
                if (header.TablixHeader != null && (filter?.Invoke(header, level) ?? true))
                    yield return header;

                // Recursion happens whenever there are children, so includeSublevels does not
                // limit the depth here. The level test lives only in the filter.
                if (includeSublevels || header.TablixMembers.Count > 0)
                {
                    // Only grouped members push their children one level deeper, so a static
                    // member's children are counted on the same level as the member itself.
                    foreach (var item in GetHeaders(header.TablixMembers, header.Grouping == null ? level : level + 1, includeSublevels, filter))
                        yield return item;
                }
            }
        }

        /// <summary>
		/// Gets a collection of tablix cells in the specified columns range for each specified row.
		/// </summary>
		/// <param name="rows">A tablix rows collection.</param>
		/// <param name="range">A columns range of cells you need to get.</param>
		/// <returns>A collection of tablix cells in the specified range in all rows.</returns>
		private static IEnumerable<TablixCell> GetColumnCells(IEnumerable<TablixRow> rows, CellRange2 range)
        {
            return rows.SelectMany(a => a.TablixCells.Skip(range.Index).Take(range.Count)) ?? Array.Empty<TablixCell>();
        }

        /// <summary>
		/// Gets a collection of tablix cells in the specified rows range.
		/// </summary>
		/// <param name="rows">A tablix rows collection.</param>
		/// <param name="range">A rows range of cells you need to get.</param>
		/// <returns>A collection of tablix cells in the specified row range.</returns>
		private static IEnumerable<TablixCell> GetRowCells(IEnumerable<TablixRow> rows, CellRange2 range)
        {
            return rows.Skip(range.Index).Take(range.Count).SelectMany(a => a.TablixCells) ?? Array.Empty<TablixCell>();
        }

        /// <summary>
		/// Gets a range of columns or rows of the tablix data area by the specified group level.
		/// </summary>
		/// <param name="members">A member collection of the tablix corner.</param>
		/// <param name="groupLevel">The grouping level of the bottom cells.</param>
		/// <returns>A pair of indexes, first sets the first column or row index and second sets the bottom column or row index.</returns>
		private static CellRange2 GetBodyRangeByLevel(IEnumerable<TablixMember> members, int groupLevel)
        {
            // GoToLevel gives the sibling collection at the level plus the count of headered
            // static members above it. The index is -1 when the path passes through a group
            // without a header.
            var goTo = GoToLevel(members, groupLevel, out int index);
            if (goTo == null)
                return CellRange2.Empty;

            int headCount = 0;
            foreach (var member in goTo)
            {
                if (!IsStatic(member))
                {
                    // Only grouped members that come before the first headered static member move
                    // the start index. Each one moves it by the number of leaf rows or columns it
                    // spans.
                    if (headCount == 0)
                    {
                        var groupCnt = GetGroupSize(member.TablixMembers);
                        if (index >= 0)
                            index += groupCnt;
                    }
                }
                else if (member.TablixHeader != null)
                    headCount++;
            }

            // Example: one group spanning 2 leaves, followed by 3 headered static members, with a
            // start index of 0, gives range (2, 3).
            return new CellRange2(index, headCount);
        }

        /// <summary>
		/// Gets the size of group according to the specified collection of grouping members.
		/// </summary>
		/// <param name="members">A collection of tablix grouping member of specific level and axis (column or row).</param>
		/// <returns>A size of the specified grouping collection.</returns>
		private static int GetGroupSize(IEnumerable<TablixMember> members)
        {
            // Static members count as one leaf each. Grouped members count the leaves nested
            // beneath them.
            int cnt = 0;
            foreach (var member in members)
                cnt += IsStatic(member) ? 1 : GetGroupSize(member.TablixMembers);

            // A group with no members still takes up one row or column, so the result is at least
            // 1.
            return Math.Max(1, cnt);
        }

        /// <summary>
		/// Goes to the specified grouping level while counting indexes of the deepest level.
		/// </summary>
		/// <param name="members">A base collection of grouping members.</param>
		/// <param name="level">The desired level of grouping needs to find.</param>
		/// <param name="index">An index of the leaf grouping level.</param>
		/// <param name="current">A current grouping level to count.</param>
		/// <param name="indexer">The index of the most nested grouping collection in the upper level.</param>
		/// <returns>A collection of grouping members of specified level.</returns>
		private static IEnumerable<TablixMember> GoToLevel(IEnumerable<TablixMember> members, int level, out int index, int current = 1, int indexer = -1)
        {
            foreach (var member in members)
            {
                // Checked against the first member. At the target level, the whole sibling
                // collection is returned.
                if (current == level)
                {
                    index = indexer + 1;
                    return members;
                }

                // Descends into the first grouped member only. Later siblings at this level are
                // not visited.
                if (!IsStatic(member))
                {
                    var goTo = GoToLevel(member.TablixMembers, level, out index, current + 1, indexer);
                    if (member.TablixHeader == null)
                        index = -1;

                    return goTo;
                }

                if (member.TablixHeader != null)
                    indexer++;
            }

            // When the target level is not reached, the index is -1, and GetBodyRangeByLevel then
            // reports an empty range.
            index = -1;
            return members;
        }

        private struct CellRange2
        {
            public int Index;
            public int Count;
            public CellRange2(int index, int count)
            {
                Index = index;
                Count = count;
            }
            /// <summary>
            /// Index -1 with Count 0 marks a range with no cells, and GetBodyCells skips it.
            /// </summary>
            public static CellRange2 Empty = new CellRange2(-1, 0);
        }
    }
}
