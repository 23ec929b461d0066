/*
 * Decides whether a report's data snapshot holds any data by walking its result tree recursively.
 * A scope counts as non-empty through any of its data regions, and each region kind has its own
 * rule, with lists recursing back into scopes.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class DataPresence
    {
        public static bool HasData(this ReportDataSnapshot snapshot)
        {
            return snapshot.ResultTree.Data.HasData();
        }

        /// <summary>
        /// checkValue decides whether a scope's own values also count as data; the root call leaves
        /// it false, so at the top level only regions decide.
        /// </summary>
        private static bool HasData(this DataTree<object>.Scope scope, bool checkValue= false)
        {
            return scope.Regions.Any(c => c.HasData(checkValue))
                || (checkValue && scope.Values.Length > 0);
        }

        private static bool HasData(this DataTree<object>.DataRegion region, bool checkValue)
        {
            switch (region)
            {
                case DataTree<object>.List list:
                    // A list with exactly one group is judged by that group's contents, with
                    // values counted, so a lone empty group is not data; with two or more groups
                    // the list always counts, and with none only its scope decides.
                    return list.Groups.Count == 1
                        ? region.Scope.HasData(checkValue) || list.Groups.FirstOrDefault().HasData(true)
                        : region.Scope.HasData(checkValue) || list.Groups.Count > 0;
                case DataTree<object>.Tablix tablix:

                    // A tablix whose body is a single row with no cells counts as empty; otherwise
                    // any body row counts as data.
                    return (tablix.Body.Count == 1 && tablix.Body[0].Cells.Length == 0)
                        ? false
                        : tablix.Body != null && tablix.Body.Count > 0;
            }
            // Region kinds other than lists and tablixes never count as data.
            return false;
        }
    }
}
