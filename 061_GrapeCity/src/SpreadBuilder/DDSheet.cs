using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.SpreadBuilder.Internal;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Cells;
using GrapeCity.SpreadBuilder.Imaging;
using GrapeCity.SpreadBuilder.Printing;

namespace GrapeCity.SpreadBuilder {
    /// <summary>
    /// A single worksheet in a DocumentDesigner spreadsheet
    /// </summary>
    public class DDSheet
    {		
        #region Private members

        private bool displayGridLines = true;
        private bool m_bWriteanIndexRecord = true;
        private RowCollection m_biffRowTable;
        private WindowRecord m_window2;
        private ColumnInfoCollection m_colInfos = new ColumnInfoCollection();
        
        private BiffMergedCells mergeAreasRecord;
        private DDSheets m_parentSheets;
        // Position of BOUNDSHEET record data stream.
        private int m_boundSheetOffset;
        private uint m_sheetOffset;
        private uint m_indexRecordOffset;
        private string m_name="";
        private PageBreaks m_pageBreaksHorizontal = new PageBreaks ();
        private PageBreaks m_pageBreaksVertical = new PageBreaks ();

        private IList<GrapeCity.SpreadBuilder.Cells.MergeArea> _fixedMergedCells;

        internal List<int>m_hyperlinkrow = new List<int>();
        internal List<int> m_hyperlinkcol= new List<int>();
        internal List<string> m_hyperlinkStrings = new List<string>();
       internal int m_ihyperlink;
        private PageSetup pageSetup = new PageSetup();
        #endregion

        internal DDSheet(DDSheets parentSheets, string name)
        {
            if (parentSheets == null) 
            {
                throw new System.ArgumentNullException("parentSheets", Resources.ParentSheetCannotBeNull);
            }

            m_parentSheets=parentSheets;
            Name = name;
            m_biffRowTable = new RowCollection(this);
            ResetWindow2();
        }

        #region Image offset calculation public methods

        public void FixImageOffset(bool autoRowHeight)
        {
            // A sheet without images needs no metrics, so the method returns before building any.
            if (imagesList == null || imagesList.Count == 0)
            {
                return;
            }
            int count = imagesList.Count;
            SheetMetrics metrics = new SheetMetrics(this);

            for (int i = 0; i < count; ++i)
            {
                ObjectImage image = imagesList[i];

                // Offsets inside the anchor cells are recomputed from the image's left and top
                // positions, converted against the current column widths and row heights. This
                // method should therefore run after the sizes are final.
                image.head.dxL = (short)SheetConversions.ConvertCellSize(this, image.head.colL, image.left, false/*fix cell Width*/);
                image.head.dyT = (short)SheetConversions.ConvertCellSize(this, image.head.rwT, image.top, true/*fix row height*/);

                // When rows size automatically, the image is allowed to resize with the cells.
                // Otherwise it moves but keeps its size.
                image.AnchorType = autoRowHeight ? AnchorType.MoveAndSize : AnchorType.MoveDoNotSize;

                int ilastcol;
                int idxlastcol;
                // The right and bottom anchors are found by walking from the top-left anchor
                // across the display width and height. The bottom-right corner then follows the
                // top-left corner.
                SheetMetrics.LocateRowOrColumn(metrics, image.head.colL, image.head.dxL, image.displayWidth, false, out ilastcol, out idxlastcol);

                int ilastrow;
                int idylastrow;
                SheetMetrics.LocateRowOrColumn(metrics, image.head.rwT, image.head.dyT, image.displayHeight, true, out ilastrow, out idylastrow);

                image.head.colR = ilastcol;
                image.head.dxR = (short)idxlastcol;

                image.head.rwB = ilastrow;
                image.head.dyB = (short)idylastrow;
            }
        }
        #endregion


        internal bool BWriteanIndexRecord 
        {
            get { return m_bWriteanIndexRecord; }
        }

        internal WindowRecord Window2 
        {
            get { return m_window2; }
            set {m_window2 = value;}		
        }

        public PageBreaks PageBreaksHorizontal
        {
            get { return m_pageBreaksHorizontal; }
        }

        public PageBreaks PageBreaksVertical
        {
            get { return m_pageBreaksVertical; }
        }

        public DDSheets ParentSheets
        {
            get { return m_parentSheets; }
        }

        public string Name 
        {
            get 
            { 
                return m_name; 
            }
            set 
            {
                // Nothing has changed!
                if (value == m_name)
                {
                    return;
                }

                if (value == null)
                {
                    throw new System.ArgumentNullException("Name");
                }

                if (!VerifyName(value))
                {
                    throw new InvalidDDSheetNameException("Name");
                }

                // The parent's key is updated while m_name still holds the old name, which the
                // update needs in order to find the entry.
                ParentSheets.UpdateKey(m_name, value);

                m_name = value;
            }
        }

        internal ColumnInfoCollection ColInfos 
        {			
            get { return m_colInfos; }
        }

        internal RowCollection BiffRows 
        {			
            get { return m_biffRowTable; }
        }

        internal BiffMergedCells MergeAreasRecord
        {
            get 
            { 
                return mergeAreasRecord;
            }
        }

        public bool HasMergeAreas
        { 
            get 
            {
                return mergeAreasRecord != null && mergeAreasRecord.Count > 0;
            }
        }

        public bool DisplayGridLines
        {
            get
            {
                return displayGridLines;
            }
            set
            {
                displayGridLines = value;
            }
        }

        public GrapeCity.SpreadBuilder.Printing.PageSetup PageSetup
        { 
            get 
            {
                return pageSetup;
            }
        }

        internal int BoundSheetOffset 
        {
            get { return m_boundSheetOffset; }
            set {m_boundSheetOffset = value;}
        }

        internal uint SheetOffset 
        {
            get { return m_sheetOffset; }
            set {m_sheetOffset = value; }
        }

        internal uint IndexRecordOffset 
        {
            get { return m_indexRecordOffset; } 
            set {m_indexRecordOffset = value; }
        }

        internal IList<GrapeCity.SpreadBuilder.Cells.MergeArea> FixedMergedCells 
        { 
            get 
            { 
                return _fixedMergedCells; 
            }
        }

        internal bool Selected 
        {
            get 
            {
                return (m_window2.options & Window2Flags.IsSelected) != 0;
            }
            set
            {
                if (value)
                {
                    // Selecting a sheet also marks it as paged. Clearing the selection removes
                    // both flags.
                    m_window2.options |= (Window2Flags.IsSelected | Window2Flags.IsPaged);
                }
                else
                {
                    m_window2.options &= Window2Flags.IsSelectedInverse;
                    m_window2.options &= Window2Flags.IsPagedInverse;
                }
            }
        }

        #region Image methods and properties

        #region Private drawing members
        internal static char[] NAME_INVALID_CHAR_ARRAY = 
        {
            ':','\\','/','?','*','[',']'
        };
        
        #endregion

        internal List<ObjectImage> imagesList = new List<ObjectImage>();
        internal List<LineObject> m_linelist = new List<LineObject>();

        public int ImagesCount
        {
            get
            {
                return imagesList.Count;
            }
        }

        #endregion

        #region SpreadBuilder object properties
        /// <summary>
        /// Gets the number of rows in the worksheet
        /// </summary>
        public int RowsCount
        {
            get
            {
                return BiffRows.Count;
            }
        }
        /// <summary>
        /// Gets the number of columns in the worksheet
        /// </summary>
        public int ColumnsCount
        {
            get
            {
                return ColInfos.GetNumberofColumns();
            }
        }
        #endregion

        #region Public methods

        #region Methods from old SBSheet

        /// <summary>
        /// Sets the value of the given cell to a floating point number
        /// </summary>
        /// <param name="iRow">The 0-based row number of the cell</param>
        /// <param name="iColumn">The 0-based column number of the cell</param>
        /// <param name="dblValue">The value to store in the cell</param>
        internal void SetCellValue(int iRow, int iColumn, double dblValue) 
        { 			
            BiffRows[iRow, true].BiffCells.SetNumberCell(iColumn, dblValue); 
        }

        /// <summary>
        /// Sets the value of the given cell to a string
        /// </summary>
        /// <param name="iRow">The 0-based row number of the cell</param>
        /// <param name="iColumn">The 0-based column number of the cell</param>
        /// <param name="sValue">The string value to store in the cell</param>
        internal void SetCellValue(int iRow, int iColumn, string sValue)
        {			
            BiffRows[iRow, true].BiffCells.SetTextCell(iColumn, sValue); 
        }

        /// <summary>
        /// Sets the value of the given cell to a BiffCellBoolErrValues value (TRUE, FALSE, a Excel error)
        /// </summary>
        /// <param name="iRow">The 0-based row number of the cell</param>
        /// <param name="iColumn">The 0-based column number of the cell</param>
        /// <param name="sValue">The boolean/error value to store in the cell</param>
        internal void SetCellValue(int iRow, int iColumn, GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues sValue)
        {
            SheetRow row = BiffRows[iRow, true];
            if (sValue == GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues.False)
                row.BiffCells.SetBoolCell(iColumn, false);
            else if (sValue == GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues.True)
                row.BiffCells.SetBoolCell(iColumn, true);
            else
                row.BiffCells.SetErrorCell(iColumn, sValue); 
        }

        /// <summary>
        /// Sets the specified cell to an empty (blank) cell.
        /// </summary>
        /// <param name="iRow">The 0-based number of the row of the cell</param>
        /// <param name="iColumn">The 0-based number of the columm of the cell</param>
        internal void SetCellValueBlank(int iRow, int iColumn) 
        { 			
            BiffRows[iRow, true].BiffCells.GetOrCreateBlank(iColumn); 
        }

        internal BiffCellBase GetBiffCell (int iRow, int iColumn, bool bCreateIfNeeded) 
        {
            SheetRow row = BiffRows[iRow, bCreateIfNeeded];
            if (row == null)
                return null;

            BiffCellBase cell = row.BiffCells[iColumn, bCreateIfNeeded];
            if (cell == null)
                return null;

            return cell;
        }

        /// <summary>
        /// Removes the cell specified by the row and column references. The cell must exist in the sheet already.
        /// </summary>
        /// <param name="row">Row of cell to be removed.</param>
        /// <param name="col">Column of the cell to be removed.</param>
        internal void RemoveBiffCell (int row, int col) 
        {
            // The row is created on demand, so the null check after it does not skip the removal
            // for a missing row.
            SheetRow rowObj = BiffRows[row, true]; //create if needed, since it's supposed to exist!

            if (rowObj != null)
            {
                rowObj.BiffCells.Remove (col);
            }
        }

        /// <summary>
        /// Gets the cell interface to the object model from the sheet object for manipulating and setting cell properties.
        /// Returns a reference to the cell specified by the given 0-based coordinates. If the cell you are attempting to 
        /// retrieve does not exist, this function will still return a valid object.
        /// </summary>
        /// <param name="iRow">The row of the desired cell (0-based).</param>
        /// <param name="iColumn">The column of the desired cell (0-based).</param>
        /// <returns>Returns the cell specified by the given coordinates</returns>        
        public DDCell Cell (int iRow, int iColumn) 
        { 		
            if (iRow<0)
                throw new ArgumentOutOfRangeException ("iRow", string.Format(Resources.ExceptionNumberNotLessThan, "iColumn", "0")); 

            if (iColumn<0)
                throw new ArgumentOutOfRangeException ("iColumn", string.Format(Resources.ExceptionNumberNotLessThan, "iColumn", "0")); 

            return new GrapeCity.SpreadBuilder.Cells.DDCell(this, iRow, iColumn);
        }

        public GrapeCity.SpreadBuilder.Cells.DDCells Cells(GrapeCity.SpreadBuilder.Cells.DDCell start, GrapeCity.SpreadBuilder.Cells.DDCell end)
        {
            if (start == null)
            {
                throw new ArgumentNullException("start");
            }

            if (end == null)
            {
                throw new ArgumentNullException("end");
            }

            return new GrapeCity.SpreadBuilder.Cells.DDCells(this, start, end);
        }


        /// <summary>
        /// Returns column object fot working with specified colum by SpreadBuilder.Column object reference
        /// </summary>
        /// <param name="column"></param>
        /// <returns>Represents the column specified by the given coordinate</returns>  
        public DDColumn Columns(short column)
        {
            // Negative column numbers are rejected before any column object is built.
            if( column < 0)
                throw new System.ArgumentOutOfRangeException("column", (object) column, Resources.ColumnNotNegative);

            return new DDColumn(this, column);
        }

        /// <summary>
        /// Arranges the merge cells: drops merge areas that overlap an earlier one and
        /// blanks the covered cells with the format of each area's first cell.
        /// </summary>
        internal void FixMergedCells()
        {
            // This list is rebuilt on every call, so it always reflects the current merge record.
            // When there are no merge areas it stays empty rather than null.
            _fixedMergedCells = new List<GrapeCity.SpreadBuilder.Cells.MergeArea>();
            if (mergeAreasRecord != null)
            {
                if (mergeAreasRecord.Count > 0)
                {
                    Dictionary<int, MergeArea> mAreaIgnored;

                    foreach (GrapeCity.SpreadBuilder.Cells.MergeArea mergeArea in mergeAreasRecord)
                    {
                        _fixedMergedCells.Add(mergeArea);
                    }

                    // Collect later areas that overlap an earlier one
                    mAreaIgnored = new Dictionary<int, MergeArea>();
                    // An area that was already dropped is never used to drop others. Each
                    // surviving area is compared only with the areas after it, so for overlapping
                    // areas the one added first wins. For example, with A1:B2, B2:C3 and C3:D4,
                    // only the second overlaps the first, so A1:B2 and C3:D4 are kept.
                    for (int i = 0; i < _fixedMergedCells.Count; i++)
                    {
                        if (!mAreaIgnored.ContainsKey(i))
                        {
                            MergeArea tempArea = _fixedMergedCells[i];
                            for (int j = i + 1; j < _fixedMergedCells.Count; j++)
                            {
                                if (!mAreaIgnored.ContainsKey(j))
                                {
                                    MergeArea mergeTarget = _fixedMergedCells[j];

                                    // Two ranges overlap when one starts inside the other. Both
                                    // the column test and the row test must pass before the later
                                    // area is dropped.
                                    if (((mergeTarget.ColumnFrom <= tempArea.ColumnFrom) && (mergeTarget.ColumnTo >= tempArea.ColumnFrom)) ||
                                        ((mergeTarget.ColumnFrom >= tempArea.ColumnFrom) && (mergeTarget.ColumnFrom <= tempArea.ColumnTo)))
                                    {
                                        if (((mergeTarget.RowFrom <= tempArea.RowFrom) && (mergeTarget.RowTo >= tempArea.RowFrom)) ||
                                            ((mergeTarget.RowFrom >= tempArea.RowFrom) && (mergeTarget.RowFrom <= tempArea.RowTo)))
                                        {
                                            // The key is j, so an area that overlaps several
                                            // earlier areas is recorded only once and Add never
                                            // sees a duplicate key.
                                            mAreaIgnored.Add(j, mergeTarget);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Removal is by value, not by index. Removing by index here would shift the
                    // positions of the areas still to be removed.
                    foreach (MergeArea area in mAreaIgnored.Values)
                    {
                        _fixedMergedCells.Remove(area);
                    }

                    foreach (MergeArea mergeArea in _fixedMergedCells)
                    {
                        // The first cell is created if it does not exist, so its format can be
                        // read. Every other cell in the area then copies that format.
                        int iXFI = GetBiffCell(mergeArea.RowFrom, mergeArea.ColumnFrom, true).XFIndex;

                        // blank the covered cells and give them the format of the first cell
                        for (int i = mergeArea.RowFrom; i <= mergeArea.RowTo; i++)
                        {
                            for (int j = mergeArea.ColumnFrom; j <= mergeArea.ColumnTo; j++)
                            {
                                if (j != mergeArea.ColumnFrom || i != mergeArea.RowFrom)
                                {
                                    // After SetCellValueBlank the cell exists, so the lookup that
                                    // follows can pass false for creation.
                                    SetCellValueBlank(i, j);
                                    GetBiffCell(i, j, false).XFIndex = iXFI;
                                }
                            }
                        }
                    }

                }
            }
        }
        #endregion

        #region XFIndex and stuffing

        internal void SetXFProp(int iRow, int iCol, GrapeCity.SpreadBuilder.Style.XFPropID propid, short val)
        {
            ushort iXFIndex;
            // SV - important calls to GetBiffCell use "true" as last parameter!!!
            // We assume that cell must be created here if it hasn't exist yet!!!
            // Without cell creation here we'll get null and application will crash
            BiffCellBase cell = GetBiffCell(iRow, iCol, true);
            if (cell == null)
            {
                // Cells without their own record use format index 15, the default cell format.
                iXFIndex = 15; //XF 15 = default cell format
            }
            else
            {
                iXFIndex = (ushort)cell.XFIndex;
            }

            iXFIndex = m_parentSheets.OwnerBook.XFTrans_SetProperty(iXFIndex, propid, val);

            cell.XFIndex = iXFIndex;
        }

        internal short GetXFProp(int iRow, int iCol, GrapeCity.SpreadBuilder.Style.XFPropID propid)
        {
			ushort iXFIndex;

			BiffCellBase cell = GetBiffCell(iRow, iCol, false);
			if (cell == null)
			{
				iXFIndex = 15; //XF 15 = default cell format
			}
			else
			{
				iXFIndex = (ushort)cell.XFIndex;
			}

			return ParentSheets.OwnerBook.XF_GetProperty(iXFIndex, propid);
        }

		private ushort GetXFIndex(int iRow, int iCol)
		{
			ushort iXFIndex;

			BiffCellBase cell = GetBiffCell(iRow, iCol, false);
			if (cell == null)
			{
				iXFIndex = 15; //XF 15 = default cell format
			}
			else
			{
				iXFIndex = (ushort)cell.XFIndex;
			}

			return iXFIndex;
		}

		internal XfRecord GetCellXF(int iRow, int iCol)
		{
			ushort iXFIndex = GetXFIndex(iRow, iCol);
			return ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);
		}

        internal void SetBorderColor(int row, int col, PaletteColor color, WhichBorder theBorder)
        {
			BiffCellBase cell = GetBiffCell(row, col, true);
			ushort iXFIndex = (ushort)cell.XFIndex;
			XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);

            PaletteColor curCol;
            switch (theBorder) 
            {
				case WhichBorder.Bottom:
					curCol = ParentSheets.OwnerBook.GetColor(XF.BottomBorderColor); 
					break;
				case WhichBorder.Diagonal: 
					curCol = ParentSheets.OwnerBook.GetColor(XF.DiagonalBorderColor);  
					break;
				case WhichBorder.Left:
					curCol = ParentSheets.OwnerBook.GetColor(XF.LeftBorderColor); 
					break;
				case WhichBorder.Right:
					curCol = ParentSheets.OwnerBook.GetColor(XF.RightBorderColor); 
					break;
				case WhichBorder.Top: 
					curCol  = ParentSheets.OwnerBook.GetColor(XF.TopBorderColor); 
					break;
				default: 	
					// For any other border value the current color is treated as palette value 0.
					curCol = (PaletteColor)0u; 
					break;
            }

			// Returning early when the color is unchanged avoids appending a duplicate format
			// record for every call.
			if (color == curCol)
				return;

			ushort colIndex = ParentSheets.OwnerBook.GetColorIndexFromColor7Bit(color); 
			// Format records are shared by index, so the current record is cloned instead of
			// edited. The cell then points to the appended copy, and other cells keep the old
			// look.
			XfRecord newXF = XF.Clone();
            switch (theBorder) 
            {
				case WhichBorder.Bottom:
					newXF.BottomBorderColor = colIndex; 
					break;
				case WhichBorder.Diagonal: 
					newXF.DiagonalBorderColor = colIndex; 
					break;
				case WhichBorder.Left:
					newXF.LeftBorderColor = colIndex; 
					break;
				case WhichBorder.Right:
					newXF.RightBorderColor = colIndex; 
					break;
				case WhichBorder.Top: 
					newXF.TopBorderColor = colIndex; 
					break;
            }
            cell.XFIndex = ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXF);
        }

        internal PaletteColor GetBorderColor(int row, int col, WhichBorder theBorder)
        {
			ushort iXFIndex = GetXFIndex(row, col);
			XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);

			ushort c;
			switch (theBorder) 
			{
				case WhichBorder.Bottom:
					c = XF.BottomBorderColor; 
					break;
				case WhichBorder.Diagonal: 
					c = XF.DiagonalBorderColor;  
					break;
				case WhichBorder.Left:
					c = XF.LeftBorderColor; 
					break;
				case WhichBorder.Right:
					c = XF.RightBorderColor; 
					break;
				case WhichBorder.Top: 
					c = XF.TopBorderColor; 
					break;
                default:
                    c = 0;
                    break;
			}
			return ParentSheets.OwnerBook.GetColor(c);
        }

        internal void SetBorderDiagonalEnum(int row, int col, GrapeCity.SpreadBuilder.Style.BorderDiagonalStyles val)
        {
			// Only the diagonal styles 0 to 3 are accepted.
			if ((byte) val < (byte) 0 || (byte) val > (byte) 3)
				throw new ArgumentOutOfRangeException("val", (object) val, Resources.BorderDiagonalValueRange); 

			BiffCellBase cell = GetBiffCell(row, col, true);
			ushort iXFIndex = (ushort)cell.XFIndex;
			XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);

			// Setting the style the cell already has returns early and appends no new format
			// record.
			if ((byte) val == XF.DiagonalFlags)
				return;
			XfRecord newXF = XF.Clone();
			newXF.DiagonalFlags = (byte) val;
            cell.XFIndex = ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXF);		
        }

        internal GrapeCity.SpreadBuilder.Style.BorderDiagonalStyles GetBorderDiagonalEnum(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
			XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);
			return (GrapeCity.SpreadBuilder.Style.BorderDiagonalStyles) XF.DiagonalFlags;
        }

        internal void SetFillColor(int row, int col, System.Drawing.Color netColor)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            cell.XFIndex = ParentSheets.OwnerBook.XFTrans_SetFillForeColor(iXFIndex, netColor);
        }

        internal System.Drawing.Color GetFillColor(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetFillColor(iXFIndex);
        }

        internal void SetTextColor(int row, int col, System.Drawing.Color netColor)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            PaletteColor color = (PaletteColor) netColor;
            ushort iXFIndex = (ushort) cell.XFIndex;
			iXFIndex = ParentSheets.OwnerBook.XFTrans_SetTextColor(iXFIndex, color); 
			cell.XFIndex = iXFIndex;
        }

        internal System.Drawing.Color GetTextColor(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetTextColor(iXFIndex);
        }

        internal void SetFontName(int row, int col, string val)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            iXFIndex = ParentSheets.OwnerBook.XFTrans_SetFontName(iXFIndex, val);
            cell.XFIndex = iXFIndex;
        }

        internal string GetFontName(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetFontName(iXFIndex);
        }

        internal void SetFontBold(int row, int col, bool flag)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            iXFIndex = ParentSheets.OwnerBook.XFTrans_SetFontBold(iXFIndex, flag);
            cell.XFIndex = iXFIndex;
        }

        internal bool GetFontBold(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetFontBold(iXFIndex);
        }

        internal void SetFontItalic(int row, int col, bool flag)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            iXFIndex = ParentSheets.OwnerBook.XFTrans_SetFontItalic(iXFIndex, flag);
            cell.XFIndex = iXFIndex;
        }

        internal bool GetFontItalic(int row, int col) 
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetFontItalic(iXFIndex);
        }

        internal void SetFontSize(int row, int col, double val, bool adjustRowHeight)
        { 
            BiffCellBase cell = GetBiffCell(row, col, true); 
			if (adjustRowHeight)
			{
				SheetRow rec = BiffRows[row, true];
				// Flag 64 marks a row whose height was set explicitly. Such rows are not resized
				// to fit the font.
				if ((rec.rowFlags & 64) == 0) // Skip if the row height has been set
				{
					// A point is 20 twips, so dividing by 0.05 converts points to twips. For
					// example, 12 pt gives 240 twips. The row only ever grows here, so a larger
					// font already in the row keeps its height.
					int row_height = (int) ((double) val / 0.05); // From points to twips
					if (rec.height < row_height)
						rec.height = (short) row_height;
				}
			}
            ushort iXFIndex = (ushort)cell.XFIndex;
            iXFIndex = ParentSheets.OwnerBook.XFTrans_SetFontSize(iXFIndex, val);
            cell.XFIndex = iXFIndex;
        }

        internal double GetFontSize(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
			return ParentSheets.OwnerBook.XF_GetFontSize(iXFIndex);
        }

        internal void SetFontUnderlineStyle(int row, int col, GrapeCity.SpreadBuilder.Style.FontUnderlineStyles style)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            iXFIndex = ParentSheets.OwnerBook.XFTrans_SetFontUnderlineStyle(iXFIndex, style);
            cell.XFIndex = iXFIndex;
        }

        internal GrapeCity.SpreadBuilder.Style.FontUnderlineStyles GetFontUnderlineStyle(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetFontUnderlineStyle(iXFIndex);
        }

        /// <summary>
        /// Sets the number format for the specified cell. The default format of string.Empty is General.
        /// </summary>
        /// <param name="row">Row coordinate of cell.</param>
        /// <param name="col">Column coordinate of cell.</param>
        /// <param name="sFormat">The string containing the format to use. Must not exceed 255 characters. String.Empty denotes General category - the default format. 
        /// </param>
        internal void SetFormat(int row, int col, string sFormat)
        {
            if (sFormat == null)
                throw new ArgumentNullException("sFormat", Resources.SFormatCannotBeNull);

            // Number formats are limited to 255 characters. An empty string means the General
            // format.
            if (sFormat.Length > 255)
                throw new ArgumentException(Resources.SFormatRange, "sFormat");

            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;

            XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);
            string currentFormat = ParentSheets.OwnerBook.m_formats.GetFormatById(XF.FormatIndex);

            // An identical format returns early, so that no redundant format record is appended.
            if (string.Equals(sFormat, currentFormat))
                return;

            ushort iFormatID = ParentSheets.OwnerBook.m_formats.GetIdFromFormat(sFormat);
            XfRecord newXF = XF.Clone();
            newXF.FormatIndex = iFormatID;

            cell.XFIndex = ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXF);
        }

        /// <summary>
        /// Gets the currently specified number format for the given cell
        /// </summary>
        /// <param name="row">The 0-based row coordinate of the cell from which to retrieve the format.</param>
        /// <param name="col">The 0-based column coordinate of the cell from which to retrieve the format.</param>
        /// <returns>The number format for the specified cell</returns>
        internal string GetFormat(int row, int col)
        {
            XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(GetXFIndex(row, col)); 
            return ParentSheets.OwnerBook.m_formats.GetFormatById(XF.FormatIndex);
        }

        internal void SetWrapText(int row, int col, bool val)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);
            // The wrap flag is compared first, so a new format record is appended only when the
            // value actually changes.
            if (val == XF.WrapText)
                return;
            XfRecord newXF = XF.Clone();
            newXF.WrapText = val;
            cell.XFIndex = ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXF);
        }

        internal IEnumerable<SheetLink> GetAllHyperlinks()
        {
            for (int i = 0, ic = m_hyperlinkrow.Count; i < ic; ++i)
            {
                // Length carries the column and Index carries the row of each stored link.
                yield return new SheetLink()
                {
                    Length = m_hyperlinkcol[i],
                    Index = m_hyperlinkrow[i],
                    Name = m_hyperlinkStrings[i]
                };
            }
        }

        /// <summary>
        /// The row collection returns -1 when there is nothing to report. An empty sheet is
        /// therefore reported as the single cell at 0,0.
        /// </summary>
        internal CellBounds GetDimensions()
        {
            int firstRow = BiffRows.GetFirstRowIndex();
            int lastRow = BiffRows.GetLastRowIndex();
            int firstCol = BiffRows.GetMinColumnIndex();
            int lastCol = BiffRows.GetMaxColumnIndex();
            return new CellBounds
            {
                FirstRow = (firstRow == -1 ? 0 : firstRow),
                LastRow = (lastRow == -1 ? 0 : lastRow),
                FirstColumn = (firstCol == -1 ? 0 : firstCol),
                LastColumn = (lastCol == -1 ? 0 : lastCol)

            };
        }

        internal void SetHyperlink(int row, int col, string sLink)
        {
            try
            {
				// GetHyperlink records the matching index in m_ihyperlink as a side effect. The
				// replacement below depends on that call coming first.
				if (GetHyperlink(row,col) != null)
				{
					m_hyperlinkStrings[m_ihyperlink] = sLink;
				}
				else
				{
					// The three lists are parallel and must stay the same length, because index i
					// in each one describes the same link.
					m_hyperlinkrow.Add(row);
					m_hyperlinkcol.Add(col);
					m_hyperlinkStrings.Add(sLink);
				}
            }
            catch (Exception ex)
            {
                int count = m_hyperlinkStrings.Count;
                m_hyperlinkcol.Capacity = count;
                m_hyperlinkcol.Capacity = count;
                m_hyperlinkrow.Capacity = count;
                throw ex;
            }
        }

        internal string GetHyperlink(int row, int col)
        {
            int num = m_hyperlinkStrings.Count;

            for (int i = 0; i < num; i++)
            {
                if (row == m_hyperlinkrow[i] && col == m_hyperlinkcol[i])
                {
					m_ihyperlink = i;
					return m_hyperlinkStrings[i];
                }
            }
            return null;
        }
        internal bool GetWrapText(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            XfRecord XF = ParentSheets.OwnerBook.XFRecords.GetRecord(iXFIndex);
            return XF.WrapText;
        }
        #endregion

        #region New 4.0 methods
		/// <summary>
		/// Adds a horizontal *manual* page-break denoted at the given row. The page break will be inserted *before* the provided row.
		/// sheet. The column-tags determine the areas for which this page break is valid. For example, if you want to break a page after
		/// row 12 with columns A:B part of the given page break, you will want to use columnstart=0 and columnend=1
		/// </summary>
		/// <param name="row">The 0-based index of the row at which to break the page. The page break will be inserted *BEFORE* the 
		/// specified row.</param>
		/// <param name="columnstart">The column at which the area begins (first column of area part of the page area) (00 for A, 01 for B, 02 for C, and so on)</param>
		/// <param name="columnend">The column at which the area ends (last column of area part of the page break) (00 for A, 01 for B, 02 for C, and so on)</param>
		[CLSCompliant(false)]
		public void AddHorizontalPageBreak(ushort row, ushort columnstart, ushort columnend)
		{
			m_pageBreaksHorizontal.AddPageBreak(row, columnstart, columnend);
		}

		/// <summary>
		/// Adds a vertical *manual* page-break denoted at the given column. The page break will be inserted *before* the provided column.
		/// sheet. The column-tags determine the range for which this page break is valid. For example, if you want to break a page after
		/// column F with rows 1:25 part of the given page break, you will want to use rowstart=00 and rowend=24
		/// </summary>
		/// <param name="col">The 0-based index of the column at which to break the page. The page break will be inserted *BEFORE* the 
		/// specified column.</param>
		/// <param name="rowstart">The row at which the range begins (first column of range part of the page area) (00 for 1, 01 for 2, 02 for 3, and so on)</param>
		/// <param name="rowend">The row at which the range ends (last column of area part of the page break) (00 for 1, 01 for 2, 02 for 3, and so on)</param>
		[CLSCompliant(false)]
		public void AddVerticalPageBreak(ushort col, ushort rowstart, ushort rowend)
		{
			m_pageBreaksVertical.AddPageBreak(col, rowstart, rowend);
		}
		#endregion

		public void Clear()
		{
			// The sheet returns to a fresh state here: cells, formats, images, lines, window
			// settings and page breaks are all reset.
			ColInfos.CleanupFormats(null);
			BiffRows.Clear();
			CleanupImages();
			CleanupLines();
			ResetWindow2();

			m_pageBreaksHorizontal.Clear();
			m_pageBreaksVertical.Clear();
		}

        private void ResetWindow2()
        {
			// These are the initial window options: grid, headers, zero values, outline and paged
			// view are on, and the sheet is not selected.
			m_window2.options = Window2Flags.DisplayGrid | Window2Flags.DisplayRowColHeaders | Window2Flags.DisplayZeroValues | Window2Flags.DefaultHeader | Window2Flags.DisplayOutline | Window2Flags.IsPaged;
			m_window2.rwTop = 0;
			m_window2.colLeft = 0;
			m_window2.rgbHdr = 64;
			m_window2.wScaleSLV = 0;
			m_window2.wScaleNormal = 0;
			m_window2.wScalePLV = 0;

			m_window2.rwTop = 0;
			m_window2.colLeft = 0;
			m_window2.rgbHdr = 64;
			m_window2.wScaleSLV = 0;
			m_window2.wScaleNormal = 0;
			m_window2.wScalePLV = 0;
        }

        private void CleanupImages()
        {
            imagesList.Clear();
        }

        private void CleanupLines()
        {
            m_linelist.Clear();
        }

        public void SetRowHeight(int row, short height)
        {
            // Setting a height creates the row if needed. The row is marked unsynced so the new
            // height is picked up later.
            SheetRow r = BiffRows[row, true];
            r.height = height;
            r.SetUnsynced();
        }

        public void SetColumnWidth(short col, float width) 
        {
            // The width is given in pixels and converted to column units using the workbook's
            // pixels-per-character value.
            ColInfos.SetColumnWidth(col, (ushort)SheetConversions.ColumnWidthFromPixels( width,ParentSheets.OwnerBook.PixelsPerChar));
        }

        internal short GetRowHeight(int row)
        {
            SheetRow r = BiffRows[row, false];
            if (r == null)
                return 0xff;
            return r.height;
        }

        public void SetRowAutoSize(int row, bool flag)
        {
            SheetRow r = BiffRows[row, true];
            if (flag)
            {
                // 191 is every bit except 64. This clears the explicit-height flag, so the row
                // sizes automatically again.
                r.rowFlags &= 191;
            }
            else
            {
                // Setting flag 64 fixes the row height. SetFontSize then stops enlarging this row.
                r.rowFlags |= 64;
            }									
        }

        internal bool GetRowAutoSize(int row)
        {
            SheetRow r = BiffRows[row, false];
            if (r == null)
                return true;
            // The row sizes automatically while flag 64, the explicit-height flag, is clear.
            return ((r.rowFlags & 64) == 0);
        }

		public DDRow Rows(int iRow)
		{
			return new DDRow(this, iRow);
		}

        public void AddImage(byte[] imageData, GrapeCity.SpreadBuilder.Imaging.ImageInfo imageOptions,
            Color lineColor, Color backColor,
            int columnLeft, short dxL, int rowTop, short dyT, int columnRight, short dxR,
            int rowBottom, short dyB, string hyperlink)
        {
            // All four anchor cells are validated before the order checks below.
            ArgumentValidator.EnsurePostive(columnLeft, "columnLeft");
            ArgumentValidator.EnsurePostive(rowTop, "rowTop");
            ArgumentValidator.EnsurePostive(columnRight, "columnRight");
            ArgumentValidator.EnsurePostive(rowBottom, "rowBottom");

            // The right column and bottom row may equal the left column and top row, but must not
            // come before them.
            if (columnRight < columnLeft)
                throw new SpreadBuilderException (Resources.Image1);

            if (rowBottom < rowTop)
                throw new SpreadBuilderException (Resources.Image2);
            // Only EMF and PNG data are accepted. The detected MIME type also selects the blip
            // type of the stored image.
            string filedata_type = ImageDimensions.GetMimeType(imageData);

			if (filedata_type != "image/emf" && filedata_type != "image/png")
				throw new SpreadBuilderException(Resources.UnexceptedImageType); 

			ObjectImage dni = new ObjectImage(imageData, (filedata_type == "image/emf") ? GrapeCity.SpreadBuilder.Imaging.MSOBLIPTYPE.msoblipEMF : GrapeCity.SpreadBuilder.Imaging.MSOBLIPTYPE.msoblipPNG);
			// Without a line style or fill pattern, the color index is set to 0 and the given
			// color is not looked up in the palette.
			if (imageOptions.LineStyle != GrapeCity.SpreadBuilder.Imaging.ImageLineStyle.None)
				dni.linecolorindex = ParentSheets.OwnerBook.GetColorIndexFromColor((PaletteColor)lineColor);
			else
				dni.linecolorindex = 0;

			if (imageOptions.FillPattern)
				dni.backcolorindex = ParentSheets.OwnerBook.GetColorIndexFromColor ((PaletteColor)backColor);
			else
				dni.backcolorindex = 0;

            // A null hyperlink is stored as an empty string, so the field is never null.
            if (hyperlink != null && hyperlink.Length > 0)
                dni.m_hyperlink = hyperlink;
            else
                dni.m_hyperlink = "";
            
			dni.head.grbit.fMove = imageOptions.MoveWithCells;
			dni.head.grbit.fAutoSize = imageOptions.AutoSize;

            dni.tail.fls = (byte)(imageOptions.FillPattern ? 1 : 0);
			dni.tail.fAutofill = (byte)(imageOptions.AutoFill ? 1 : 0);

            if (GrapeCity.SpreadBuilder.Imaging.ImageLineStyle.None == imageOptions.LineStyle)
            {
                // 0xff marks the line style as none.
                dni.tail.lns = 0xff;
            }
            else
            {
                dni.tail.lns = (byte)imageOptions.LineStyle;
            }

			dni.tail.lnw = (byte) imageOptions.LineWeight;

            dni.head.colL = columnLeft;
            dni.head.dxL = dxL;
            dni.head.rwT = rowTop;
            dni.head.dyT = dyT;
            dni.head.colR = columnRight;
            dni.head.dxR = dxR;
            dni.head.rwB = rowBottom;
            dni.head.dyB = dyB;
		
			dni.biff8linecolor = (PaletteColor)lineColor;
			dni.biff8backcolor = (PaletteColor)backColor;
			dni.biff8lineweight = (byte)imageOptions.LineWeight;
			dni.biff8linestyle = (byte)imageOptions.LineStyle;

			dni.displayWidth = imageOptions.DisplayWidth;
			dni.displayHeight = imageOptions.DisplayHeight;
			dni.cropFromBottom = imageOptions.CropFromBottom;
			dni.cropFromTop = imageOptions.CropFromTop;
			dni.cropFromLeft = imageOptions.CropFromLeft;
			dni.cropFromRight = imageOptions.CropFromRight;
			dni.lineWidth = imageOptions.LineWidth;
			dni.top = imageOptions.Top;
			dni.left = imageOptions.Left;

			imagesList.Add(dni);
        }

        public void AddLine(GrapeCity.SpreadBuilder.Imaging.LineInfo li)
        {
            LineObject FloatingLine = new LineObject();
            m_linelist.Add(FloatingLine);
            FloatingLine.head.colL = li.ColumnLeft;
            FloatingLine.head.dxL = li.dxL;
            FloatingLine.head.rwT = li.RowTop;
            FloatingLine.head.dyT = li.dyT;
            FloatingLine.head.colR = li.ColumnRight;
            FloatingLine.head.dxR = li.dxR;
            FloatingLine.head.rwB = li.RowBottom;
            FloatingLine.head.dyB = li.dyB;
            FloatingLine.tail.iqu = (byte)li.iQu;
            FloatingLine.biff8lineweight = li.Weight;
            // The weight is clamped to the range 0 to 3 for this field. The exact point value is
            // kept separately in biff8lineweight.
            FloatingLine.tail.lnw = (byte)pointstoBiff7lineweight(li.Weight);
            FloatingLine.tail.lns = (byte)li.Style;
            if (LineStyles.OldTransparent == li.Style)
            {
                // The old transparent style is written as 0xff, the value that newer readers treat
                // as transparent.
                FloatingLine.tail.lns = 0xff; //convert old transparent to new transparent.
            }
            FloatingLine.biff8linestyle = (int)li.Style;
			PaletteColor TC = (PaletteColor)li.Color;
			FloatingLine.biff8linecolor = TC;
			FloatingLine.colorIndex = ParentSheets.OwnerBook.GetColorIndexFromColor(TC);
			FloatingLine.tail.fAuto = (byte)(li.fAuto ? 1 : 0);
            // MoveSize sizes with the cells without the move flag. NoMoveNoSize sets neither flag.
            // Every other value, the default, moves the line without sizing it.
            switch (li.MoveType)
            {
                case SBFloatingMoveType.MoveSize:
                    {
                        FloatingLine.head.grbit.fMove = false;
                        FloatingLine.head.grbit.fAutoSize = true;
                    }
                    break;
                case SBFloatingMoveType.NoMoveNoSize:
                    {
                        FloatingLine.head.grbit.fMove = false;
                        FloatingLine.head.grbit.fAutoSize = false;
                    }
                    break;
                default:
                    {
                        FloatingLine.head.grbit.fMove = true;
                        FloatingLine.head.grbit.fAutoSize = false;
                    }
                    break;
            }
            // The low bits of es describe the arrowheads. A start arrowhead gives 2, a
            // SolidTransparent start gives 1, and 2 more is added when both ends share the same
            // style. For example, matching solid heads on both ends give 2 + 2 = 4.
            byte reserved = 0;
            if (li.StartAHStyle != LineArrowHeadStyles.None)
            {
                reserved = 2;
            }
            if (LineArrowHeadStyles.SolidTransparent == li.StartAHStyle)
            {
                reserved = 1;
            }
            if (li.StartAHStyle != LineArrowHeadStyles.None && li.StartAHStyle == li.EndAHStyle)
            {
                reserved += 2;
            }
            if (li.StartAHStyle != LineArrowHeadStyles.None)
            {
                FloatingLine.ah.hasstart = true;
            }
            FloatingLine.ah.startstyle = (byte)li.StartAHStyle;
            if (li.EndAHStyle != LineArrowHeadStyles.None)
            {
                FloatingLine.ah.hasend = true;
            }
            FloatingLine.ah.endstyle = (byte)li.EndAHStyle;
            FloatingLine.tail.es = reserved;
            FloatingLine.ah.startwidth = (byte)li.StartAHWidth;
            FloatingLine.ah.endwidth = (byte)li.EndAHWidth;
            // The start arrowhead width is packed from bit 4 and its length from bit 8. For
            // example, width 1 and length 2 add 0x10 and 0x200.
            FloatingLine.tail.es |= (ushort)((int)li.StartAHWidth << 4);
			FloatingLine.ah.startlength = (byte)li.StartAHLength;
			FloatingLine.ah.endlength = (byte)li.EndAHLength;
			FloatingLine.tail.es |= (ushort)((int)li.StartAHLength << 8);
        }

        internal int CountMSOObj()
        {
            // Images and lines are counted together because both are written as drawing objects.
            return imagesList.Count + m_linelist.Count;
        }

        private int pointstoBiff7lineweight(int points)
        {
            // Point weights at or above 3 map to 3, and anything below 1 maps to 0.
            if (points >= 3)
                return 3;
            if (points >= 2)
                return 2;
            if (points >= 1)
                return 1;
            return 0;
        }

        /// <summary>
        /// Merges a given range of cells. Sets the given cell as the origin of the merge and merges the 
        /// following cells to form the merge area.
        /// </summary>
        /// <param name="row">The 0-based row number of the cell at which to begin the merge group</param>
        /// <param name="column">The 0-based column number of the cell at which to begin the merge group</param>
        /// <param name="numberOfRowsToMerge">The number of rows the merge group will cover</param>
        /// <param name="numberOfColumnsToMerge">The number of columns the merge group will cover</param>
        internal void MergeCells(ushort row, ushort column, ushort numberOfRowsToMerge, ushort numberOfColumnsToMerge)
        {
            if (mergeAreasRecord == null)
            {
                mergeAreasRecord = new BiffMergedCells();
            }

            ushort iFirstRow;
            ushort iFirstCol;
            ushort iLastRow;
            ushort iLastCol;

            iFirstRow = row;
            iFirstCol = column;

            // The last row and column are the first plus the count, computed in ushort. For
            // example, row 2 with 3 rows gives a last row of 5. The sum wraps past 65535.
            iLastRow = (ushort)(iFirstRow + numberOfRowsToMerge);
            iLastCol = (ushort)(iFirstCol + numberOfColumnsToMerge);

            mergeAreasRecord.AddNew(iFirstRow, iLastRow, iFirstCol, iLastCol);
        }

        /// <summary>
        /// Determines is given cell is merged.
        /// </summary>
        /// <param name="row">Row of cell.</param>
        /// <param name="column">Column of cell.</param>
        /// <returns>Returns True if cell is merged. False if not merged.</returns>
        public bool IsMerged(int row, int column)
        {
            if (mergeAreasRecord == null)
            {
                return false;
            }
            // Areas are tested in insertion order. The search stops at the first area that
            // contains the cell.
            int c = mergeAreasRecord.Count;
            if (c > 0)
            {
                for (int i = 0; i < c; i++)
                {
                    if (mergeAreasRecord[i].ContainsCell(row, column))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Reverses the merging operation (if any) on the cell given. Thus, this cell can no longer
        /// be considered a part of a previously defined merge area.
        /// </summary>
        /// <param name="row">The row coordinate of the cell of interest</param>
        /// <param name="column">The column coordinate of the cell of interest</param>
        public void UnMergeCells(int row, int column)
        {
            if (mergeAreasRecord == null)
            {
                return;
            }
            int i;
            int c;
            c = mergeAreasRecord.Count;
            if (c > 0)
            {
                for (i = 0; i < c; i++)
                {
                    if (mergeAreasRecord[i].ContainsCell(row, column))
                    {
                        // Only the first area containing the cell is removed. If areas overlap,
                        // others that contain the same cell remain.
                        mergeAreasRecord.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        internal void SetFontStrikeOut(int row, int col, bool flag)
        {
            BiffCellBase cell = GetBiffCell(row, col, true);
            ushort iXFIndex = (ushort)cell.XFIndex;
            iXFIndex = ParentSheets.OwnerBook.XFTrans_SetFontStrikeOut(iXFIndex, flag);
            cell.XFIndex = iXFIndex;
        }

        internal bool GetFontStrikeOut(int row, int col)
        {
            ushort iXFIndex = GetXFIndex(row, col);
            return ParentSheets.OwnerBook.XF_GetFontStrikeOut(iXFIndex);
        }

        /// <summary>
        /// Validates a given DDSheet name
        /// </summary>
        /// <param name="name">The name to be examined</param>
        /// <returns>True if the name is valid, false if it something is wrong with the name</returns>
		private static bool VerifyName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			else if(name.Length > 31)
			{
				return false;
			}
			else if(name.IndexOfAny(DDSheet.NAME_INVALID_CHAR_ARRAY) != -1)
			{
				return false;
			}
			return true;
		}
        #endregion
	}
}
