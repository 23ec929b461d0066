/*
 * Decides whether a report data snapshot produced any data by walking its result tree from the
 * root scope. It recurses through the regions of each scope, and a scope's own values count only
 * below a List that has exactly one group.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Internal
{
    static class ReportDataExtensions
    {
        public static bool HasData(this ReportDataSnapshot snapshot)
        {
            return HasData(snapshot.ResultTree.Data, false);
        }
        static bool HasData(GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope scope, bool includeValues = false)
        {
            var checkValue = includeValues;
            return scope.Regions.Any(region => HasData(region, checkValue)) || (checkValue && scope.Values.Length != 0);
        }
        static bool HasData(GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.DataRegion region, bool includeValues)
        {
            switch (region)
            {
                case GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List list:
                    // With exactly one group, that group is searched with its values counted. With
                    // several groups, the mere existence of a group counts as data.
                    if (list.Groups.Count == 1) return HasData(region.Scope, includeValues) || HasData(list.Groups.FirstOrDefault(), true);
                    else return HasData(region.Scope, includeValues) || list.Groups.Count > 0;
                case GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix tablix:
                    // A tablix whose single body row has no cells is treated as empty. Otherwise
                    // any body row counts as data, and region types other than List and Tablix
                    // report no data.
                    if (tablix.Body.Count == 1 && tablix.Body[0].Cells.Length == 0) return false;
                    return tablix.Body != null && tablix.Body.Count > 0;
            }
            return false;
        }
    }
}
