namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.CodeDom;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;

    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

    /// <summary>
    /// Object encapsulates placement information (row, col) for a control which is being
    /// dropped onto a table cell, list cell or onto other control.
    /// </summary>
    internal sealed class CellRegion
    {
        /// <summary>
        /// Instantiates an object that can address a range of cells.
        /// </summary>
        /// <param name="designer"></param>
        /// <param name="firstRow"></param>
        /// <param name="numberOfRows"></param>
        /// <param name="firstColumn"></param>
        /// <param name="numberOfColumns"></param>
        /// <param name="designation"></param>
        public CellRegion(ReportItemDesigner designer, int firstRow, int numberOfRows, int firstColumn, int numberOfColumns, Designation designation)
        {
            // Rows and columns are zero-based and a region always covers at least one cell, so
            // LastRow and LastColumn are never below FirstRow and FirstColumn.
            if (designer == null)
            {
                throw new ArgumentNullException("designer");
            }

            if (firstRow < 0)
            {
                throw new ArgumentOutOfRangeException("firstRow");
            }

            if (numberOfRows <= 0)
            {
                throw new ArgumentOutOfRangeException("numberOfRows");
            }

            if (firstColumn < 0)
            {
                throw new ArgumentOutOfRangeException("firstColumn");
            }

            if (numberOfColumns <= 0)
            {
                throw new ArgumentOutOfRangeException("numberOfColumns");
            }

            Designer = designer;
            this.firstRow = firstRow;
            this.numberOfRows = numberOfRows;
            this.firstColumn = firstColumn;
            this.numberOfColumns = numberOfColumns;
            CellDesignation = designation;
        }

        /// <summary>
        /// Instantiates an object that address the just one cell.
        /// </summary>
        /// <param name="designer"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="designation"></param>
        public CellRegion(ReportItemDesigner designer, int row, int col, Designation designation)
            : this(designer, row, 1, col, 1, designation)
        {
        }

        /// <summary>
        /// Instantiates an object that address the just one cell.
        /// </summary>
        /// <param name="designer"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public CellRegion(ReportItemDesigner designer, int row, int col)
            : this(designer, row, 1, col, 1, Designation.Default)
        {
        }

        #region Properties

        public int FirstRow => firstRow;

        /// <summary>
        /// Last index is inclusive: firstRow 2 with numberOfRows 3 covers rows 2, 3 and 4, so
        /// LastRow is 4.
        /// </summary>
        public int LastRow => firstRow + numberOfRows - 1;

        public int FirstColumn => firstColumn;

        /// <summary>
        /// Same inclusive rule as LastRow: firstColumn 0 with numberOfColumns 1 gives LastColumn 0.
        /// </summary>
        public int LastColumn => firstColumn + numberOfColumns - 1;

        public int NumberOfRows => numberOfRows;

        public int NumberOfColumns => numberOfColumns;

        /// <summary>
        /// Unlike the range, which is fixed after construction, the designation, designer,
        /// designated item and bounds can be reassigned by placement logic.
        /// </summary>
        public Designation CellDesignation { get; set; }

        public ReportItemDesigner Designer { get; set; }

        public IComponent DesignatedItem { get; set; }

        /// <summary>
        /// Positioning logic may desire to constrain the items bounds within
        /// some cell position.
        /// </summary>
        public Rectangle Bounds { get; set; }

        /// <summary>
        /// Kept readonly so a validated range cannot later become empty or negative.
        /// </summary>
        private readonly int firstRow;
        private readonly int firstColumn;
        private readonly int numberOfRows;
        private readonly int numberOfColumns;

        #endregion

        #region Enums

        /// <summary>
        /// Cell designation on composite report item may be important in some
        /// cases.
        /// E.g. to prevent col start for the Rectangle or row start/depth for List.
        /// Extra information derived from the placement visitor may be used to
        /// insert new rows or columns if necessary, otherwise the item can be
        /// constrained before dropping occurs.
        /// Cell designation is not required when the composite report items are
        /// present as the item being dropped (Report Layout is a good example for
        /// such condition).
        /// </summary>
        public enum Designation
        {
            /// <summary>
            /// The Default
            /// </summary>
            Default = 0,

            /// <summary>
            /// The Header
            /// </summary>
            Header,

            /// <summary>
            /// The Footer
            /// </summary>
            Footer,

            /// <summary>
            /// The Detail
            /// </summary>
            Detail,

            /// <summary>
            /// The Rows
            /// </summary>
            Rows,

            /// <summary>
            /// The Columns
            /// </summary>
            Columns,

            /// <summary>
            /// The Data
            /// </summary>
            Data,

            /// <summary>
            /// The Subtotal
            /// </summary>
            Subtotal,
        }

        /// <summary>
        /// Insert is opposed to Overlay when the position indicated by the cell
        /// falls in between cells after rounding point to the cell boundaries.
        /// Currently only Table supports insert place.
        /// Use cases are the following:
        /// - when dropping is done in the in between cells, depending on mode
        /// all cells following the one we drop above/onto can shift a row
        /// down or a column to the right [Insert mode];
        /// - or a new row or column are added to accommodate the dropped
        ///   item(s) and the rest of the layout does not change[Default
        ///   behaviour (when Ctrl key is pressed during the drag operation)].
        /// </summary>
        public enum DropInsertDirection
        {
            /// <summary>
            /// The Default
            /// </summary>
            Default = 0,

            /// <summary>
            /// The Left
            /// </summary>
            Left,

            /// <summary>
            /// The Right
            /// </summary>
            Right,

            /// <summary>
            /// The Top
            /// </summary>
            Top,

            /// <summary>
            /// The Bottom
            /// </summary>
            Bottom,
        }

        #endregion
    }
}
