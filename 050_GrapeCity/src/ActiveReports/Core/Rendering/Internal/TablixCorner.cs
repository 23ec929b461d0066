/*
 * Holds a rendered tablix corner as three nested read-only containers: the corner holds rows, each
 * row holds cells, and each cell holds its contents. Each object stores what its constructor
 * receives and returns it unchanged; TablixCornerFactory builds them.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

#nullable disable
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixCorner2 : ITablixCorner
    {
        private readonly IItemCollection<ITablixCornerRow> rows;

        public TablixCorner2(IItemCollection<ITablixCornerRow> rows)
        {
            this.rows = rows;
        }

        public IItemCollection<ITablixCornerRow> RowCollection => rows;
    }

    internal sealed class TablixCornerRow2 : ITablixCornerRow
    {
        private readonly IItemCollection<ITablixCornerCell> cells;

        public TablixCornerRow2(IItemCollection<ITablixCornerCell> cells)
        {
            this.cells = cells;
        }

        public IItemCollection<ITablixCornerCell> CellCollection => cells;
    }

    internal sealed class TablixCornerCell2 : ITablixCornerCell
    {
        /// <summary>
        /// Null for a corner cell that has no report item.
        /// </summary>
        private readonly ICellContents cellContents;

        public TablixCornerCell2(ICellContents cellContents)
        {
            this.cellContents = cellContents;
        }

        public ICellContents CellContents => cellContents;
    }
}
