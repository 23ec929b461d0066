using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class TablixMemberExtensions2
    {
        public static ReportItem GetReportItem(this TablixMember memberDef)
        {
            return memberDef?.TablixHeader?.CellContents?.ReportItem;
        }

        /// <summary>
        /// Returns true if parent expression is not empty
        /// </summary>
        /// <param name="tablixMember">Tablix member member definition</param>
        /// <returns>True if parent expression is not empty</returns>
        public static bool IsRecursiveHierarchy(this TablixMember tablixMember)
        {
            var parentExpression = tablixMember?.Grouping?.Parent;
            // Treats a present but empty Parent expression as non-recursive.
            return parentExpression != null && !parentExpression.IsEmptyString;
        }

        /// <summary>
        /// The Toggle item refers to itself.
        /// </summary>
        /// <param name="tablixMember">Tablix member</param>
        /// <returns>True if toggle item cell refers to itself</returns>
        public static bool IsSelfToggled(this TablixMember tablixMember)
        {
            if (tablixMember == null)
                return false;

            // A missing toggle item becomes an empty name, so a member with neither toggle item
            // nor named report item counts as self-toggled.
            var toggleItemName = tablixMember.Visibility?.ToggleItem ?? string.Empty;
            var memberReportItem = GetReportItem(tablixMember);
            var tag = memberReportItem?.Name ?? string.Empty;
            return string.Equals(toggleItemName, tag, System.StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
