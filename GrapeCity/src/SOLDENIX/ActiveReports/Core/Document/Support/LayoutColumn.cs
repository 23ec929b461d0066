/*
 * Records one table column's layout: minimum, maximum and actual width, bounds on the device
 * surface, fixed-width and resizable flags, the template column it came from, and the items placed
 * in it. Setting MinWidth or MaxWidth marks the width as set, which IsWidthSet reports; setting
 * ActualWidth does not. Reset returns every field to its initial value and empties the list so the
 * object can be reused.
 */
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
    internal class LayoutColumn : ArrayList
    {
        public LayoutColumn()
        {
        }

        #region Fields
        private bool isFixedWidth;
        private bool isResizable;
        private bool widthSet;
        /// <summary>
        /// Both limits start at 0.1, and Reset restores 0.1 rather than zero.
        /// </summary>
        private float minWidth = 0.1f;
        private float maxWidth = 0.1f;
        private float actualWidth;
        private RectangleF bounds = RectangleF.Empty;
        private GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Column columnInfo;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Clears the items as well as the fields, and drops the template column reference without
        /// disposing it.
        /// </summary>
        public void Reset()
        {
            isFixedWidth = false;
            isResizable = false;
            widthSet = false;
            minWidth = 0.1f;
            maxWidth = 0.1f;
            actualWidth = 0f;
            bounds = RectangleF.Empty;
            this.columnInfo = null;

            this.Clear();
        }

		/// <summary>
		/// Copies the flags, widths and bounds by value and gives the copy its own clone of the
		/// template column, so later changes to either template column leave the other unaffected.
		/// </summary>
		public override System.Object Clone()
        {
            var retColLayout = new LayoutColumn();

            retColLayout.isFixedWidth = this.isFixedWidth;
            retColLayout.isResizable = this.isResizable;
            retColLayout.widthSet = this.widthSet;
            retColLayout.minWidth = this.minWidth;
            retColLayout.maxWidth = this.maxWidth;
            retColLayout.actualWidth = this.actualWidth;
            retColLayout.bounds = this.bounds;
            if (this.columnInfo != null)
            {
                retColLayout.columnInfo = this.columnInfo.Clone();
            }

            return retColLayout;
        }

		public override string ToString()
        {
            // For a reset column this gives "LayoutColumn Min Width: 0.1, Max Width: 0.1, Actual
            // Width: 0" followed by a newline, with numbers formatted in the current culture.
            return string.Format("LayoutColumn Min Width: {0}, Max Width: {1}, Actual Width: {2}\n", minWidth, maxWidth, actualWidth);
        }

        /// <summary>
        /// Gets the bounds of the Column in the device surface.
        /// </summary>
        /// <value>The bounds.</value>
        public RectangleF Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        public GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Column ColumnInfo
        {
            get
            {
                return this.columnInfo;
            }
        }

        #endregion Methods
        #region Internal Fields
        /// <summary>
        /// Write-only; layout code stores the bounds here, and Bounds exposes them read-only.
        /// </summary>
        internal RectangleF InternalBounds
        {
            set
            {
                this.bounds = value;
            }
        }

        internal float MinWidth
        {
            get
            {
                return this.minWidth;
            }
            // Also sets widthSet, which only Reset clears, so assigning the default 0.1 still
            // counts as set.
            set
            {
                this.minWidth = value;
                this.widthSet = true;
            }
        }

        internal float MaxWidth
        {
            get
            {
                return this.maxWidth;
            }
            set
            {
                this.maxWidth = value;
                this.widthSet = true;
            }
        }

        internal float ActualWidth
        {
            get
            {
                return this.actualWidth;
            }
            set
            {
                // Unlike MinWidth and MaxWidth, this does not mark the width as set.
                this.actualWidth = value;
            }
        }

        public GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Column InternalColumnInfo
        {
            set
            {
                this.columnInfo = value;
            }
        }

        #region Indexers

        /// <summary>
        /// Internal way to add items; each item is appended at the end.
        /// </summary>
        internal void AddItem(object item)
        {
            base.Add(item);
        }

        internal object this[int index]
        {
            get
            {
                return base[index];
            }
        }

        internal bool IsWidthSet
        {
            get
            {
                return this.widthSet;
            }
        }

        internal bool IsResizable
        {
            get
            {
                return this.isResizable;
            }
            set
            {
                this.isResizable = value;
            }
        }

        internal bool IsFixedWidth
        {
            get
            {
                return this.isFixedWidth;
            }
            set
            {
                this.isFixedWidth = value;
            }
        }

        #endregion Indexers
        #endregion Internal Fields
    }
}
