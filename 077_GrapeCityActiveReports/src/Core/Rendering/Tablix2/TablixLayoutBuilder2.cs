/*
 * Derives the band layout of a tablix hierarchy from its header sizes. The cumulative header
 * extents of nested members become distinct boundaries, and those boundaries become a sorted array
 * of band widths. Each member then gets a start index, a span over those bands, and a flag for
 * whether all its children are filtered. Last, a per-band flag array is evaluated from the header
 * visibility expressions. Each step needs the result of the step before it, so Create runs them in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using Border = GrapeCity.ActiveReports.Rendering.Components.Border;
using Corners = GrapeCity.ActiveReports.SectionReportModel.Corners;
using GroupInfo = GrapeCity.ActiveReports.Extensibility.Rendering.Components.GroupInfo;
using ReportItemCollection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportItemCollection;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal static class TablixLayoutBuilder2
    {
        /// <summary>
        /// memberInfos must hold every member that FillVisibility reaches, or the dictionary lookup
        /// there throws.
        /// </summary>
        public static TablixLayoutContext Create(GrapeCity.ActiveReports.PageReportModel.TablixHierarchy hierarchyDef, IExpressionEvaluatorService dataScope)
        {
            var offsets = ComputeOffsets(hierarchyDef.TablixMembers);
            var memberInfos = BuildMemberInfos(hierarchyDef.TablixMembers, offsets);

            var hidden = BuildVisibility(hierarchyDef.TablixMembers, offsets.Length, dataScope, memberInfos);
            return new TablixLayoutContext(offsets, hidden, memberInfos);
        }

        private static bool[] BuildVisibility(IEnumerable<GrapeCity.ActiveReports.PageReportModel.TablixMember> members, int length, IExpressionEvaluatorService dataScope, Dictionary<TablixMember, TablixMemberInfo> memberInfos)
        {
            var result = new bool[length];
            FillVisibility(members, 0, result, dataScope, memberInfos);
            return result;
        }

        private static void FillVisibility(IEnumerable<GrapeCity.ActiveReports.PageReportModel.TablixMember> members, int offset, bool[] hidden, IExpressionEvaluatorService dataScope, Dictionary<TablixMember, TablixMemberInfo> memberInfos)
        {
            foreach (var member in members)
            {
                // A missing header visibility, or a null dataScope, counts as not hidden.
                var isHidden = member.TablixHeader?.Visibility is not null && (dataScope?.Evaluate<bool>(member.TablixHeader.Visibility.Hidden) ?? false);
                if (offset < hidden.Length)
                {
                    // The slot gets true when the header is not hidden. Siblings share one offset,
                    // so a later sibling overwrites an earlier one. Offsets past the end of the
                    // array are skipped, and slots no member reaches stay false.
                    hidden[offset] = !isHidden;
                }
                var span = memberInfos[member].Span;
                if (member.TablixMembers.Count <= 0) continue;
                // Children start after the parent's span. For example, a parent at offset 0
                // spanning 2 bands writes its children at slot 2.
                FillVisibility(member.TablixMembers, offset + span, hidden, dataScope, memberInfos);
            }
         }

        private static Dictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, TablixMemberInfo> BuildMemberInfos(IEnumerable<TablixMember> members, Length[] offsets)
        {
            var result = new Dictionary<TablixMember, TablixMemberInfo>();
            FillMemberInfos(members, offsets, 0, result);
            return result;
        }

        private static void FillMemberInfos(IEnumerable<TablixMember> members, Length[] offsets, int index, Dictionary<TablixMember, TablixMemberInfo> memberInfos)
        {
            foreach (var member in members)
            {
                var size = member.ExtraTotalSize ?? member.TablixHeader?.Size ?? Length.Zero;
                var count = CountSpan(offsets, index, size, offsets.Length + 1);
                if (member.TablixMembers.Count > 0)
                {
                    // Children are filled first, starting right after this member's span, because
                    // hasFilters below reads their infos from the dictionary.
                    FillMemberInfos(member.TablixMembers, offsets, index + count, memberInfos);
                }

                // True only when the member has children and every child either has a grouping
                // with at least one filter or is itself flagged. Leaves are always false.
                var hasFilters = member.TablixMembers.Any() && member.TablixMembers.All(a => a.Grouping is not null && a.Grouping.Filters.Any() || memberInfos[a].HasFilters);
                var memberInfo = new TablixMemberInfo(count, index, hasFilters);
                memberInfos[member] = memberInfo;
            }
        }

        private static int CountSpan(Length[] offsets, int index, Length size, int length)
        {
            var count = 0;
            // Consumes band widths from index while the remaining size in twips exceeds the
            // threshold, which the caller passes as the band count plus one. Example: bands of
            // 1440 and 720 twips, size 2160, threshold 3. The size drops to 720 after one band and
            // 0 after two, so the span is 2. The loop also stops at the end of the array.
            for (var total = size; total.ToTwips() > length && index + count < offsets.Length; total -= offsets[index + count], count++) {}

            return count;
        }

        internal static Length[] ComputeOffsets(IEnumerable<GrapeCity.ActiveReports.PageReportModel.TablixMember> members)
        {
            var offsets = new HashSet<Length>();
            CollectOffsets(members, Length.Zero, offsets);
            var sortedOffsets = offsets.OrderBy(a => a).ToArray();
            // Turns sorted boundaries into band widths, with duplicates already merged by the set.
            // For example, boundaries of 1in and 1.5in give widths of 1in and 0.5in. Widths of one
            // twip or less are dropped.
            return sortedOffsets.Select((size, index) => index > 0 ? size - sortedOffsets[index - 1] : size).Where(a => a.ToTwips() > 1).ToArray();
        }

        private static void CollectOffsets(IEnumerable<GrapeCity.ActiveReports.PageReportModel.TablixMember> members, GrapeCity.ActiveReports.PageReportModel.Length offset, HashSet<GrapeCity.ActiveReports.PageReportModel.Length> offsets)
        {
            // Extra-total members add no boundaries, so they only span bands created by other
            // members.
            foreach (var member in members.Where(a => !a.IsExtraTotal))
            {
                var tmpOffset = offset;
                if (member.TablixHeader != null)
                {
                    var size = member.TablixHeader.Size;
                    // A header of zero or negative size adds no boundary and passes the parent's
                    // offset to its children unchanged.
                    if (size > GrapeCity.ActiveReports.PageReportModel.Length.Zero)
                    {
                        tmpOffset = offset + size;
                        offsets.Add(offset + size);
                    }
                }
                if (member.TablixMembers.Count <= 0) continue;
                CollectOffsets(member.TablixMembers, tmpOffset, offsets);
            }
        }
    }
}
