/*
 * Abstract base for grid cells that store only a size and spans and never carry an item.
 * Subclasses supply the row-span update, their heights and how they fill layout columns.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Base class for grid cells that do not carry an item.
    /// </summary>
    internal abstract class GridCellBase<T> : IGridCell2<T>
    {
        protected GridCellBase(int size, int rowSpan, int colSpan)
        {
            Size = size;
            RowSpan = rowSpan;
            ColSpan = colSpan;
        }

        public int Size { get; private set; }

        public int RowSpan { get; private set; }

        public int ColSpan { get; private set; }

        /// <summary>
        /// Always null here, whereas ContentCell and CellList2 return the item they were given.
        /// </summary>
        public object Item
        {
            get { return null; }
        }

        public abstract IGridCell2<T> UpdateRowSpan(int rowSpan);

        public abstract int[] GetHeights();

        public abstract void FillColumns<TX>(List<LayoutExtensions3.Cell<TX>>[] columns, Func<T, ILayoutGroup<TX>> createLayout, bool repeat);
    }
}
