/*
 * Defines a grid layout: a Grid with lists of rows, columns and cells. Rows and columns carry an
 * index and a size. Each cell places the report item it names by row and column index and spans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [ToolboxItem(false)] // hide from tool box
    public sealed class Grid : ReportComponent
    {
        public IList<GridRow> Rows { get; } = new List<GridRow>();

        public IList<GridColumn> Columns { get; } = new List<GridColumn>();

        public IList<GridCell> Cells { get; } = new List<GridCell>();
    }

    [ToolboxItem(false)] // hide from tool box
    public sealed class GridRow : ReportComponent
    {
        public Length Height { get; set; }

        public int Index { get; set; }
    }

    [ToolboxItem(false)] // hide from tool box
    public sealed class GridColumn : ReportComponent
    {
        public Length Width { get; set; }

        public int Index { get; set; }
    }

    [ToolboxItem(false)] // hide from tool box
    public sealed class GridCell : ReportComponent
    {
        /// <summary>
        /// Spans start at 1, so a new cell covers exactly one row and one column.
        /// </summary>
        public int ColSpan { get; set; } = 1;

        public int RowSpan { get; set; } = 1;

        public int ColumnIndex { get; set; }

        public int RowIndex { get; set; }

        public string ReportItemName { get; set; }
    }
}
