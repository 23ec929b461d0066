/*
 * A grid row with a height and an index. Nothing in this class keeps the index in step with the
 * row's position in a list.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.ComponentModel;
    using GrapeCity.Enterprise.Data.Expressions;

    [ToolboxItem(false)]
    public sealed class GridRow : ReportComponent
    {
        public Length Height { get; set; }

        public int Index { get; set; }

        public GridRow()
        {
        }
    }
}
