/*
 * A grid column with a width and an index. Nothing in this class keeps the index in step with the
 * column's position in a list.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.ComponentModel;
    using GrapeCity.Enterprise.Data.Expressions;

    [ToolboxItem(false)]
    public sealed class GridColumn : ReportComponent
    {
        public Length Width { get; set; }

        public int Index { get; set; }

        public GridColumn()
        {
        }
    }
}
