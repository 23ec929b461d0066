/*
 * Describes one horizontal band of the layout grid: its top Position and Height, the page items
 * placed in it, the columns marked as having a row span, and per-column cell styles. The span set
 * and the style map are created only on their first set, so the getters treat a missing collection
 * as empty. RowPositionComparer sorts rows by ascending Position.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
    #region TableRow
    /// <summary>
    /// Holds info about current virtual layout grid.
    /// </summary>
    class TableRow
    {
        private float position;
        private ItemList pageItems;
        private float height;
        /// <summary>
        /// Keeps indexes of columns with rowspans.
        /// </summary>
        private HashSet<int> hasRowSpanForColumn;
        /// <summary>
        /// Stays null until SetStyleForColumn is first called.
        /// </summary>
        private IDictionary<int, CellStyle> styleInfoForColumn;

        public TableRow()
        {
            this.pageItems = new ItemList();
        }

        /// <summary>
        /// For example, TableRow(10, 5) has a Bottom of 15.
        /// </summary>
        public TableRow(float position, float height)
            : this()
        {
            this.position = position;
            this.height = height;
        }

        /// <summary>
        /// Gets or sets Position field.
        /// </summary>
        public float Position 
        {
            get { return position; } 
            set { position = value; } 
        }

        /// <summary>
        /// Gets or sets Height field.
        /// </summary>
        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        public float Bottom
        {
            get{ return position + height; }
        }

        /// <summary>
        /// Gets PageItems field.
        /// </summary>
        public ItemList PageItems 
        { 
            get{ return pageItems; } 
        }

        public bool GetRowSpanForColumn(int columnIndex)
        {
            // Returns false when no span has ever been set for any column.
            return (hasRowSpanForColumn != null) && hasRowSpanForColumn.Contains(columnIndex);
        }

        /// <summary>
        /// A row with no items but at least one span-marked column is not empty. Clearing the last
        /// mark makes it empty again.
        /// </summary>
        public bool IsRowEmpty
        {
            get
            {
                if (pageItems.Count > 0)
                    return false;
                if (hasRowSpanForColumn != null)
                {
                    if (hasRowSpanForColumn.Count > 0)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Adding an index twice has no extra effect. Clearing an absent index, or clearing before
        /// any set, does nothing.
        /// </summary>
        public void SetRowSpanForColumn(int columnIndex, bool value)
        {
            if (value)
            { // true
                if (hasRowSpanForColumn == null)
                {
                    hasRowSpanForColumn = new HashSet<int>();
                }
                hasRowSpanForColumn.Add(columnIndex);
            }
            else
            { // false == removing from hash
                if (hasRowSpanForColumn != null)
                {
                    hasRowSpanForColumn.Remove(columnIndex);
                }
            }
        }

        public CellStyle GetStyleForColumn(int columnIndex)
        {
            CellStyle result;
            // Returns null when no style was ever set for the column.
            if ((styleInfoForColumn == null) || !styleInfoForColumn.TryGetValue(columnIndex, out result))
                return null;
            return result;
        }

        public void SetStyleForColumn(int columnIndex, CellStyle value)
        {
            if (styleInfoForColumn == null)
            {
                styleInfoForColumn = new Dictionary<int,CellStyle>();
            }
            // Replaces any earlier style for the same column.
            styleInfoForColumn[columnIndex] = value;
        }
    }
    #endregion

    #region RowPositionComparer
    /// <summary>
    /// Used to sort list with TableRow.
    /// </summary>
    class RowPositionComparer : IComparer
    {
        public static readonly IComparer Instance = new RowPositionComparer();

        #region IComparer Members

        private RowPositionComparer() { }

        public int Compare(object x, object y)
        {
            var l = x as TableRow;
            // Null, or any non-TableRow argument, throws ArgumentException.
            if (l == null)
                throw new ArgumentException("x");

            var r = y as TableRow;
            if (r == null)
                throw new ArgumentException("y");


            // Rows at equal positions compare as 0, so their relative order after sorting depends
            // on the sort used.
            var diff = l.Position - r.Position;
            return diff < 0 ? -1 : diff > 0 ? 1 : 0;
        }

        #endregion
    }
    #endregion
}
