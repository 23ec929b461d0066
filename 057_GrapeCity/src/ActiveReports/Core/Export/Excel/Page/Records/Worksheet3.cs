using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	/// <summary>
	///  Contains page setup information
	/// </summary>
	internal class PageSetup
	{
		/// <summary>
		/// Creates a new PageSetup. Only internal use
		/// </summary>
		/// <param name="worksheet">Worksheet that owns the page setup.</param>
		internal PageSetup(Worksheet3 worksheet) { this.worksheet = worksheet; }
        internal bool IsModified;

		/// <summary>
		/// The print area as an A1 address. It is kept with the page setup; no Print_Area name is
		/// written for it.
		/// </summary>
		public string PrintArea { get; set; }

		private bool blackAndWhite = false;
		private Worksheet3 worksheet;
		private double bottomMargin = 1.5;
		private string centerFooter = "";
		private string centerHeader = "";
		private bool centerHorizontally = false;
		private bool centerVertically = false;
		private bool draft = false;
		private int firstPageNumber = 1;
		private int fitToPagesTall = 1;
		private int fitToPagesWide = 1;
		private double footerMargin = 0.5;
		private double headerMargin = 0.5;
		private string leftFooter = "";
		private string leftHeader = "";
		private double leftMargin = 1.5;
		private SharpCells.PageOrientation pageOrientation = SharpCells.PageOrientation.Portrait;
        private SharpCells.PaperSize paperSize = SharpCells.PaperSize.A4;
        private SharpCells.PrintLocation printComments = SharpCells.PrintLocation.NoComments;
        private bool printGridlines = false;
		private bool printHeadings = false;
		private SharpCells.Order order;
		private bool printNotes = false;
		private int printQuality = 300;
		private string rightFooter = "";
		private string rightHeader = "";
        private SharpCells.PrintError printError;
		private double rightMargin = 1.5;
		private double topMargin = 1.5;
		private int zoom = 100;

        /// <summary>
        /// Gets or sets a value indicating whether to print the worksheet in black and white. 
        /// [<see cref="FillPattern"/>]
        /// All patterns are filled with a light gray, and all formatted colors appear 
        /// in black or white, creating the distinction of light and solid regions.
        /// </summary>
        public bool BlackAndWhite
		{
			get{ return blackAndWhite; }
			set{ blackAndWhite = value; }
		}
        /// <summary>
        /// Gets or sets the distance, in points, between the bottom edge of the page and the bottom boundaries of page contents.
        /// </summary>
        public double BottomMargin
		{
			get{ return bottomMargin; }
			set{ bottomMargin = value; }
		}
        /// <summary>
        /// Gets or sets the printing center footers left, space, center, space, right.
        /// The center of the page footer is 15 points above the bottom of the page, and at the page center.
        /// Center footers can include the variables &amp;[Page], &amp;[Pages], etc. to show the page number and other similar attributes.
        /// Changing the text in this property changes the text in the Custom predefined footers.
        /// </summary>
        public string CenterFooter
		{
			get{ return centerFooter; }
			set{ centerFooter = value; }
		}
        /// <summary>
        /// Gets or sets the printing center headers, left, space, center, space, right.
        /// The center of the page header is 15 points below the top of the page, and at the page center.
        /// Center headers can include the variables &amp;[Page], &amp;[Pages], etc. to show the page number and other similar attributes.
        /// Changing the text in this property changes the text in the Custom predefined headers.
        /// </summary>
        public string CenterHeader
		{
			get{ return centerHeader; }
			set{ centerHeader = value; }
		}
        /// <summary>
        /// Gets or sets a value indicating if pages are to be printed centered horizontally
        /// </summary>
        public bool CenterHorizontally
		{
			get{ return centerHorizontally; }
			set{ centerHorizontally = value; }
		}
        /// <summary>
        /// Gets or sets a value indicating if pages are to be printed centered vertically
        /// </summary>
        public bool CenterVertically
		{
			get{ return centerVertically; }
			set{ centerVertically = value; }
		}
        /// <summary>
        /// Draft quality flag
        /// If True, the document is printed at a draft level, without graphics, and excluding other items determined by the printing application.
        /// </summary>
        public bool Draft
		{
			get{ return draft; }
			set{ draft = value; }
		}
        /// <summary>
        /// Sets and gets the page number to use for the first page that prints.
        /// </summary>
        public int FirstPageNumber
		{
			get{ return firstPageNumber; }
			set{ firstPageNumber = value; }
		}
        /// <summary>
        /// Gets or sets the number of pages tall that the spreadsheet is printed on when fit-to-page printing is enabled.
        /// </summary>
        public int FitToPagesTall
		{
			get{ return fitToPagesTall; }
			set{ fitToPagesTall = value; }
		}
        /// <summary>
        /// Gets or sets the number of pages wide that the spreadsheet is printed on when fit-to-page printing is enabled.
        /// </summary>
        public int FitToPagesWide
		{
			get{ return fitToPagesWide; }
			set{ fitToPagesWide = value; }
		}
        /// <summary>
        /// Gets or sets the distance, in points, between the bottom of the printed page contents and the footer.
        /// </summary>
        public double FooterMargin
		{
			get{ return footerMargin; }
			set{ footerMargin = value; }
		}
        /// <summary>
        /// Gets or sets the distance, in points, between the top of the printed page contents and the header.
        /// </summary>
        public double HeaderMargin
		{
			get{ return headerMargin; }
			set{ headerMargin = value; }
		}
        /// <summary>
        /// Gets or sets the printing left footers left, space, center, space, right.
        /// The left of the page footer is .25 inches from the left and .5 inches from the bottom of the page. Left footers can include the variables &amp;[Page], &amp;[Pages], etc to show the page number and other similar attributes.
        /// Changing the text in this property changes the text in the Custom predefined footers.
        /// </summary>
        public string LeftFooter
		{
			get{ return leftFooter; }
			set{ leftFooter = value; }
		}
        /// <summary>
        /// Gets or sets the printing left headers left, space, center, space, right.
        /// The left of the page header is .25 inches from the left and .5 inches from the top of the page.
        /// Left headers can include the variables &amp;[Page], &amp;[Pages], etc. to show the page number and other similar attributes.
        /// Changing the text in this property changes the text in the Custom predefined headers.
        /// </summary>
        public string LeftHeader
		{
			get{ return leftHeader; }
			set{ leftHeader = value; }
		}
        /// <summary>
        /// Specifies the left edge, in points, of the document for printing.
        /// </summary>
        public double LeftMargin
		{
			get{ return leftMargin; }
			set{ leftMargin = value; }
		}
        /// <summary>
        /// Gets or sets the page printing order (PrintDirection).
        /// </summary>
        public SharpCells.Order Order
		{
			get{ return order; }
			set{ order = value; }
		}
        /// <summary>
        /// Gets or sets the orientation mode for printing the worksheet page.
        /// </summary>
        public SharpCells.PageOrientation PageOrientation
		{
			get{ return pageOrientation; }
			set{ pageOrientation = value; }
		}
        /// <summary>
        /// Gets or sets the paper size that is used when printing the worksheet.
        /// </summary>
        public SharpCells.PaperSize PaperSize
		{
			get{ return paperSize; }
			set{ paperSize = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating what to do with the comments.
        /// </summary>
        public SharpCells.PrintLocation PrintComments
		{
			get{ return printComments; }
			set
			{
				printComments = value;
				// Setting the comment location also drives PrintNotes: any value other than
				// NoComments turns notes on. Setting PrintNotes on its own does not change
				// PrintComments.
				if (value == SharpCells.PrintLocation.NoComments)
					this.PrintNotes = false;
				else
					this.PrintNotes = true;
			}
		}
        /// <summary>
        /// Gets or sets value indicating what to do with the formula errors (e.g. #NAME).
        /// </summary>
        public SharpCells.PrintError PrintError
		{
			get{ return printError; }
			set{ printError = value; }
		}
        /// <summary>
        /// Gets or sets a value indicating whether the Gridlines should be printed.
        /// </summary>
        public bool PrintGridlines
		{
			get{ return printGridlines; }
			set{ printGridlines = value; }
		}
        /// <summary>
        /// Gets or sets a value indicating whether the row and column headings should be printed.
        /// </summary>
        public bool PrintHeadings
		{
			get{ return printHeadings; }
			set{ printHeadings = value; }
		}
        /// <summary>
        ///  if comments are printed setting to false means comments are printed at their places beneath the cells
        /// </summary>
        public bool PrintNotes
		{
			get{ return printNotes; }
			set{ printNotes = value; }
		}
        /// <summary>
        /// Sets or gets the printing quality. 300 - very good, 600 - max
        /// </summary>
        public int PrintQuality
		{
			get{ return printQuality; }
			set{ printQuality = value; }
		}
        /// <summary>
        /// Gets or sets the printing right footers left, space, center, space, right.
        /// The right of the page footer is .25 inches from the right and .5 inches from the bottom of the page. Right footers can include the variables &amp;[Page], &amp;[Pages], etc. to show the page number and other similar attributes.
        /// Changing the text in this property changes the text in the Custom predefined footers.
        /// </summary>
        public string RightFooter
		{
			get{ return rightFooter; }
			set{ rightFooter = value; }
		}
        /// <summary>
        /// Gets or sets the printing right headers left, space, center, space, right.
        /// The right of the page header is .25 inches from the right and .5 inches from the top of the page.
        /// Right headers can include the variables &amp;[Page], &amp;[Pages], etc. to show the page number and other similar attributes.
        /// Changing the text in this property changes the text in the Custom predefined headers.
        /// </summary>
        public string RightHeader
		{
			get{ return rightHeader; }
			set{ rightHeader = value; }
		}

        /// <summary>
        /// Gets or sets the distance, in points, between the right edge of the page and the right boundaries of the page contents.
        /// </summary>
        public double RightMargin
		{
			get{ return rightMargin; }
			set{ rightMargin = value; }
		}
        /// <summary>
        /// Specifies the top edge, in points, of the document for printing.
        /// </summary>
        public double TopMargin
		{
			get{ return topMargin; }
			set{ topMargin = value; }
		}
        /// <summary>
        /// Gets or sets the percentage of normal size that the spreadsheet is printed when not using fit-to-page printing.
        /// </summary>
        public int Zoom
		{
			get{ return zoom; }
			set{ zoom = value; }
		}
	}

	/// <summary>
	/// Object used to represent split pane freeze position for private use
	/// </summary>
	internal class SheetPane
	{
        /// <summary>
        /// Gets or sets the zero-based column number of the cell that represents the initial position of the first pane in a frozen window on a worksheet.
        /// </summary>
        public int X
		{
			get{ return x; }
			set{ x = value; }
		}
        /// <summary>
        /// Gets or sets the zero-based column number of the cell that represents the split position of the second pane in a split or frozen window on a worksheet.
        /// </summary>
        public int Y
		{
			get{ return y; }
			set{ y = value; }
		}
        /// <summary>
        /// Gets or sets the zero-based index of the first row visible in the bottom pane of a window that's split into two or more panes.
        /// </summary>
        public int TopVisibleRowInBottomPane
		{
			get{ return topVisibleRowInBottomPane; }
			set{ topVisibleRowInBottomPane = value; }
		}
        /// <summary>
        /// Gets or sets the zero-based index of the first column visible in the right pane of a window that's split into two or more panes.
        /// </summary>
        public int LeftVisibleColumnInRightPane
		{
			get{ return leftVisibleColumnInRightPane; }
			set{ leftVisibleColumnInRightPane = value; }
		}
        /// <summary>
        /// Gets or sets the pane that will contain the active sheet in a split or frozen window.
        /// </summary>
        public ActivePane ActivePane
		{
			get{ return activePane; }
			set{ activePane = value; }
		}
		int x = 0;
		int y = 0;
		int topVisibleRowInBottomPane = 0;
		int leftVisibleColumnInRightPane = 0;
		ActivePane activePane;
		/// <summary>
		/// Creates a spliting pane, only for internal use
		/// </summary>
		public SheetPane()
		{
		}
	}

	/// <summary>
	/// Secure Options
	/// </summary>
	internal class SheetProtection
	{
		bool allowFormattingCells;
		bool allowFormattingColumns;
		bool allowFormattingRows;
		bool allowInsertingColumns;
		bool allowInsertingRows;
		bool allowInsertingHyperlinks;
		bool allowDeletingColumns;
		bool allowDeletingRows;
		bool allowSorting;
		bool allowFiltering;
		bool allowUsingPivotTables;

		/// <summary>
		/// Creates the ProtectOptions object.
		/// </summary>
		public SheetProtection(bool allowFormattingCells,
			bool allowFormattingColumns,
			bool allowFormattingRows,
			bool allowInsertingColumns,
			bool allowInsertingRows,
			bool allowInsertingHyperlinks,
			bool allowDeletingColumns,
			bool allowDeletingRows,
			bool allowSorting,
			bool allowFiltering,
			bool allowUsingPivotTables)
		{
			this.allowFormattingCells = allowFormattingCells;
			this.allowFormattingColumns = allowFormattingColumns;
			this.allowFormattingRows = allowFormattingRows;
			this.allowInsertingColumns = allowInsertingColumns;
			this.allowInsertingHyperlinks = allowInsertingHyperlinks;
			this.allowDeletingColumns = allowDeletingColumns;
			this.allowDeletingRows = allowDeletingRows;
			this.allowSorting = allowSorting;
			this.allowFiltering = allowFiltering;
			this.allowUsingPivotTables = allowUsingPivotTables;
			this.allowInsertingRows = allowInsertingRows;
		}

		/// <summary>
		/// Allow formatting cells
		/// </summary>
		public bool AllowFormattingCells
		{
			get{ return allowFormattingCells; }
			set{ allowFormattingCells = value; }
		}

		/// <summary>
		/// Allow formatting columns
		/// </summary>
		public bool AllowFormattingColumns
		{
			get{ return allowFormattingColumns; }
			set{ allowFormattingColumns = value; }
		}

		/// <summary>
		/// Allow formatting rows
		/// </summary>
		public bool AllowFormattingRows
		{
			get{ return allowFormattingRows; }
			set{ allowFormattingRows = value; }
		}

		/// <summary>
		/// Allow inserting columns
		/// </summary>
		public bool AllowInsertingColumns
		{
			get{ return allowInsertingColumns; }
			set{ allowInsertingColumns = value; }
		}

		/// <summary>
		/// Allow inserting rows
		/// </summary>
		public bool AllowInsertingRows
		{
			get{ return allowInsertingRows; }
			set{ allowInsertingRows = value; }
		}

		/// <summary>
		/// Allow inserting hyperlinks
		/// </summary>
		public bool AllowInsertingHyperlinks
		{
			get{ return allowInsertingHyperlinks; }
			set{ allowInsertingHyperlinks = value; }
		}

		/// <summary>
		/// Allow deleting columns
		/// </summary>
		public bool AllowDeletingColumns
		{
			get{ return allowDeletingColumns; }
			set{ allowDeletingColumns = value; }
		}

		/// <summary>
		/// Allow deleting rows
		/// </summary>
		public bool AllowDeletingRows
		{
			get{ return allowDeletingRows; }
			set{ allowDeletingRows = value; }
		}

		/// <summary>
		/// Allow sorting
		/// </summary>
		public bool AllowSorting
		{
			get{ return allowSorting; }
			set{ allowSorting = value; }
		}

		/// <summary>
		/// Allow filtering (data list)
		/// </summary>
		public bool AllowFiltering
		{
			get{ return allowFiltering; }
			set{ allowFiltering = value; }
		}

		/// <summary>
		/// Allow using pivot tables
		/// </summary>
		public bool AllowUsingPivotTables
		{
			get{ return allowUsingPivotTables; }
			set{ allowUsingPivotTables = value; }
		}
	}

	/// <summary>
	/// Base class for all shapes
	/// </summary>
	internal abstract class DrawingShape: ICloneable
	{
		/// <summary>
		/// Marks whether shape is picture
		/// </summary>
		public bool IsPicture=true;
		
		/// <summary>
		/// Gets the shape type
		/// </summary>
		public GrapeCity.SharpCells.ShapeType ShapeType;
		
        protected DrawingShape()
		{
		}

		/// <summary>
		/// Subclasses return their own copy. The anchor fields here are plain ints, so they are
		/// copied along with the object.
		/// </summary>
		public abstract object Clone();

		/// <summary>
		///  Zero-based index of the row that the left edge of the current shape is in.
		/// </summary>
		public virtual int FirstRow 
		{
			get{ return firstRow; }
			set{ firstRow = value; }
		}

		/// <summary>
		/// The zero-based horizontal offset from the left edge of FirstColumn to the left edge of the current shape, measured in 1 / 1024 of a cell width.
		/// </summary>
		public virtual int LeftInCell 
		{
			get{ return leftInCell; }
			set{ leftInCell = value; }
		}

		/// <summary>
		/// Zero-based index of the column that the left edge of the current shape is in.
		/// </summary>
		public virtual int FirstColumn 
		{
			get{ return firstColumn; }
			set{ firstColumn = value; }
		}

		/// <summary>
		/// The zero-based horizontal offset from the top edge of FirstRow to the top edge of the current shape, measured in 1 / 256 of a cell height.
		/// </summary>
		public virtual int TopInCell 
		{
			get{ return topInCell; }
			set{ topInCell = value; }
		}

		/// <summary>
		/// Zero-based index of the row that the right edge of the current shape is in.
		/// </summary>
		public virtual int LastRow 
		{
			get{ return lastRow; }
			set{ lastRow = value; }
		}

		/// <summary>
		/// The zero-based horizontal offset from the left edge of LastRow to the bottom edge of the current shape, measured in 1 / 256 of a cell height.
		/// </summary>
		public virtual int BottomInCell 
		{
			get{ return bottomInCell; }
			set{ bottomInCell = value; }
		}

		/// <summary>
		/// Zero-based index of the column that the right edge of the current shape is in.
		/// </summary>
		public virtual int LastColumn 
		{
			get{ return lastColumn; }
			set{ lastColumn = value; }
		}

		/// <summary>
		///  The zero-based horizontal offset from the left edge of LastColumn to the right edge of the current shape, measured in 1 / 1024 of a cell width.
		/// </summary>
		public virtual int RightInCell 
		{
			get{ return rightInCell; }
			set{ rightInCell = value; }
		}

		/// <summary>
		/// The shape ID.
		/// </summary>
		public virtual int ShapeId 
		{
			get{ return shapeId; }
			set{ shapeId = value; }
		}

		private int firstRow = 0;
		private int leftInCell = 0;
		private int firstColumn = 0;
		private int topInCell = 0;
		private int lastRow = 0;
		private int bottomInCell = 0;
		private int lastColumn = 0;
		private int rightInCell = 0;
		private int shapeId=0;
		
	}

    /// <summary>
    /// Class that represents Microsoft Office Drawing 97 (only child anchor).
    /// </summary>
    internal class ClientAnchorReader
    {
        private MemoryStream stream;
        private BinaryReader reader;
        private BinaryWriter writer;
        private readonly bool isValid;
        private int firstRowOffset;
        private int lastRowOffset;
        private int firstColumnOffset;
        private int lastColumnOffset;
        /// <summary>
        /// Record types treated as containers, which the search descends into rather than skips.
        /// </summary>
        private ushort[] containerRecordTypes = new ushort[] { 0xF002, 0xF003, 0xF004, 0xF005 };



        /// <summary>
        /// Initializes a OfficeDrawing97 instance.
        /// </summary>
        /// <param name="shapeData">Shape data (drawing container) of MSODRAWING record.</param>
        public ClientAnchorReader(byte[] shapeData)
        {
            // The reader and writer share one MemoryStream over the caller's array. Every setter
            // therefore patches the passed shapeData in place, and the array cannot grow.
            stream = new MemoryStream(shapeData);
            reader = new BinaryReader(stream);
            writer = new BinaryWriter(stream);
            // The anchor position is located once at construction. Later property calls only seek
            // to the cached offsets and never re-scan.
            isValid = FindClientAnchorPos(0);
        }



        /// <summary>
        /// Walks Office Drawing records, each with an 8-byte header: a ushort that is skipped, a
        /// ushort type and an int body length. The walk stops at the first ClientAnchor found. On
        /// success, the reader is left just past that anchor's header.
        /// </summary>
        private bool FindClientAnchorPos(long position)
        {
            ushort rt = 0;
            int rl = 0;

            reader.BaseStream.Position = position;

            while (rt != (ushort)MsoRecords.ClientAnchor
                    && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                reader.ReadUInt16(); // row and type of record can be ignored
                rt = reader.ReadUInt16();
                rl = reader.ReadInt32();

                // A container's body is a sequence of further records, so the search descends into
                // it instead of skipping its length. The nested search scans on to the end of the
                // stream, not just to the container's end.
                if (IsContainerRecord(rt))
                {
                    if (FindClientAnchorPos(reader.BaseStream.Position))
                    {
                        return true;
                    }
                    else
                    {
                        // If the nested search found nothing, it has already run to the end of the
                        // stream, so the loop condition ends the outer scan as well.
                        continue;
                    }
                }
                else if (rt != (ushort)MsoRecords.ClientAnchor)
                {
                    // Non-container records are skipped whole by their declared length. If the
                    // length exceeds the remaining data, the read stops at the end of the stream
                    // and the loop ends.
                    reader.ReadBytes(rl);
                }
            }
            if (rt == (ushort)MsoRecords.ClientAnchor)
            {
                // The first 2 bytes of the anchor body are skipped. Four 4-byte fields follow in
                // the order first column, first row, last column, last row. Each field is a ushort
                // cell index followed by a short offset within that cell, which is why each
                // in-cell property reads at its field offset plus 2. Example: if the body starts
                // at 100, then first column is at 102, first row at 106, last column at 110 and
                // last row at 114.
                firstColumnOffset = (int)reader.BaseStream.Position + 2;
                firstRowOffset = firstColumnOffset + 4;
                lastColumnOffset = firstRowOffset + 4;
                lastRowOffset = lastColumnOffset + 4;
                return true;
            }
            else
            {
                return false;
            }
        }



        private bool IsContainerRecord(ushort type)
        {
            if (Array.IndexOf<ushort>(containerRecordTypes, type) != -1)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Gets the zero-based index of the row that the left edge of current shape is in.
        /// </summary>
        public ushort FirstRow
        {
            get
            {
                // Each accessor seeks before reading or writing because the reader and writer
                // share one stream position. Never rely on the position left by a previous call.
                reader.BaseStream.Position = firstRowOffset;
                return reader.ReadUInt16();
            }
            set
            {
                writer.BaseStream.Position = firstRowOffset;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Gets the zero-based index of the row that the right edge of current shape is in.
        /// </summary>
        public ushort LastRow
        {
            get
            {
                reader.BaseStream.Position = lastRowOffset;
                return reader.ReadUInt16();
            }
            set
            {
                writer.BaseStream.Position = lastRowOffset;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Gets the zero-based index of the column that the left edge of current shape is in.
        /// </summary>
        public ushort FirstColumn
        {
            get
            {
                reader.BaseStream.Position = firstColumnOffset;
                return reader.ReadUInt16();
            }
            set
            {
                writer.BaseStream.Position = firstColumnOffset;
                writer.Write(value);
            }
        }


        /// <summary>
        /// Sets the zero-based index of the column that the right edge of current shape is in.
        /// </summary>
        public ushort LastColumn
        {
            get
            {
                reader.BaseStream.Position = lastColumnOffset;
                return reader.ReadUInt16();
            }
            set
            {
                writer.BaseStream.Position = lastColumnOffset;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Gets the zero-based horizontal offset from the top edge of 
        /// FirstRow the current shape, measured in 1 / 256 cell height.
        /// </summary>
        public short TopInCell
        {
            get
            {
                reader.BaseStream.Position = firstRowOffset + 2;
                return reader.ReadInt16();
            }
            set
            {
                writer.BaseStream.Position = firstRowOffset + 2;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Gets the zero-based horizontal offset from the left edge of 
        /// FirstColumn to the current shape, measured in 1 / 1024 cell width.
        /// </summary>
        public short LeftInCell
        {
            get
            {
                reader.BaseStream.Position = firstColumnOffset + 2;
                return reader.ReadInt16();
            }
            set
            {
                writer.BaseStream.Position = firstColumnOffset + 2;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Sets the zero-based horizontal offset to the left edge of 
        /// LastRow the current shape, measured in 1 / 256 cell height.
        /// </summary>
        public short BottomInCell
        {
            get
            {
                reader.BaseStream.Position = lastRowOffset + 2;
                return reader.ReadInt16();
            }
            set
            {
                writer.BaseStream.Position = lastRowOffset + 2;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Sets the zero-based horizontal offset to the right edge of 
        /// LastColumn the current shape, measured in 1 / 1024 cell width.
        /// </summary>
        public short RightInCell
        {
            get
            {
                reader.BaseStream.Position = lastColumnOffset + 2;
                return reader.ReadInt16();
            }
            set
            {
                writer.BaseStream.Position = lastColumnOffset + 2;
                writer.Write(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the object contains valid data.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid;
            }
        }

        private enum MsoRecords : ushort
        {
            ClientAnchor = 0xF010
        }
    }

	/// <summary>
	/// Represents a sheet of the workbook.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class Worksheet3
	{
		protected Workbook3 workbook;
		private RecordStore records;
		internal SharpCells.SheetType sheetType;
		internal int sheetIndex;
		private string name;
		internal string codeName;
		private SharpCells.SheetVisibility visibility = SharpCells.SheetVisibility.SheetVisible;
		private string header;
		private string footer;
		private short hCenter;
		private short vCenter;
		private PageSetup pageSetup;
		private int minRow;
		private int maxRow;
		private short minCol;
		private short maxCol;
		internal bool protectContents;
		internal bool protectDrawingObjects;
		internal ushort sheetCode;
		/// <summary>
		/// The list is created once and never replaced. Callers add to the returned list directly.
		/// </summary>
		private readonly IList<SheetViewSettings> shapes = new List<SheetViewSettings>();

		/// <summary>
		/// Creates a sheet attached to the specified workbook.
		/// </summary>
		public Worksheet3(Workbook3 workbook)
		{
			this.workbook = workbook;
		}

		/// <summary>
		/// Creates a sheet without a workbook.
		/// </summary>
		public Worksheet3()
		{
		}

		/// <summary>
		/// Gets the containing workbook.
		/// </summary>
		public Workbook3 Workbook
		{
			get{ return workbook; }
		}

		/// <summary>
		/// Gets the store of unknown records, creating it on first use.
		/// </summary>
		internal RecordStore Records
		{
			get
			{
				// The store is created lazily, so code holding the private field directly may see
				// null until Records is first read.
				if (records == null)
					records = new RecordStore();
				return records;
			}
		}

		/// <summary>
		/// Gets or sets the type of the sheet.
		/// </summary>
		internal SharpCells.SheetType Kind
		{
			get{ return sheetType; }
			set{ sheetType = value; }
		}

		/// <summary>
		/// Gets the index of the sheet.
		/// </summary>
		public int Index
		{
			get{ return sheetIndex; }
		}

		/// <summary>
		/// Gets or sets the sheet name and notifies the workbook about the change.
		/// </summary>
		public string Name
		{
			get{ return name; }
			set
			{
				// The old name is captured before assignment so the workbook re-keys its name
				// lookups and the event carries both names. The workbook must be set.
				string oldName = name;
				name = value;
				if (oldName != null)
					workbook.OnSheetNameChanged(oldName, name);
				workbook.RaiseSheetNameChanged(new NameChangedEventArgs(oldName, name));
			}
		}

		/// <summary>
		/// Gets the code name of the sheet.
		/// </summary>
		public string CodeName
		{
			get{ return codeName; }
		}

		/// <summary>
		/// Gets or sets the visibility of the sheet. At least one sheet must stay visible.
		/// </summary>
		internal SharpCells.SheetVisibility Visibility
		{
			get{ return visibility; }
			set
			{
				// Hiding a sheet is refused unless at least one other sheet is currently visible.
				// Making a sheet visible is always allowed. The check runs against the current
				// states of the other sheets.
				bool hasVisibleSheet = false;
				if (value != SharpCells.SheetVisibility.SheetVisible)
				{
					// This branch needs a non-null Workbook. A sheet made with the parameterless
					// constructor throws here when set to anything other than visible.
					foreach (Worksheet3 sheet in Workbook.Sheets)
					{
						if (sheet != this && sheet.Visibility == SharpCells.SheetVisibility.SheetVisible)
							hasVisibleSheet = true;
					}
				}
				else
					hasVisibleSheet = true;

				// The new value is stored only after the check passes, so a rejected change leaves
				// the visibility untouched.
				if (!hasVisibleSheet)
					throw new ApplicationException(ResourceStrings.GetString("Invisible"));
				visibility = value;
			}
		}

		/// <summary>
		/// Gets or sets the header text.
		/// </summary>
		public string Header
		{
			get{ return header; }
			set{ header = value; }
		}

		/// <summary>
		/// Gets or sets the footer text.
		/// </summary>
		public string Footer
		{
			get{ return footer; }
			set{ footer = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal centering flag.
		/// </summary>
		public short HCenter
		{
			get{ return hCenter; }
			set{ hCenter = value; }
		}

		/// <summary>
		/// Gets or sets the vertical centering flag.
		/// </summary>
		public short VCenter
		{
			get{ return vCenter; }
			set{ vCenter = value; }
		}

		/// <summary>
		/// Gets the page setup, creating it on first use.
		/// </summary>
		internal PageSetup PageSetup
		{
			get
			{
				// The page setup is created lazily. Chart sheets get landscape orientation on
				// creation, and only on creation; changing the kind later does not alter an
				// existing page setup.
				if (pageSetup == null)
				{
					pageSetup = new PageSetup(this);
					if (sheetType == SharpCells.SheetType.Chart)
					{
						pageSetup.PageOrientation = SharpCells.PageOrientation.Landscape;
						pageSetup.PaperSize = SharpCells.PaperSize.A4;
					}
				}
				return pageSetup;
			}
		}

		/// <summary>
		/// Gets or sets the first used row.
		/// </summary>
		public int MinRow
		{
			get{ return minRow; }
			set{ minRow = value; }
		}

		/// <summary>
		/// Gets or sets the last used row; limited to 65536.
		/// </summary>
		public int MaxRow
		{
			get{ return maxRow; }
			// Values above 65536 are clamped silently instead of rejected. For example, setting
			// 70000 stores 65536. No lower bound is applied.
			set{ maxRow = Math.Min(65536, value); }
		}

		/// <summary>
		/// Gets or sets the first used column.
		/// </summary>
		public short MinCol
		{
			get{ return minCol; }
			set{ minCol = value; }
		}

		/// <summary>
		/// Gets or sets the last used column.
		/// </summary>
		public short MaxCol
		{
			get{ return maxCol; }
			set{ maxCol = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the contents are protected.
		/// </summary>
		public bool ProtectContents
		{
			get{ return protectContents; }
		}

		/// <summary>
		/// Gets a value indicating whether the drawing objects are protected.
		/// </summary>
		public bool ProtectDrawingObjects
		{
			get{ return protectDrawingObjects; }
		}

		/// <summary>
		/// Computes the 16-bit hash of the specified text.
		/// </summary>
		internal static ushort ComputeNameHash(string text)
		{
			// Hashes the UTF-8 bytes of the name, not its UTF-16 chars, so a non-ASCII name gives
			// a different result than a per-char hash would. The buffer allows 4 bytes per char,
			// which is enough for any UTF-8 output, so the encoder never runs out of room.
			Encoding encoding = Encoding.UTF8;
			byte[] bytes = new byte[4 * text.Length];
			// The count of bytes actually written, not the buffer size, drives the loop and the
			// final mix. Trailing unused buffer bytes must not be hashed.
			ushort length = (ushort)encoding.GetEncoder().GetBytes(text.ToCharArray(), 0, text.Length, bytes, 0, true);
			ushort hash = 0;
			ushort position = 0;
			// Each byte is rotated by its 1-based position before being XORed in. This makes the
			// hash order-sensitive, so "AB" and "BA" hash differently. Worked example for "A":
			// byte 0x41 is rotated by 1 to 0x82, XOR length 1 gives 0x83, and XOR 0xCE4B gives
			// 0xCEC8.
			while (position < length)
			{
				// The increment must come before the call: the first byte is read at index 0 but
				// rotated by 1, never by 0.
				position++;
				hash ^= RotateBits(bytes[position - 1], position);
			}
			// Mixing in the byte length separates inputs whose rotated bytes happen to XOR to the
			// same value but differ in length.
			hash ^= length;
			hash ^= 0xCE4B;
			return hash;
		}

		private static ushort RotateBits(ushort value, ushort count)
		{
			// Bit 15 is kept fixed and only the low 15 bits rotate. For byte-sized inputs the high
			// bit is always 0, so the result stays within 15 bits before the final XORs.
			ushort highBit = (ushort)(value & 0x8000);
			// The left shift and the right shift by (15 - count) together rotate within 15 bits,
			// and the 0x7FFF mask drops whatever spilled into bit 15 or above. With value 0x41 and
			// count 1 this gives 0x82.
			return (ushort)((ushort)((ushort)(value << count | value >> (15 - count)) & 0x7FFF) | highBit);
		}

		/// <summary>
		/// Gets the shapes of the sheet.
		/// </summary>
		internal IList<SheetViewSettings> Shapes2
		{
			get{ return shapes; }
		}
	}

	/// <summary>
	/// Object that stores all unknown records in a uniform way for <see cref="Workbook3"/>. For internal use.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RecordStore
	{
		/// <summary>
		/// Keys are boxed shorts. Lookups must also use short, because a boxed int with the same
		/// value is a different key.
		/// </summary>
		Hashtable recordsByLastKnown = new Hashtable();

		/// <summary>
		/// Default.
		/// </summary>
		public RecordStore()
		{
		}

		/// <summary>
		/// Stores unknown record.
		/// </summary>
		/// <param name="id">Unknown record id.</param>
		/// <param name="size">Unknown record size.</param>
		/// <param name="lastKnown">Last known record id. This record goes after last known record.</param>
		/// <param name="data">Unknown record data.</param>
		public void Store(short id, short size, short lastKnown, byte[] data)
		{
			// Unknown records are grouped under the id of the known record they followed. Within a
			// group they keep insertion order, so they can be written back in their original
			// sequence.
			if (recordsByLastKnown[lastKnown] == null)
				recordsByLastKnown[lastKnown] = new ArrayList();

			((ArrayList)recordsByLastKnown[lastKnown]).Add(new RecordEntry(size, id, data));
		}

		/// <summary>
		/// Restores information about unknown records.
		/// </summary>
		/// <param name="id">Last known record id.</param>
		/// <returns>ArrayList of <see cref="RecordEntry"/>.</returns>
		public ArrayList Restore(short id)
		{
			// Returns null, not an empty list, when nothing was stored after the given id. Callers
			// must check for null.
			return (ArrayList)recordsByLastKnown[id];
		}

		internal class RecordEntry
		{ 
			/// <summary>
			/// Default.
			/// </summary>
			public RecordEntry(short size, short id, byte[] data)
			{
				this.data = data;
				this.id = id;
				this.size = size;
			}
			/// <summary>
			/// Empty.
			/// </summary>
			public RecordEntry()
			{
				size = 0;
				data = null;
				id = 0;
			}

			/// <summary>
			/// Gets and sets the size of the record.
			/// </summary>
			public short Size
			{
				get{ return size; }
				set{ size = value; }
			}
			/// <summary>
			/// Gets and sets the id of the record.
			/// </summary>
			public short Id
			{
				get{ return id; }
				set{ id = value; }
			}
			/// <summary>
			/// Gets and sets data of the record.
			/// </summary>
			public byte[] Data
			{
				get{ return data; }
				set{ data = value; }
			}

			private short size;
			private short id;
			private byte[] data;
		}
	}

	/// <summary>
	/// Represents a style.
	/// </summary>
	internal abstract class StyleBase
	{
        /// <summary>
        /// Gets a value indicating the name of this style.
        /// Built-in styles start with '@'.
        /// </summary>
        public abstract string Name { get; set; }

        public StyleBase(CellFormat2 styleXf)
        {
            this.styleXf = styleXf;
            // The link is two-way: constructing a style attaches it to its format record. The
            // StyleXf setter does not update the back-reference.
            styleXf.Style = this;
        }

        /// <summary>
        /// Gets a reference to the attached StyleXf object.
        /// </summary>
        public CellFormat2 StyleXf
        {
            get
            {
                return styleXf;
            }
            set
            {
                styleXf = value;
            }
        }

        /// <summary>
        /// Gets a reference to the containing workbook.
        /// </summary>
        public Workbook3 Workbook
        {
            get
            {
                // The workbook is reached through the format record, so it depends on StyleXf
                // being set.
                return styleXf.Workbook;
            }
        }

        private CellFormat2 styleXf;
	}

	/// <summary>
	/// Represents a collection of <see cref="StyleBase"/>.
	/// </summary>
    internal class StyleCollection : IEnumerable
	{
		Workbook3 workbook;

        /// <summary>
        /// Constructs a style collection and attaches it to the specified workbook.
        /// </summary>
        /// <param name="workbook">Workbook associated with the style collection.</param>
        public StyleCollection(Workbook3 workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// Gets the workbook associated with the style collection.
        /// </summary>
        internal Workbook3 Workbook
        {
            get
            {
                return workbook;
            }
        }

		/// <summary>
		/// Gets a value indicating the number of all styles (including built-in styles).
		/// </summary>
		public int Count
		{
			get{ return styles.Count; }
		}

		/// <summary>
		/// Gets a style by the specified name.
		/// </summary>
		public StyleBase this[string name]
		{
			get
			{
				// Only the two hyperlink styles are created on demand. Any other unknown name
				// returns null rather than throwing.
				if(!stylesByName.Contains(name))
				{
					if(name == "Hyperlink")
						CreateBuiltInStyle(name, workbook.XfTable.GetHyperlinkStyle());
					else if(name == "Followed Hyperlink")
						CreateBuiltInStyle("Followed Hyperlink", workbook.XfTable.GetFollowedHyperlinkStyle());
				}
				return (StyleBase)stylesByName[name];
			}
		}

		/// <summary>
		/// Tests whether the style with specified name exists in StyleCollection.
		/// </summary>
		/// <param name="name">String to test for.</param>
		/// <returns>True if style exists in the collection.</returns>
		public bool Contains(string name)
		{
			return stylesByName.Contains(name);
		}

		/// <summary>
		/// Gets a style by index.
		/// </summary>
        public StyleBase this[int index]
		{
			get{ return (StyleBase)styles[index]; }
		}

        /// <summary>
        /// Resetting means recreating the style from "Normal". A named style's old format record
        /// is removed first, so the name can be added again without a duplicate-key error; a
        /// built-in style is overwritten in place.
        /// </summary>
        private void ResetStyle(string name)
        {
            if (stylesByName[name] is NamedStyle)
                Remove(name);
            Create(name, this["Normal"]);
        }

        /// <summary>
        /// Creates a new style or empties an existing one.
        /// </summary>
        /// <param name="name">Name of the style to create.</param>
        public void Create(string name)
        {
            // Calling Create with an existing name empties that style back to "Normal" instead of
            // failing.
            if (stylesByName.Contains(name))
            {
                ResetStyle(name);
                return;
            }

            StyleTable.NamedStyle xf = new StyleTable.NamedStyle();

            // A fresh style starts from the workbook font and the "General" number format. The
            // format is registered with the format table before the style that wraps it is built.
            xf.Font = workbook.FontTable.GetDefault();
            xf.NumberFormat = workbook.NumberFormatTable["General"];
            Workbook.XfTable.GetOrAddFormat(xf);

            CellFormat2 sxf = new CellFormat2(Workbook.XfTable, xf);

            AddStyle(new NamedStyle(name, sxf));
        }

        /// <summary>
        /// Creates a new style or empties an existing one.
        /// </summary>
        /// <param name="name">Name of the created or emptied style.</param>
        /// <param name="basedOn">Style considered to be a prototype of the created style.</param>
        public void Create(string name, StyleBase basedOn)
        {
            if (stylesByName.Contains(name))
            {
                // Named styles are replaced outright: they are removed, then created again from
                // the prototype. Built-in styles keep their identity. Their attributes are
                // overwritten in place and pushed down to the cell formats that use them.
                StyleBase s1 = (StyleBase)stylesByName[name];
                if (s1 is NamedStyle)
                {
                    this.Remove(name);
                    // The recursive call sees the name as absent after Remove, so it ends in the
                    // creation path below and does not loop.
                    this.Create(name, basedOn);
                    return;
                }
                else
                {
                    // The built-in record is updated first, so that ApplyStyleToFormats copies the
                    // new values to the cells.
                    CopyStyle(s1, basedOn);
                    ApplyStyleToFormats(s1, name);
                    return;
                }
            }

            // The prototype's format record is cloned, so later edits to the new style do not
            // affect the style it was based on.
            StyleTable.NamedStyle xf = (StyleTable.NamedStyle)basedOn.StyleXf.XfRecord.Clone();
            Workbook.XfTable.GetOrAddFormat(xf);
            CellFormat2 s = new CellFormat2(Workbook.XfTable, xf);

            AddStyle(new NamedStyle(name, s));
        }

        private void ApplyStyleToFormats(StyleBase a, string b)
        {
            StyleTable xfTable = workbook.XfTable;
            CellFormat2 ns = xfTable[(BuiltInCellStyle)a];
            // Only cell formats whose parent style has this name are updated. Style formats are
            // skipped.
            for (int i = 0; i < xfTable.Count; i++)
            {
                StyleTable.FormatBase format = xfTable.GetFormat(i);
                if (!format.IsStyle)
                {
                    StyleTable.CellFormat zxf = (StyleTable.CellFormat)format;
                    if (zxf.Parent.Style.Name == b)
                    {
                        // Each attribute group is copied only if the style includes it and the
                        // cell format has not overridden it. This keeps cell-level formatting
                        // intact. Alignment is gated on the text-format flag, not on an alignment
                        // flag.
                        if (ns.IncludeAlignment && !zxf.UsedTextFormat)
                        {
                            zxf.HAlign = ns.HAlign;
                            zxf.VAlign = ns.VAlign;
                        }
                        if (ns.IncludeBorders && !zxf.UsedBorders)
                        {
                            // The border arrays are cloned so that cell formats never share array
                            // instances with the style.
                            zxf.BorderColors = (int[])ns.XfRecord.BorderColors.Clone();
                            zxf.BorderLineStyles = (BorderLineStyle[])ns.XfRecord.BorderLineStyles.Clone();
                            zxf.BorderWeights = (BorderWeight[])ns.XfRecord.BorderWeights.Clone();
                        }
                        if (ns.IncludeFont && !zxf.UsedFont)
                        {
                            zxf.Font.Background = ns.Font.Background;
                            zxf.Font.Bold = ns.Font.Bold;
                            zxf.Font.ColorIndex = ns.Font.ColorIndex;
                            zxf.Font.FontStyle = ns.Font.FontStyle;
                            zxf.Font.Italic = ns.Font.Italic;
                            zxf.Font.OutlineFont = ns.Font.OutlineFont;
                            zxf.Font.Shadow = ns.Font.Shadow;
                            zxf.Font.Size = ns.Font.Size;
                            zxf.Font.Strikethrough = ns.Font.Strikethrough;
                            zxf.Font.Subscript = ns.Font.Subscript;
                            zxf.Font.Superscript = ns.Font.Superscript;
                            zxf.Font.Underline = ns.Font.Underline;
                        }
                        if (ns.IncludeNumberFormat && !zxf.UsedNumberFormat)
                        {
                            zxf.NumberFormat = ns.NumberFormat.Clone();
                        }
                        if (ns.IncludePatterns && !zxf.UsedPatterns)
                        {
                            zxf.Pattern = ns.Interior.Pattern;
                            zxf.PatternBgColorIndex = ns.XfRecord.PatternBgColorIndex;
                            zxf.PatternFgColorIndex = ns.XfRecord.PatternFgColorIndex;
                        }
                        if (ns.IncludeProtection && !zxf.UsedProtection)
                        {
                            // The mask 251 clears the bit with value 4 from the protection copied
                            // to cells. All other protection bits pass through. CopyStyle copies
                            // protection without this mask.
                            zxf.Protection = ns.Protection & (XfTypeProtection)251;
                            zxf.Locked = ns.Locked;
                        }
                        if (ns.IncludeTextFormat && !zxf.UsedTextFormat)
                        {
                            zxf.MergeCells = ns.MergeCells;
                            zxf.WrapText = ns.WrapText;
                            zxf.Indent = ns.Indent;
                            zxf.JustLast = ns.JustLast;
                            zxf.Orientation = ns.Orientation;
                            zxf.ReadingOrder = ns.ReadingOrder;
                            zxf.ShrinkToFit = ns.ShrinkToFit;
                            zxf.UsedAttrib = ns.XfRecord.UsedAttrib;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies each attribute group that the source style includes onto the built-in style's
        /// record. Excluded groups keep their previous values.
        /// </summary>
        private void CopyStyle(StyleBase a, StyleBase b)
        {
            StyleTable.NamedStyle zxf = Workbook.XfTable.GetBuiltInStyle((BuiltInCellStyle)a);
            CellFormat2 nw = b.StyleXf;

            if (nw.IncludeAlignment)
            {
                zxf.HAlign = nw.HAlign;
                zxf.VAlign = nw.VAlign;
            }
            if (nw.IncludeBorders)
            {
                zxf.BorderColors = (int[])nw.XfRecord.BorderColors.Clone();
                zxf.BorderLineStyles = (BorderLineStyle[])nw.XfRecord.BorderLineStyles.Clone();
                zxf.BorderWeights = (BorderWeight[])nw.XfRecord.BorderWeights.Clone();
            }
            if (nw.IncludeFont)
            {
                zxf.Font.Background = nw.Font.Background;
                zxf.Font.Bold = nw.Font.Bold;
                zxf.Font.ColorIndex = nw.Font.ColorIndex;
                zxf.Font.FontStyle = nw.Font.FontStyle;
                zxf.Font.Italic = nw.Font.Italic;
                zxf.Font.OutlineFont = nw.Font.OutlineFont;
                zxf.Font.Shadow = nw.Font.Shadow;
                zxf.Font.Size = nw.Font.Size;
                zxf.Font.Strikethrough = nw.Font.Strikethrough;
                zxf.Font.Subscript = nw.Font.Subscript;
                zxf.Font.Superscript = nw.Font.Superscript;
                zxf.Font.Underline = nw.Font.Underline;
            }
            if (nw.IncludeNumberFormat)
            {
                zxf.NumberFormat = nw.NumberFormat.Clone();
            }
            if (nw.IncludePatterns)
            {
                zxf.Pattern = nw.Interior.Pattern;
                zxf.PatternBgColorIndex = nw.XfRecord.PatternBgColorIndex;
                zxf.PatternFgColorIndex = nw.XfRecord.PatternFgColorIndex;
            }
            if (nw.IncludeProtection)
            {
                zxf.Protection = nw.Protection;
                zxf.Locked = nw.Locked;
            }
            if (nw.IncludeTextFormat)
            {
                zxf.MergeCells = nw.MergeCells;
                zxf.WrapText = nw.WrapText;
                zxf.Indent = nw.Indent;
                zxf.JustLast = nw.JustLast;
                zxf.Orientation = nw.Orientation;
                zxf.ReadingOrder = nw.ReadingOrder;
                zxf.ShrinkToFit = nw.ShrinkToFit;
                zxf.UsedAttrib = nw.XfRecord.UsedAttrib;
            }
        }

        /// <summary>
        /// Creates a built-in style and associates it with the given StyleXF record.
        /// </summary>
        public void CreateBuiltInStyle(string name, CellFormat2 xf)
        {
            // Built-in styles are never replaced. A duplicate name throws before anything is
            // added.
            if (stylesByName.Contains(name))
                throw (new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("AlreadyAdded"), "Built-in style " + name)));
            AddStyle(new BuiltInCellStyle(BuiltInStyleParser.ParseBuiltInStyle(name), 0xFF, xf));
        }

		/// <summary>
		/// Removes a style with the specified name.
		/// </summary>
		public void Remove(string name)
		{
			// The style's format record is removed from the format table as well as from both
			// collections, so the three stay consistent.
			StyleBase style = (StyleBase)stylesByName[name];
			Workbook.XfTable.RemoveStyle(style.StyleXf.XfRecord);
			styles.Remove(style);
			stylesByName.Remove(name);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return styles.GetEnumerator();
		}

		private void AddStyle(StyleBase style)
		{
			// The name map is filled before the list. Hashtable.Add throws on a duplicate name,
			// which leaves both collections unchanged.
			stylesByName.Add(style.Name, style);
			styles.Add(style);
		}
		private ArrayList styles = new ArrayList();
		private Hashtable stylesByName = new Hashtable();
	}
}
