/*
 * Compiles a table's details-per-page limit and, when every column's visibility is static, builds
 * a fixed list of columns with width, hidden flag and auto width.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal sealed class TableProgram : DataRegionProgram<Table> {
        public readonly EvalFunc<int> MaxDetailsPerPage;
        public readonly IItemCollection<ITableColumn> Columns;

        public TableProgram(IProgramServices pp, Table table, Content parent)
            : base(pp, table, parent)
        {
            MaxDetailsPerPage = CompileExpression<int>(table.MaxDetailsPerPage);

            // If any column has a toggle item or a non-constant Hidden expression, Columns stays
            // null.
            if (table.TableColumns.Cast<TableColumn>().All(c => IsStaticVisibility(c.Visibility)))
                Columns = (from TableColumn col in table.TableColumns
                           select new { col, hidden = col.Visibility != null && EvalConst<bool>(col.Visibility.Hidden) })
                          .Select(x => new TableColumnItem(x.col.Width, x.hidden, x.col.AutoWidth))
                          .ToItemCollection<ITableColumn>();
        }

        /// <summary>
        /// Static means no visibility at all, or no toggle item together with a constant Hidden
        /// expression.
        /// </summary>
        private static bool IsStaticVisibility(Visibility visibility)
        {
            if (visibility == null)
                return true;
            if (!string.IsNullOrEmpty(visibility.ToggleItem))
                return false;
            return visibility.Hidden.IsConstant;
        }

        /// <summary>
        /// A fixed snapshot of one column. ToggleItem is always empty, which fits because these
        /// columns are built only when no column toggles.
        /// </summary>
        private sealed class TableColumnItem : ITableColumn, IToggleReceiver {
            public TableColumnItem(Length width, bool hidden, AutoWidth autoWidth)
            {
                AutoWidth = autoWidth;
                Width = width;
                Hidden = hidden;
            }

            public Length Width { get; private set; }

            public bool Hidden { get; private set; }

            public string ToggleItem => string.Empty;

            public AutoWidth AutoWidth { get; private set; }
        }
    }
}
