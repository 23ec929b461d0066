/*
 * Adds an extension on the layout context that builds a table's nested list of layout cells
 * through TableLayoutBuilder.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal static class TableLayoutExtensions
    {
        public static IItemList<IItemList<ILayoutCell>> TableLayout(this ILayoutContext context, ITable table)
        {
            // When the context has no IsLastPlace test, every place counts as the last one.
            var tableLayout = new TableLayoutBuilder(context, table, context.IsLastPlace ?? ((place) => true));
            return tableLayout.BuildLayout();
        }
    }
}
