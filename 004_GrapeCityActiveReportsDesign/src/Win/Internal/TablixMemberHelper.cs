using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TablixMemberHelper
	{
		public static bool IsStatic(TablixMember member) => member.Grouping == null;
		public static bool IsHeader(TablixMember member) => member.Grouping != null;

		/// <summary>
		/// Gets grouping total members with calculated data.
		/// </summary>
		/// <param name="members">List of <see cref="TablixMember"/> items.</param>
		/// <param name="level">Expected grouping level.</param>
		/// <param name="includeSublevels">Value indicating whether to include subgroups header.</param>
		/// <returns>List of headers.</returns>
		public static IEnumerable<TablixMember> GetGroupingTotals(IEnumerable<TablixMember> members, int level, bool includeSublevels = false)
		{
			// Totals are static members with a header; grouping levels start at 1 at the top of
			// the tree.
			foreach (var member in GetHeaders(members, 1, includeSublevels, (member, groupingLevel) => IsStatic(member) && (includeSublevels ? groupingLevel >= level : groupingLevel == level)))
				yield return member;
		}

		/// <summary>
		/// Gets grouping headers with calculated data.
		/// </summary>
		/// <param name="members">List of <see cref="TablixMember"/> items.</param>
		/// <param name="level">Expected grouping level.</param>
		/// <param name="includeSublevels">Value indicating whether to include subgroups header.</param>
		/// <returns>List of headers.</returns>
		public static IEnumerable<TablixMember> GetGroupingHeaders(IEnumerable<TablixMember> members, int level, bool includeSublevels = false)
		{
			foreach (var member in GetHeaders(members, 1, includeSublevels, (member, groupingLevel) => IsHeader(member) && (includeSublevels ? groupingLevel >= level : groupingLevel == level)))
				yield return member;
		}

		/// <summary>
		/// Gets report items of the body cells.
		/// </summary>
		/// <param name="rows">List of <see cref="TablixRow"/> items.</param>
		/// <param name="members">List of <see cref="TablixMember"/> items.</param>
		/// <param name="groupLevel">Level of <see cref="TablixMember"/>.</param>
		/// <param name="includeSublevels">Value indicating whether to include subgroups headers.</param>
		/// <param name="takeColumns">Value indicating whether to take column cells instead of row cells.</param>
		/// <returns>List of report items.</returns>
		public static IEnumerable<ReportItem> GetBodyCells(IEnumerable<TablixRow> rows, IEnumerable<TablixMember> members, int groupLevel, bool includeSublevels, bool takeColumns)
		{
			var level = groupLevel;
			var membersArray = members.ToArray();
			do
			{
				// At deeper levels, the loop goes on only while that level still has total
				// members.
				if (includeSublevels && level > groupLevel)
				{
					// Only the loop condition reads members; the range below is always computed
					// from the full member tree in membersArray.
					members = GetGroupingTotals(membersArray, level).ToArray();
				}
				var range = GetBodyRangeByLevel(membersArray, level);
				// A level with no body range is skipped rather than ending the walk, so a deeper
				// level can still add cells.
				if (range.Index < 0 || range.Count == 0)
				{
					level++;
					continue;
				}
				var cells = takeColumns ? GetColumnCells(rows, range) : GetRowCells(rows, range);
				foreach (var cell in cells)
				{
					if (cell?.CellContents?.ReportItem is ReportItem item)
						yield return item;
				}
				level++;
			}
			while (includeSublevels && members.Any());
		}

		private static IEnumerable<TablixCell> GetColumnCells(IEnumerable<TablixRow> rows, CellRange2 range)
			=> rows.SelectMany(r => r.TablixCells.Skip(range.Index).Take(range.Count)) ?? Array.Empty<TablixCell>();

		private static IEnumerable<TablixCell> GetRowCells(IEnumerable<TablixRow> rows, CellRange2 range)
			=> rows.Skip(range.Index).Take(range.Count).SelectMany(r => r.TablixCells) ?? Array.Empty<TablixCell>();

		private static IEnumerable<TablixMember> GetHeaders(IEnumerable<TablixMember> members, int level, bool includeSublevels, Func<TablixMember, int, bool> filter)
		{
			if (members == null)
				yield break;
			foreach (var member in members)
			{
				// A null filter accepts every member with a header.
				if (member.TablixHeader != null && (filter?.Invoke(member, level) ?? true))
					yield return member;

				if (!includeSublevels && member.TablixMembers.Count <= 0)
					continue;

				// Only grouped members raise the level, so static wrappers keep their children at
				// the same grouping level.
				foreach (var m in GetHeaders(member.TablixMembers, member.Grouping == null ? level : level + 1, includeSublevels, filter))
					yield return m;
			}
		}

		private struct CellRange2
		{
			public int Index;
			public int Count;
			public CellRange2(int Index, int Count)
			{
				this.Index = Index;
				this.Count = Count;
			}

			public static CellRange2 Empty = new CellRange2(-1, 0);
		}

		private static CellRange2 GetBodyRangeByLevel(IEnumerable<TablixMember> members, int targetLevel)
		{
			members = GoToLevel(members, targetLevel, out var row);
			if (members == null)
				return CellRange2.Empty;

			int take = 0;
			foreach (var member in members)
			{
				// Grouped members before the first static header shift the start row by the number
				// of body rows or columns each one spans.
				if (!IsStatic(member) && take == 0)
				{
					var size = GetGroupSize(member.TablixMembers);
					if (row >= 0)
						row += size;
					continue;
				}
				if (IsStatic(member) && member.TablixHeader != null)
				{
					take++;
				}
			}
			return new CellRange2(row, take);
		}

		private static int GetGroupSize(IEnumerable<TablixMember> members)
		{
			int size = 0;
			foreach (var member in members)
			{
				size += IsStatic(member)
					? 1
					: GetGroupSize(member.TablixMembers);
			}
			// A group whose children are all empty still spans one cell, so the offset grows by at
			// least 1 for each group.
			return Math.Max(1, size);
		}

		private static IEnumerable<TablixMember> GoToLevel(IEnumerable<TablixMember> members, int targetLevel, out int index, int currentLevel = 1, int lastIndex = -1)
		{
			foreach (var member in members)
			{
				if (currentLevel == targetLevel)
				{
					index = lastIndex + 1;
					return members;
				}
				if (!IsStatic(member))
				{
					var m = GoToLevel(member.TablixMembers, targetLevel, out index, currentLevel + 1, lastIndex);
					// A grouped member without a header discards the index found below it, so the
					// body range for that level becomes empty.
					if (member.TablixHeader == null)
						index = -1;
					return m;
				}
				if (member.TablixHeader == null)
					continue;
				lastIndex++;
			}
			// With no members at this level, the index is -1 and the caller gets an empty range.
			index = -1;
			return members;
		}
	}
}
