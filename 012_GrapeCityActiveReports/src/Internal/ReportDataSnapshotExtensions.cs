/*
 * Decides whether a report data snapshot holds any data by walking the data regions of the result
 * tree from its root scope; values at the root alone do not count.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Internal
{
  internal static class ReportDataSnapshotExtensions
  {
    public static bool HasData(this ReportDataSnapshot data)
      => HasData(((DataTree<object>.Snapshot)data.ResultTree).Data);

    private static bool HasData(DataTree<object>.Scope data, bool checkValue = false)
      => data.Regions.Any((x) => HasData(x, checkValue))
          || checkValue && data.Values.Length > 0;

    private static bool HasData(DataTree<object>.DataRegion x, bool checkValue)
    {
      // A list with exactly one group counts only if that group's scope has values or nested data,
      // while a list with two or more groups always counts.
      if (x is DataTree<object>.List list)
      {
        if (list.Groups.Count == 1)
        {
          return HasData(x.Scope, checkValue) || HasData(list.Groups.FirstOrDefault(), checkValue: true);
        }

        return HasData(x.Scope, checkValue) || list.Groups.Count > 0;
      }

      if (x is DataTree<object>.Tablix tablix)
      {
        // A tablix whose body is a single row with no cells is treated as empty.
        if (tablix.Body != null && tablix.Body.Count == 1 && tablix.Body[0].Cells.Length == 0)
        {
          return false;
        }
        return tablix.Body != null && tablix.Body.Count > 0;
      }


      return false;
    }
  }
}
