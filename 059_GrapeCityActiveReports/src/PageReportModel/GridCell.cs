/*
 * A grid cell placed by row and column index and linked to a report item by name. It spans one row
 * and one column unless RowSpan or ColSpan is changed.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    using System.ComponentModel;
    using GrapeCity.Enterprise.Data.Expressions;

    [ToolboxItem(false)]
    public sealed class GridCell : ReportComponent
    {
        public int ColSpan { get; set; } = 1;

        public int ColumnIndex { get; set; }

        public int RowIndex { get; set; }

        public int RowSpan { get; set; } = 1;

        public string ReportItemName { get; set; }

        public GridCell()
        {
        }
    }
}
