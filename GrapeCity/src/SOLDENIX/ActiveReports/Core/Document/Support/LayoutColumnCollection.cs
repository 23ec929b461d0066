/*
 * Holds LayoutColumn records as a typed ArrayList, and its Clone copies every column instead of
 * sharing it.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
    internal class LayoutColumnCollection : ArrayList
    {
        public LayoutColumnCollection(int capacity)
            : base(capacity)
        {
        }

        #region Methods

        /// <summary>
        /// Typed access that casts each stored item to LayoutColumn.
        /// </summary>
        public LayoutColumn this[int index]
        {
            get
            {
                return (LayoutColumn)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

		public override System.Object Clone()
        {
            // Keeps the source capacity; each column's own Clone copies its widths, flags, bounds
            // and template column, and any item that is not a LayoutColumn makes the foreach
            // throw.
            var retRowCol = new LayoutColumnCollection(this.Capacity);
            foreach (LayoutColumn cols in this)
            {
                retRowCol.Add(cols.Clone());
            }

            return retRowCol;
        }
        #endregion Methods
    }
}
