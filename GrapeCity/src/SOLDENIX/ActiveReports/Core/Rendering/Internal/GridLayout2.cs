/*
 * Grid of laid-out table cells stored column by column, with one height per row and optional
 * section regions keyed by row index. GetCell reads the stripe cell at a column and row, turns
 * holes into the shared empty cell, clamps spans to the grid edge, and wraps the body when it
 * carries arrangement flags. Renderers therefore receive GridCell2 values that are ready to place.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents elements inside a Table.
    /// </summary>
    internal sealed class GridLayout2 : SizedItem
    {
        private readonly IList<LayoutExtensions3.StripeLayoutResult<ILayoutItem>> _columns;
        private readonly int[] _heights;
        private readonly IDictionary<int, ISectionRegion> _sections;
        
        public int[] Heights => _heights;

        public IList<LayoutExtensions3.StripeLayoutResult<ILayoutItem>> Columns => _columns;

        public int RowCount => _heights.Length;

        public GridLayout2(object i, int w, int h, IList<LayoutExtensions3.StripeLayoutResult<ILayoutItem>> columns, int[] heights, IDictionary<int, ISectionRegion> sections = null) 
            : base(i, w, h)
        {
            _columns = columns;
            _heights = heights;
            _sections = sections;
        }

        public IEnumerable<GridCell2> GetCells(int row)
        {
            for (var i = 0; i < _columns.Count; i++)
            {
                yield return GetCell(row, i);
            }
        }
        
        /// <summary>
        /// Spans are clamped to what remains: a RowSpan of 3 starting at row 3 of a 4-row grid
        /// gives 1. ArrangementPrev supplies the horizontal flags and Arrangement the vertical
        /// ones, and the body is wrapped only when some flag is set.
        /// </summary>
        public GridCell2 GetCell(int row, int col)
        {
            var c = _columns[col].Cells[row];
            if (c.IsHole())
                return GridCell2.Empty;
            
            var rs = System.Math.Min(c.RowSpan, _heights.Length - row);
            var cs = System.Math.Min(c.ColSpan, _columns.Count - col);
            var factArr = ArrangementUtils.CombineArrangements(c.ArrangementPrev, c.Arrangement);
            var u = (factArr == Arrangement2.None) ? c.Body : new ArrangedWrapper(factArr, c.Body);
            return new GridCell2(rs, cs, u);
        }

        public ISectionRegion GetRowSection(int row)
        {
            // The result is null when there is no section map or no entry for the row.
            if (_sections == null)
                return null;

            return _sections.TryGetValue(row, out var section) ? section : null;
        }
    }

    internal sealed class GridCell2
    {
        public readonly int RowSpan;
        public readonly int ColSpan;
        public readonly ILayoutItem CellContent; 
        public GridCell2(int rs, int cs, ILayoutItem cc)
        {
            RowSpan = rs;
            ColSpan = cs;
            CellContent = cc;
        }

        private static readonly GridCell2 __empty = new GridCell2(1, 1, PlaceholderItem.Instance);
        /// <summary>
        /// Used in the case when a cell or Column is not required for any particular row in the table.
        /// </summary>
        public static GridCell2 Empty => __empty;
        /// <summary>
        /// This is an identity check, so a separately built 1x1 placeholder cell does not count as
        /// empty.
        /// </summary>
        public bool IsEmpty => ReferenceEquals(this, __empty);
    }
}
