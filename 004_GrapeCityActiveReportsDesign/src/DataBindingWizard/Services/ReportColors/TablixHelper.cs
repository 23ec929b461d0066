/*
 * Finds tablix members and body cells by grouping level for report color handling. Levels start at
 * 1 and rise by one under each grouped member, while static members keep their parent's level.
 * GetGroupingHeaders and GetGroupingTotals walk the member tree through GetHeaders. GetBodyCells
 * uses GoToLevel and GetBodyRangeByLevel to turn a level into a row or column slice of the body
 * cells.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal static class TablixHelper
	{
		/// <summary>
		/// Start and length of a slice of body rows or columns; Empty, with index -1, means no
		/// slice.
		/// </summary>
		private struct Range
		{
			public int Index;
			public int Count;
			public static Range Empty = new Range(-1, 0);
			public Range(int Index, int Count)
			{
				this.Index = Index;
				this.Count = Count;
			}
		}

		public static bool IsStatic(TablixMember member) => member.Grouping == null;

		/// <summary>
		/// A header here means a grouped member, the opposite of IsStatic.
		/// </summary>
		public static bool IsHeader(TablixMember member) => member.Grouping != null;

		public static IEnumerable<TablixMember> GetGroupingTotals(IEnumerable<TablixMember> members, int level, bool includeSublevels = false)
		{
			var totals = GetHeaders(
				members,
				1,
				includeSublevels,
				(member, groupingLevel) =>
					IsStatic(member) && (includeSublevels ? groupingLevel >= level : groupingLevel == level));

			foreach (var total in totals)
				yield return total;
		}

		public static IEnumerable<TablixMember> GetGroupingHeaders(IEnumerable<TablixMember> members, int level, bool includeSublevels = false)
		{
			var headers = GetHeaders(
				members,
				1,
				includeSublevels,
				(member, groupingLevel) =>
					IsHeader(member) && (includeSublevels ? groupingLevel >= level : groupingLevel == level));

			foreach (var header in headers)
				yield return header;
		}

		public static IEnumerable<ReportItem> GetBodyCells(
			IEnumerable<TablixRow> rows,
			IEnumerable<TablixMember> members,
			int groupLevel,
			bool includeSublevels,
			bool takeColumns)
		{
			// Walks level by level from groupLevel. With includeSublevels, each deeper pass
			// recomputes the totals at that level, and the loop stops after a level that has no
			// totals. Without includeSublevels there is a single pass.
			int currentLevel = groupLevel;
			var rootMembers = members.ToArray();

			do
			{
				if (includeSublevels && currentLevel > groupLevel)
					members = GetGroupingTotals(rootMembers, currentLevel).ToArray();

				var range = GetBodyRangeByLevel(rootMembers, currentLevel);
				if (range.Index < 0 || range.Count == 0)
				{
					currentLevel++;
					continue;
				}

				// takeColumns slices the cells inside each row; otherwise whole rows are taken.
				var cells = takeColumns ? GetColumnCells(rows, range) : GetRowCells(rows, range);
				foreach (var cell in cells)
					if (cell?.CellContents?.ReportItem != null)
						yield return cell.CellContents.ReportItem;

				currentLevel++;
			}
			while (includeSublevels && members.Any());
		}

		private static IEnumerable<TablixMember> GetHeaders(
				IEnumerable<TablixMember> members,
				int level,
				bool includeSublevels,
				Func<TablixMember, int, bool> filter)
		{
			if (members == null)
				yield break;

			foreach (var member in members)
			{
				// A null filter accepts every member that has a header.
				if (member.TablixHeader != null && (filter?.Invoke(member, level) ?? true))
					yield return member;

				if (includeSublevels || member.TablixMembers.Count > 0)
				{
					// Children of a grouped member are one level deeper, while children of a
					// static member keep this level.
					foreach (var resultMember in GetHeaders(member.TablixMembers, member.Grouping == null ? level : level + 1, includeSublevels, filter))
						yield return resultMember;
				}
			}
		}

		private static IEnumerable<TablixCell> GetColumnCells(IEnumerable<TablixRow> rows, Range range)
		{
			return rows.SelectMany(r => r.TablixCells.Skip(range.Index).Take(range.Count)) ?? Array.Empty<TablixCell>();
		}

		private static IEnumerable<TablixCell> GetRowCells(IEnumerable<TablixRow> rows, Range range)
		{
			return rows.Skip(range.Index).Take(range.Count).SelectMany(r => r.TablixCells) ?? Array.Empty<TablixCell>();
		}

		private static Range GetBodyRangeByLevel(IEnumerable<TablixMember> members, int targetLevel)
		{
			members = GoToLevel(members, targetLevel, out var index);
			if (members == null)
				return Range.Empty;

			int startCount = 0;
			foreach (var member in members)
			{
				// Grouped members before the first headed static member push the start past their
				// cells. For example, members [a group with static children A and B, a static
				// Total with a header] at level 1 give index 0+2 and count 1, so Range(2, 1)
				// covers the Total cells.
				if (!IsStatic(member) && startCount == 0)
				{
					var memberSize = GetGroupSize(member.TablixMembers);
					if (index >= 0)
						index += memberSize;
				}
				else if (IsStatic(member) && member.TablixHeader != null)
					startCount++;
			}

			return new Range(index, startCount);
		}

		private static int GetGroupSize(IEnumerable<TablixMember> members)
		{
			int size = 0;
			// shouldn't matter if we currently in totals/header
			foreach (var member in members)
				size += IsStatic(member) ? 1 : GetGroupSize(member.TablixMembers);

			// Counts leaves, and an empty group still takes one cell.
			return Math.Max(1, size);
		}
	
		private static IEnumerable<TablixMember> GoToLevel(
			IEnumerable<TablixMember> members,
			int targetLevel,
			out int index,
			int currentLevel = 1,
			int lastIndex = -1)
		{
			// Descends through the first grouped member at each level, counting the headed static
			// members before it. Index is -1 when that grouped member has no header or the level
			// is not reached.
			foreach (var member in members)
			{
				if (currentLevel == targetLevel)
				{
					index = lastIndex + 1;
					return members;
				}

				if (!IsStatic(member))
				{
					var memb = GoToLevel(member.TablixMembers, targetLevel, out index, currentLevel + 1, lastIndex);
					if (member.TablixHeader == null)
						index = -1;

					return memb;
				}

				if (member.TablixHeader != null)
					lastIndex++;
			}

			index = -1;
			return members;
		}
	}
}
