/*
 * Turns a tablix hierarchy definition into layout info. The distinct header edges become a list of
 * slot sizes. Each member gets the number of slots its header covers, its starting slot and a
 * filter flag, and each slot gets a visibility flag. Create runs these steps in order because
 * member spans need the slot sizes and visibility needs the spans.
 */
#nullable enable
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TablixHierarchyBuilder
	{
		public static TablixLayoutInfo Create(TablixHierarchy hierarchyDef, IExpressionEvaluatorService dataScope)
		{
			var offsets = GetOffsets(hierarchyDef.TablixMembers);
			var memberInfos = BuildMemberInfos(hierarchyDef.TablixMembers, offsets);
			var hiddenInfo = BuildVisibility(hierarchyDef.TablixMembers, offsets.Length, dataScope, memberInfos);

			return new TablixLayoutInfo(offsets, hiddenInfo, memberInfos);
		}

		private static bool[] BuildVisibility(IEnumerable<TablixMember> members, int offsetLength, IExpressionEvaluatorService dataScopeInternal,
			Dictionary<TablixMember, TablixMemberInfo> memberSpans)
		{
			// One flag per slot, starting false, so a slot that no member starts at stays false.
			var collection = new bool[offsetLength];
			FillVisibility(members, 0, collection, dataScopeInternal, memberSpans);
			return collection;
		}

		/// <summary>
		/// Siblings write to the same slot, so the last sibling processed decides it. A slot is
		/// marked visible unless the header's Hidden expression evaluates true, and a null
		/// evaluator leaves it visible. Indexes past the end are skipped, and children start right
		/// after the parent's span.
		/// </summary>
		private static void FillVisibility(IEnumerable<TablixMember> children, int index, bool[] booleans,
			IExpressionEvaluatorService? evalService, Dictionary<TablixMember, TablixMemberInfo> memberSpans)
		{
			foreach (var child in children)
			{
				var isHidden = child.TablixHeader?.Visibility is not null &&
				   evalService?.Evaluate(child.TablixHeader.Visibility.Hidden, false) == true;
				if (index < booleans.Length)
					booleans[index] = !isHidden;
				var span = memberSpans[child].Span;
				if (child.TablixMembers.Count > 0)
				{
					var newIndex = index + span;
					FillVisibility(child.TablixMembers, newIndex, booleans, evalService, memberSpans);
				}
			}
		}

		private static Dictionary<TablixMember, TablixMemberInfo> BuildMemberInfos(IEnumerable<TablixMember> children, Length[] offsetsArray)
		{
			var result = new Dictionary<TablixMember, TablixMemberInfo>();
			FillMemberInfos(children, offsetsArray, 0, result);
			return result;
		}

		/// <summary>
		/// ExtraTotalSize takes precedence over the header size. Children are filled first so their
		/// HasFilters entries exist when the parent reads them; a member has filters when it has
		/// children and each child either has a grouping with filters or has filters itself.
		/// </summary>
		private static void FillMemberInfos(IEnumerable<TablixMember> children, Length[] offsets, int index, Dictionary<TablixMember, TablixMemberInfo> memberSpans)
		{
			foreach (var child in children)
			{
				var headerSize = child.ExtraTotalSize ?? child.TablixHeader?.Size ?? Length.Zero;
				var span = ComputeSpan(offsets, index, headerSize, offsets.Length + 1);

				if (child.TablixMembers.Count > 0)
				{
					var newIndex = index + span;
					FillMemberInfos(child.TablixMembers, offsets, newIndex, memberSpans);
				}

				var hasFilters = child.TablixMembers.Any() && child.TablixMembers.All(m => m.Grouping is not null && m.Grouping.Filters.Any()
					|| memberSpans[m].HasFilters);

				var info = new TablixMemberInfo(span, index, hasFilters);
				memberSpans[child] = info;
			}
		}

		/// <summary>
		/// Counts the slots from start whose sizes are subtracted from headerSize while the
		/// remainder, in twips, exceeds maxSpan and slots remain. With slots [1440, 720] twips and
		/// maxSpan 3, a 1440-twip header spans 1 slot, a 2160-twip header spans 2, and a zero
		/// header spans 0.
		/// </summary>
		private static int ComputeSpan(Length[] offsets, int start, Length headerSize, int maxSpan)
		{
			int span = 0;
			for (Length prev = headerSize; prev.ToTwips() > maxSpan && start + span < offsets.Length; prev -= offsets[start + span], span++) { }
			return span;
		}

		/// <summary>
		/// Header edge positions are collected, sorted and converted to differences between
		/// neighbours, and differences of 1 twip or less are dropped. Nested headers of 1440 and
		/// 720 twips give edges 1440 and 2160, hence slots [1440, 720].
		/// </summary>
		internal static Length[] GetOffsets(IEnumerable<TablixMember> members)
		{
			var offsets = new HashSet<Length>();
			CollectOffsets(members, Length.Zero, offsets);
			var offsetsArray = offsets.OrderBy(offset => offset).ToArray();
			return offsetsArray.Select((a, i) => i > 0 ? a - offsetsArray[i - 1] : a)
				.Where(a => a.ToTwips() > 1f).ToArray();
		}

		/// <summary>
		/// Extra total members add no edges; a header with zero or negative size leaves its
		/// children starting at the parent's edge.
		/// </summary>
		private static void CollectOffsets(IEnumerable<TablixMember> children, Length prev, HashSet<Length> offsets)
		{
			foreach (var child in children.Where(c => !c.IsExtraTotal))
			{
				var current = prev;
				if (child.TablixHeader is not null)
				{
					var locSize = child.TablixHeader.Size;
					if (locSize > Length.Zero)
					{
						current = prev + locSize;
						offsets.Add(prev + locSize);
					}
				}

				if (child.TablixMembers.Count > 0)
					CollectOffsets(child.TablixMembers, current, offsets);
			}
		}
	}
}
