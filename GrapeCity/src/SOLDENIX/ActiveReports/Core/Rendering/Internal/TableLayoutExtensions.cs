/*
 * Builds a table's layout by handing the layout context and table to a TableLayoutBuilder and
 * returning its nested groups.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal static class TableLayoutExtensions
  {
    public static ILayoutGroup<ILayoutGroup<ILayoutItem>> TableLayout(this LayoutContext2 tableLayoutContext, ITable table)
    {
      // Without an IsLastPlace predicate on the context, every place counts as the last one.
      var tableLayout = new TableLayoutBuilder(tableLayoutContext, table, tableLayoutContext.IsLastPlace ?? (n => true));
      return tableLayout.BuildLayout();
    }
  }
}
