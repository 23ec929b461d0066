/*
 * Builds the layout grid for a report item and its children. When at least one child is visible,
 * the grid comes from FlowLayout.vw; otherwise it is a single cell of the item's width and height.
 * Either way, the grid takes the item's position and report item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
  internal static class ItemLayoutConverter
  {
    public static LayoutGrid Convert(IReportItem item, IEnumerable<IReportItem> items, CancellationToken cancel)
    {
      Length length = item.Width;
      LayoutGrid grid = items.Any(i => !i.Hidden)
              ? FlowLayout.vw(items, length, item.Height, cancel)
              : new LayoutGrid(
                new[] { length },
                new[] { item.Height });

      grid.Left = item.Left;
      grid.Top = item.Top;
      grid.ReportItem = item;
      grid.InheritReportItemSize = true;
      return grid;
    }
  }
}
