/*
 * Resets a tablix's body rows and column header cells to the standard row height. It then sets the
 * tablix height to that height times the body rows plus the column header levels. A tablix without
 * a body is returned unchanged.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
    internal static class TablixRowSizeNormalizer
    {
        internal static Tablix Normalize(Tablix tablix)
        {
            if (tablix?.TablixBody == null)
                return tablix;

            var defaultHeight = UnitConverter.ConvertToGlobalUnits(Constants.RowHeight);
            foreach (var row in tablix.TablixBody.TablixRows)
                row.Height = defaultHeight;

            NormalizeColumnMemberSizes(tablix.TablixColumnHierarchy?.TablixMembers, defaultHeight);

            var headerRowsCount = GetColumnHeaderLevels(tablix.TablixColumnHierarchy?.TablixMembers);
            tablix.Height = Length.Multiply(defaultHeight, tablix.TablixBody.TablixRows.Count + headerRowsCount);
            return tablix;
        }

        /// <summary>
        /// Walks the column hierarchy recursively, so nested group headers get the same size as
        /// top-level ones.
        /// </summary>
        private static void NormalizeColumnMemberSizes(TablixItems<TablixMember> members, Length size)
        {
            if (members == null)
                return;

            foreach (var member in members)
            {
                if (member.TablixHeader != null)
                    member.TablixHeader.Size = size;
                NormalizeColumnMemberSizes(member.TablixMembers, size);
            }
        }

        /// <summary>
        /// Counts header levels as a depth: a level counts when any member there has a header, plus
        /// the deepest count beneath it. For example, two nested header levels over three body rows
        /// give a height of five default heights.
        /// </summary>
        private static int GetColumnHeaderLevels(TablixItems<TablixMember> members)
        {
            if (members == null)
                return 0;

            if (!members.Any(m => m.TablixHeader != null))
                return 0;

            // The Any check above guarantees at least one member, so Max has an element to
            // evaluate.
            return 1 + members.Max(m => GetColumnHeaderLevels(m.TablixMembers));
        }
    }
}
