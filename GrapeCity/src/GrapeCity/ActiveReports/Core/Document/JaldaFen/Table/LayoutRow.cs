using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
    /// <summary>
    /// Provides layout-related information about a Row in a Table.
    /// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class LayoutRow : ArrayList
    {
        #region Public Methods (3)

        /// <summary>
        /// Resets this LayoutRow to its initial state.
        /// </summary>
        public void Reset()
        {
            // Both cell-span flags are cleared, so they have to be recomputed before the row is
            // laid out again.
            this.areThereCellsThatEndInThisRow = false;
            this.areThereCellsThatBeginInThisRow = false;
            this.heightSet = false;
            minHeight = 0.1f;
            maxHeight = 0.1f;
            actualHeight = 0.0f;
            this.bounds = RectangleF.Empty;
            this.Clear();
            this.rowInfo = null;
        }

        /// <summary>
        /// Clones this LayoutRow.
        /// </summary>
        /// <returns>A Clone of this LayoutRow.</returns>
        public override object Clone()
        {
            LayoutRow retLayout = new LayoutRow();

            retLayout.areThereCellsThatEndInThisRow = this.areThereCellsThatEndInThisRow;
            retLayout.areThereCellsThatBeginInThisRow = this.areThereCellsThatBeginInThisRow;
            retLayout.heightSet = this.heightSet;
            retLayout.minHeight = this.minHeight;
            retLayout.maxHeight = this.maxHeight;
            retLayout.actualHeight = this.actualHeight;
            retLayout.bounds = this.bounds;
            retLayout.AddRange(this);
            if (this.rowInfo != null)
            {
                retLayout.rowInfo = this.rowInfo.Clone();
            }

            return retLayout;
        }

        /// <summary>
        /// Returns a String that represents the current LayoutRow.
        /// </summary>
        /// <returns>A String that represents the current LayoutRow.</returns>
        public override string ToString()
        {
            return string.Format("LayoutRow Min Height: {0}, Max Height: {1}, Actual Height: {2}\n", minHeight, maxHeight, actualHeight);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the bounds of this Row in the device surface.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        /// <summary>
        /// Gets the related Row in the Table template.
        /// </summary>
        public Row RowInfo
        {
            get
            {
                return this.rowInfo;
            }
        }
        #endregion

        #region InternalProperties
        internal RectangleF InternalBounds
        {
            set
            {
                this.bounds = value;
            }
        }

        internal bool IsHeightSet
        {
            get
            {
                return this.heightSet;
            }
        }

        internal float MinHeight
        {
            get
            {
                return this.minHeight;
            }
            // Assigning either limit sets IsHeightSet, so a row whose limits were assigned the
            // defaults still counts as set.
            set
            {
                this.minHeight = value;
                this.heightSet = true;
            }
        }

        internal float MaxHeight
        {
            get
            {
                return this.maxHeight;
            }
            set
            {
                this.maxHeight = value;
                this.heightSet = true;
            }
        }

        /// <summary>
        /// Gets the actual Height of this Row.
        /// </summary>
        public float ActualHeight
        {
            get
            {
                return this.actualHeight;
            }
            set
            {
                this.actualHeight = value;
            }
        }

        /// <summary>
        /// Write-only; the row template is read back through RowInfo.
        /// </summary>
        public Row InternalRowInfo
        {
            set
            {
                this.rowInfo = value;
            }
        }
        #endregion

        #region Private Member Variables
        /// <summary>
        /// Limits start at 0.1 rather than zero, matching the values Reset restores.
        /// </summary>
        private float minHeight = 0.1f;
        private float maxHeight = 0.1f;
        private float actualHeight = 0.0f;
        private bool areThereCellsThatEndInThisRow = false;
        private bool areThereCellsThatBeginInThisRow = false;
        private bool heightSet = false;
        private RectangleF bounds = RectangleF.Empty;
        private Row rowInfo = null;
        #endregion

        /// <summary>
        /// Hides ArrayList.Add for callers inside the assembly and discards the returned index.
        /// </summary>
        internal void Add(object data)
        {
            base.Add(data);
        }

        internal object this[int index]
        {
            get
            {
                return base[index];
            }
        }

        /// <summary>
        /// Checks current row whether there are any Cells which begins in this Row.
        /// </summary>
        internal bool AreThereCellsThatBeginInThisRow
        {
            get
            {
                return areThereCellsThatBeginInThisRow;
            }
            set
            {
                areThereCellsThatBeginInThisRow = value;
            }
        }

        /// <summary>
        /// Checks current row whether there are any Cells which ends in this Row.
        /// </summary>
        internal bool AreThereCellsThatEndInThisRow
        {
            get
            {
                return areThereCellsThatEndInThisRow;
            }
            set
            {
                areThereCellsThatEndInThisRow = value;
            }
        }
    }
}
