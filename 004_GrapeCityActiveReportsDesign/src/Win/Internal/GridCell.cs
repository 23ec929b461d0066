/*
 * Holds one recognized table cell plus settable copies of its position, spans, content and kind.
 * The normalizer can move or trim these copies while the source cell, reachable through Cell,
 * keeps its own values and bounding polygons. Sets compare instances by reference.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class GridCell
    {
        private DocumentTableCell _cell;

        public GridCell(DocumentTableCell cell)
        {
            _cell = cell;
            RowIndex = cell.RowIndex;
            ColumnIndex = cell.ColumnIndex;
            RowSpan = cell.RowSpan;
            ColumnSpan = cell.ColumnSpan;
            Content = cell.Content;
            Kind = cell.Kind;
        }

        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public int ColumnSpan { get; set; }
        public int RowSpan { get; set; }
        public string Content { get; set; }
        public CellKind Kind { get; set; }
        public DocumentTableCell Cell => _cell;
    }
}
