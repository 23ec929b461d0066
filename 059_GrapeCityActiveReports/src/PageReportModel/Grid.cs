/*
 * A report component made of three lists: rows, columns and cells. Each list is created once and
 * exposed without a setter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [ToolboxItem(false)]
    public sealed class Grid : ReportComponent
    {
        public IList<GridRow> Rows { get; } = new List<GridRow>();

        public IList<GridColumn> Columns { get; } = new List<GridColumn>();

        public IList<GridCell> Cells { get; } = new List<GridCell>();

        public Grid()
        {
        }
    }
}
