/*
 * Holds a table's per-row layout records as a typed ArrayList: the indexer casts stored items back
 * to LayoutRow, and Clone builds an independent copy whose rows are cloned rather than shared.
 */
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{

	[EditorBrowsable(EditorBrowsableState.Never)]
    public class LayoutRowCollection : ArrayList
    {
        #region Constructors (1)

        public LayoutRowCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion Constructors

        #region Methods

        public LayoutRow this[int index]
        {
            get
            {
                return (LayoutRow)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// Keeps the source capacity and adds each row's own Clone, so heights, flags, bounds and
        /// items are copied and RowInfo is deep-cloned; any item that is not a LayoutRow makes the
        /// foreach throw.
        /// </summary>
        public override object Clone()
        {
            LayoutRowCollection cloneCol = new LayoutRowCollection(this.Capacity);

            foreach (LayoutRow layoutRow in this)
            {
                cloneCol.Add(layoutRow.Clone());
            }

            return cloneCol;
        }
        #endregion Methods
    }
}
