using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// defines the page margins for a document.
	/// </summary>
	public class Margins : ICloneable
	{
		private EventHandler m_ChangeEvent;
		private float m_fLeft = 1;
		private float m_fTop = 1;
		private float m_fRight = 1;
		private float m_fBottom = 1;

		/// <summary>
		/// Margins class defines margin for reports and subreports with default of 1 inch.
		/// </summary>
		public Margins()
		{
		}

		/// <summary>
		/// Margins defines margin for reports and subreports.
		/// </summary>
		/// <param name="left">The width of the left margin in inches.</param>
		/// <param name="top">The width of the top margin in inches.</param>
		/// <param name="right">The width of the right margin in inches.</param>
		/// <param name="bottom">The width of the bottom margin in inches.</param>
		public Margins(float left, float top, float right, float bottom)
		{
			// Each value is checked before it is stored, so a negative left margin throws before
			// any field changes; a negative later value throws with the earlier fields already
			// set, on an instance that is then discarded.
			if (left < 0)
				throw new ArgumentException("Left margin value must be greater than 0");
			m_fLeft = left;
			if (top < 0)
				throw new ArgumentException("Top margin value must be greater than 0");
			m_fTop = top;
			if (right < 0)
				throw new ArgumentException("Right margin value must be greater than 0");
			m_fRight = right;
			if (bottom < 0)
				throw new ArgumentException("Bottom margin value must be greater than 0");
			m_fBottom = bottom;
		}

		internal bool Save(BinaryWriter writer, short fileVersion)
		{
#pragma warning disable CS0612 // Type or member is obsolete
			// Versions below 3 write each margin as twips from the Globals conversion; version 3
			// and later write the raw inch value as a single, so Load must branch on the same
			// version.
			if (fileVersion < 3)
			{
				writer.Write(Globals.InchesToTwipsX(m_fLeft));
				writer.Write(Globals.InchesToTwipsY(m_fTop));
				writer.Write(Globals.InchesToTwipsX(m_fRight));
				writer.Write(Globals.InchesToTwipsY(m_fBottom));
			}
			else
			{
				writer.Write(m_fLeft);
				writer.Write(m_fTop);
				writer.Write(m_fRight);
				writer.Write(m_fBottom);
			}
#pragma warning restore CS0612 // Type or member is obsolete
			return true;
		}

		internal bool Load(BinaryReader reader, short fileVersion)
		{
#pragma warning disable CS0612 // Type or member is obsolete
			if (fileVersion < 3)
			{
				// Old formats store margins as whole twips, converted here to inches.
				m_fLeft = (float)Globals.TwipsToInchesX(reader.ReadInt32());
				m_fTop = (float)Globals.TwipsToInchesY(reader.ReadInt32());
				m_fRight = (float)Globals.TwipsToInchesX(reader.ReadInt32());
				m_fBottom = (float)Globals.TwipsToInchesY(reader.ReadInt32());
			}
			else
			{
				m_fLeft = reader.ReadSingle();
				m_fTop = reader.ReadSingle();
				m_fRight = reader.ReadSingle();
				m_fBottom = reader.ReadSingle();
			}
#pragma warning restore CS0612 // Type or member is obsolete
			return true;
		}

		/// <summary>
		/// The width of the left margin.
		/// </summary>
		[DefaultValue(1.0F)]
		public float Left
		{
			get { return m_fLeft; }
			set
			{
				// Zero is accepted; only negative values are rejected, despite the message text.
				if (value < 0)
					throw new ArgumentException("Left margin value must be greater than 0");
				m_fLeft = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// The width of the top margin.
		/// </summary>
		[DefaultValue(1.0F)]
		public float Top
		{
			get { return m_fTop; }
			set
			{
				if (value < 0)
					throw new ArgumentException("Top margin value must be greater than 0");
				m_fTop = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// The width of the right margin.
		/// </summary>
		[DefaultValue(1.0F)]
		public float Right
		{
			get { return m_fRight; }
			set
			{
				if (value < 0)
					throw new ArgumentException("Right margin value must be greater than 0");
				m_fRight = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// The width of the bottom margin.
		/// </summary>
		[DefaultValue(1.0F)]
		public float Bottom
		{
			get { return m_fBottom; }
			set
			{
				if (value < 0)
					throw new ArgumentException("Bottom margin value must be greater than 0");
				m_fBottom = value;
				RaiseChanged();
			}
		}

		///<summary>
		/// Fires when the margin has changed.
		/// </summary>
		public event EventHandler Changed
		{
			add { m_ChangeEvent += value; }
			remove { m_ChangeEvent -= value; }
		}

		/// <summary>
		/// The delegate is copied to a local first so a handler removed on another thread between
		/// the null check and the call cannot cause a null reference.
		/// </summary>
		private void RaiseChanged()
		{
			var tempEvent = m_ChangeEvent;
			tempEvent?.Invoke(this, EventArgs.Empty);
		}

		#region ICloneable Members

		///<summary>
		/// Returns a clone of this object.
		/// </summary>
		/// <returns>Margins</returns>
		public object Clone()
		{
			// The clone goes through the validating constructor and does not copy the Changed
			// subscribers.
			Margins margins = new Margins(m_fLeft, m_fTop, m_fRight, m_fBottom);
			return margins;
		}

		#endregion

		/// <summary>
		/// Compares the specified object and the current instance.
		/// </summary>
		/// <param name="obj">An object or class derived from Margins to compare with the current instance.</param>
		/// <returns>True if the specified object is Margins and has the given values with the current instance.</returns>
		public override bool Equals(object obj)
		{
			if (obj is Margins m)
			{
				if (m_fLeft == m.m_fLeft && m_fTop == m.m_fTop
					&& m_fRight == m.m_fRight && m_fBottom == m.m_fBottom)
					return true;
				return false;
			}
			return false;

		}
	}

	/// <summary>
	/// A Section that represents a table cell cell in a document.
	/// </summary>
	public class PageCell : ITableCell, IDisposable, IInternalTableCell, IComparable
	{
		private short fileVersion;

		private Page page;
		private float actualWidth;
		private float actualHeight;

		private SizeF cellSpacing;
		private SizeF cellPadding;
		private SizeF cellRule;

		private RectangleF bounds;
		private CellSite site;

		private bool disposed;

        /// <summary>
        /// Gets the site.
        /// </summary>
        public ICellSite Site { get { return site; } }

        #region data
        private TableCellAttributes attributes = new TableCellAttributes();

		private string tagName = "TD";	// HTML 4.0 dictates that all table definitions

		private float minWidth = 1.0f;
		private float maxWidth = 1.0f;
		private float height = 1.0f;
		private int startingColumn = -1;
		private int startingRow = -1;
        private bool visible = true;
		private Color backColor = Color.White;
		private Color foreColor = Color.Black;
		#endregion

		/// <summary>
		/// Initialize the new instance of <see cref="PageCell"/> class.
		/// </summary>
		public PageCell()
		{
			attributes.PropertyChanged += PropertyChangedHandler;
		}

		/// <summary>
		/// Shares the resources of an existing page with the page of this cell.
		/// </summary>
		/// <param name="existPage">The page whose resources are used.</param>
		public void SetResource(Page existPage)
		{
			Page.Resources = existPage.Resources;
		}

		/// <summary>
		/// Shares the resources of a canvas with the page of this cell.
		/// </summary>
		/// <param name="canvas">The canvas whose resources are used.</param>
		public void SetResource(DrawCanvas canvas)
		{
			Page.Resources = canvas.Resources;
		}

		#region IDispose methods
		/// <summary>
		/// Disposes the PageCell and all objects contained within it.
		/// </summary>
		/// <param name="disposing">True if explicitly disposed by a call to Dispose(); false if Dispose stems from the GC.</param>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(!disposed)
				{
					if(attributes!= null)
					{
						attributes.PropertyChanged -=PropertyChangedHandler;
						attributes.Dispose();
					}
					disposed = true;
				}
			}
		}

		/// <summary>
		/// Disposes the PageCell and all objects contained within it.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Gets the <see cref="Page"/> of cell.
		/// </summary>
		[Category("Data")]
		public Page Page
		{
			get 
			{
				if(page == null)
					page = new Page();
				return page;
			}
		}

		internal short FileVersion
		{
			get { return fileVersion; }
			set { fileVersion = value; }
		}

		/// <summary>
		/// Gets <see cref="RectangleF"/> bounds of table cell.
		/// </summary>
		[Category("Location")]
		public RectangleF Bounds
		{
			get { return bounds; }
			set { 
				bounds = value;
			}
		}

		/// <summary>
		/// Gets or sets the HTML Align attribute, which specifies the text alignment
		/// of the cell.
		/// </summary>
		[Category("Appearance")]
		public CellAlignmentTypes Align
		{
			get { return attributes.Align; }
			set { attributes.Align = value; }
		}

		/// <summary>
		/// Gets or sets the HTML VAlign attribute, which specifies the vertical placement of
		/// the cell.
		/// </summary>
		[Category("Appearance")]
		public CellAlignmentTypes VAlign
		{
			get { return attributes.VAlign; }
			set { attributes.VAlign = value; }
		}

		/// <summary>
		/// Gets or sets the HTML ColSpan attribute, which defines the colspan of
		/// the cell.
		/// </summary>
		[Category("Appearance")]
		public int ColSpan
		{
			get { return attributes.ColSpan; }
			set { attributes.ColSpan = value; }
		}

		/// <summary>
		/// Gets or sets the HTML RowSpan attribute, which defines the rowspan of
		/// the cell.
		/// </summary>
		[Category("Appearance")]
		public int RowSpan
		{
			get { return attributes.RowSpan; }
			set { attributes.RowSpan = value; }
		}

		/// <summary>
		/// Gets the padding of the cell.
		/// </summary>
		[Category("Appearance")]
		public float Padding
		{
			get { return attributes.Padding.Value; }
			set 
			{
				if (value == -1)
				{
					attributes.Padding.Type = UnitType.Auto;
					attributes.Padding.Value = -1;
				}
				else
					attributes.Padding.Value = value;
			}
		}

		/// <summary>
		/// Gets the HTML width attribute, which defines the optimal width for cell.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(-1)]
		public float Width
		{
			get { return attributes.Width.Value; }
			set 
			{
				attributes.Width.Value = value;
				if (value == -1)
					attributes.Width.Type = UnitType.Auto;
				else
					attributes.Width.Type = UnitType.Inches;
			}
		}

		/// <summary>
		/// Gets the minimum height of the cell.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(-1)]
		public float Height
		{
			get { return attributes.Height.Value; }
			set
			{
				attributes.Height.Value = value;
				if (value == -1)
					attributes.Height.Type = UnitType.Auto;
				else
					attributes.Height.Type = UnitType.Inches;
			}
		}

		/// <summary>
		/// Gets or sets the additional properties for table cells.
		/// </summary>
		[Category("Appearance")]
		public TableCellAttributes Attributes
		{
			get { return attributes; }
			set 
			{ 
				if (attributes != value)
				{
					if (attributes != null)
						attributes.PropertyChanged -= PropertyChangedHandler;
					attributes = value;
					if (attributes != null)
						attributes.PropertyChanged += PropertyChangedHandler;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("attributes"));
				}
			}
		}

		/// <summary>
		/// Gets the tag name of the cell.
		/// </summary>
		[Category("Data")]
		public string TagName
		{
			get { return tagName; }
		}

        /// <summary>
        /// Creates a copy of a <see cref="PageCell"/> object.
        /// </summary>
        /// <returns>A copy of a <see cref="PageCell"/> object.</returns>
        public ITableCell Clone()
        {
            PageCell result = new PageCell();
            if (attributes != null)
                result.attributes = attributes.Clone();
            return result;
        }

        #region IInternalTableCell
        ICellSite IInternalTableCell.Site
		{
			get { return site; }
			set 
			{
				site = value as CellSite;
				attributes.Site = site;
			}
		}

        bool ITableCell.Visible  
		{
            get { return visible; }
            set { visible = value; }
		}

		int IInternalTableCell.StartingColumn
		{
			get { return startingColumn; }
			set { startingColumn = value; }
		}

		int IInternalTableCell.StartingRow
		{
			get { return startingRow; }
			set { startingRow = value; }
		}

		SizeF IInternalTableCell.CellSpacing
		{
			get { return cellSpacing; }
			set { cellSpacing = value; }
		}
		
		float IInternalTableCell.ActualWidth
		{
			get { return actualWidth; }
			set { actualWidth = value; }
		}

		float IInternalTableCell.ActualHeight
		{
			get { return actualHeight; }
			set { actualHeight = value; }
		}

		float IInternalTableCell.MinWidth
		{
			get { return minWidth; }
			set { minWidth = value; }
		}

		float IInternalTableCell.MaxWidth
		{
			get { return maxWidth; }
			set { maxWidth = value; }
		}

		float IInternalTableCell.Height
		{
			get { return height; }
		}

		RectangleF IInternalTableCell.Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		void IInternalTableCell.ResetLayoutData()
		{
            bounds = RectangleF.Empty;
            startingColumn = -1;
            startingRow = -1;

            cellPadding = SizeF.Empty;
            cellSpacing = SizeF.Empty;
            cellRule = SizeF.Empty;

            actualWidth = 0;
            actualHeight = 0;
			
		}

		int IComparable.CompareTo(object obj)
		{
			// Orders cells by layout column; both cells must have been laid out, since unlaid
			// cells keep the starting column -1.
			return startingColumn - ((IInternalTableCell)obj).StartingColumn;
		}

        /// <summary>
        /// Minimum and maximum widths both come from the page content bounds, so they are equal;
        /// padding from the table or the cell, and the border thickness, are subtracted from the
        /// content width.
        /// </summary>
        float IInternalTableCell.CalculateMinWidth(DeviceInfo deviceInfo, bool noWrap)
        {
            this.minWidth = 0;
            RectangleF rect= Page.CalculateBounds();
                this.minWidth = rect.Width;
            if (this.Attributes.Padding.SameAsWholeTable)
                this.minWidth -= this.site.Table.CellPaddingLeft + this.site.Table.CellPaddingRight;
            else
                this.minWidth -= this.attributes.Padding.CalculatedLeft + this.attributes.Padding.CalculatedRight;
            this.minWidth -= this.attributes.borderWidthThickness;

            return this.minWidth;
        }

        float IInternalTableCell.CalculateMaxWidth(DeviceInfo deviceInfo, bool noWrap)
        {
            this.maxWidth = 0;
            RectangleF rect = Page.CalculateBounds();
            this.maxWidth = rect.Width;
            if (this.Attributes.Padding.SameAsWholeTable)
                this.maxWidth -= this.site.Table.CellPaddingLeft + this.site.Table.CellPaddingRight;
            else
                this.maxWidth -= this.attributes.Padding.CalculatedLeft + this.attributes.Padding.CalculatedRight;
            this.maxWidth -= this.attributes.borderWidthThickness;

            return this.maxWidth;
        }

        /// <summary>
        /// The width argument is not used; the height depends only on the page content.
        /// </summary>
        float IInternalTableCell.CalculateHeight(DeviceInfo deviceInfo, float width)
        {
            this.height = 0;
            RectangleF rect = Page.CalculateBounds();
            this.height = rect.Height;
            if (this.Attributes.Padding.SameAsWholeTable)
                this.height -= this.site.Table.CellPaddingTop + this.site.Table.CellPaddingBottom;
            else
                this.height -= this.attributes.Padding.CalculatedTop + this.attributes.Padding.CalculatedBottom;
            this.height -= this.attributes.borderHeightThickness;

            return this.height;
        }

		void IInternalTableCell.Save(BinaryWriter writer, short fileVersion)
		{
			((ITableCell)this).Attributes.Save(writer, fileVersion);

			writer.Write(bounds.X);
			writer.Write(bounds.Y);
			writer.Write(bounds.Width);
			writer.Write(bounds.Height);
            var imageMap = new Dictionary<int, int>();
			// The canvas stream is built before the count is written because building it fills
			// imageMap, and version 3 and later count each mapped image as an extra item.
			var stream = Page.CreateCanvasItemStream(fileVersion, imageMap);
			int canvasItemsCount = Page.CanvasItemsInternal.Count;
#pragma warning disable CS0612 // Type or member is obsolete
			if (fileVersion < 3)
			{
				writer.Write(canvasItemsCount);
			}
			else
			{
				writer.Write(canvasItemsCount + imageMap.Count);
			}
#pragma warning restore CS0612 // Type or member is obsolete

			Page.Fonts.Save(writer, fileVersion);

#pragma warning disable CS0612 // Type or member is obsolete
			// Only old formats prefix the stream with its length; newer readers rely on the item
			// count instead.
			if (fileVersion < 3)
            {
			writer.Write((int)stream.Length);
            }
#pragma warning restore CS0612 // Type or member is obsolete
			writer.Write(stream.ToArray());
		}

		void IInternalTableCell.Load(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
		{
			((ITableCell)this).Attributes.Load(reader, fileVersion);

            bounds.X = reader.ReadSingle();
            bounds.Y = reader.ReadSingle();
            bounds.Width = reader.ReadSingle();
            bounds.Height = reader.ReadSingle();

			// Existing items are cleared so loading replaces the content instead of adding to it.
			Page.CanvasItemsInternal.Clear();

			// The count is read before the fonts because Save writes it before the fonts; the
			// order of these reads must match Save.
			int canvasItemsCount = reader.ReadInt32();
			Page.Fonts.Load(reader);

#pragma warning disable CS0612 // Type or member is obsolete
			if (fileVersion < 3)
			{
				int streamLength = reader.ReadInt32();
				page.ReadCanvasStream(reader, streamLength, imageConverterService);
			}
#pragma warning restore CS0612 // Type or member is obsolete
			else
			{
				for(int i = 0; i< canvasItemsCount; i++)
					CanvasItemReader.ReadCanvasItem((CanvasItemCollection)page.CanvasItemsInternal, reader, fileVersion, page.IsEval, imageConverterService);
			}
		}

		bool IInternalTableCell.ReadXml(System.Xml.XmlNode cellNode)
		{
			bool retVal = false;
			Attributes.ReadXml(cellNode);
			return retVal;
		}

		bool IInternalTableCell.WriteXml(System.Xml.XmlElement cellNode)
		{
			Attributes.WriteXml(cellNode);
			return true;	// Success
		}

		/// <summary>
		/// The clone shares the same attributes instance rather than copying it, so changes to
		/// either are seen by both.
		/// </summary>
		IInternalTableCell IInternalTableCell.ShallowClone()
		{
			// perform a shallow clone (only copy geometry properties, not data)
			return new PageCell()
			{
				attributes = this.attributes
			};
		}

		#endregion

		/// <summary>
		/// Returns as string representation of the cell.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat("Table Cell\r\n" +
				"\t\t\tAttributes:\r\n" +
				"{0}" +
				"\t\t\tBounds: {1}\r\n" +
				"\t\t\tMinWidth: {2}\r\n" +
				"\t\t\tMaxWidth: {3}\r\n" +
				"\t\t\tHeight: {4}\r\n" +
				"\t\t\tActual Width: {5}\r\n" +
				"\t\t\tActual Height: {6}\r\n",
				Attributes.ToString(),
				bounds.ToString(),
				minWidth.ToString(),
				maxWidth.ToString(),
				height.ToString(),
				actualWidth.ToString(),
				actualHeight.ToString());
			sb.AppendFormat("\t\t\t{0}\r\n", page.ToString());
			return sb.ToString();
		}

		private void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(sender, e);
		}

		/// <summary>
		/// Occurs when the value of a property is changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Splits the cell horizontally.
		/// </summary>
		/// <param name="deviceInfo"></param>
		/// <param name="splitColumnIntoColumns"></param>
		public void SplitHorizontally(DeviceInfo deviceInfo, int splitColumnIntoColumns)
		{
			int cellnumbersplit = 0;
			int deletenumbers = 0;
			// The span is rounded up so the parts cover the old span. Example: ColSpan 5 split
			// into 2 gives 3 each, so deletenumbers is 3*2-5 = 1 extra column.
			int newcolumnspan = Attributes.ColSpan / splitColumnIntoColumns;
			if (Attributes.ColSpan % splitColumnIntoColumns != 0)
				newcolumnspan = newcolumnspan + 1;
			deletenumbers = newcolumnspan * splitColumnIntoColumns - Attributes.ColSpan;
			cellnumbersplit = splitColumnIntoColumns - 1;
			Attributes.ColSpan = newcolumnspan;

			PageCell cell;
			var sourceRow = site.Table.FindCellRow(this);
			int temp = sourceRow.Cells.IndexOf(this);
			// One fewer new cell is inserted than parts requested, because this cell becomes the
			// first part.
			for (int i = temp + 1; i < cellnumbersplit + temp + 1; i++)
			{
				cell = new PageCell();
				if (i < sourceRow.Cells.Count)
					sourceRow.Cells.Insert(i, cell);
				else
					sourceRow.Cells.Add(cell);
				cell.Attributes.ColSpan = newcolumnspan;
			}

			// When the split widens the cell beyond its old span, the first overlapping cell in
			// the rows above, and then in the rows below, is widened by the same surplus so the
			// other rows keep matching the column count.
			if (deletenumbers != 0)
			{
				ArrayList previousCells = new ArrayList();
				LayoutRow row;
				IInternalTableCell tempCell;
				int tempspan = startingColumn + Attributes.ColSpan;
				var collayoutrow = site.Table.LayoutRows;
				if (startingRow > 0)
				{
					for (int k = 0; k < startingRow; k++)
					{
						row = site.Table.LayoutRows[k];
						int temprow = row.Count;
						for (int l = 0; l < temprow; l++)
						{
							tempCell = row[l] as IInternalTableCell;
							if (tempCell.StartingColumn >= startingColumn)
							{
								// Cells in a layout row are taken to be in column order, so the
								// scan stops at the first cell past the split range.
								if (tempCell.StartingColumn > tempspan)
									break;
								if (!previousCells.Contains(tempCell))
									previousCells.Add(tempCell);
							}
						}
					}
					if (previousCells.Count > 0)
						((ITableCell)previousCells[0]).Attributes.ColSpan += deletenumbers;
					previousCells.Clear();
				}
				if (startingRow + Attributes.RowSpan < collayoutrow.Count)
				{
					int temprow = collayoutrow.Count;
					for (int j = startingRow + Attributes.RowSpan; j < temprow; j++)
					{
						row = site.Table.LayoutRows[j];
						int currcount = row.Count;
						for (int k = 0; k < currcount; k++)
						{
							tempCell = row[k] as IInternalTableCell;
							if (tempCell.StartingColumn >= startingColumn)
							{
								if (tempCell.StartingColumn > tempspan)
									break;
								if (!previousCells.Contains(tempCell))
									previousCells.Add(tempCell);
							}
						}
					}
					if (previousCells.Count > 0)
						((ITableCell)previousCells[0]).Attributes.ColSpan += deletenumbers;
					previousCells.Clear();
				}
			}
			// Layout is redone so starting rows, columns and bounds match the changed spans.
			site.Table.PerformLayout(deviceInfo);
		}

		/// <summary>
		/// Splits the cell vertically.
		/// </summary>
		/// <param name="deviceInfo"></param>
		/// <param name="splitRowIntoRows"></param>
		public void SplitVertically(DeviceInfo deviceInfo, int splitRowIntoRows)
		{
			int cellnumbersplit = 0;
			int deletenumbers = 0;
			// Rounds up like the horizontal split: RowSpan 3 split into 2 gives 2 each and 1
			// surplus row.
			int newrowspan = Attributes.RowSpan / splitRowIntoRows;
			if (Attributes.RowSpan % splitRowIntoRows != 0)
				newrowspan = newrowspan + 1;

			deletenumbers = newrowspan * splitRowIntoRows - Attributes.RowSpan;
			Attributes.RowSpan = newrowspan;
			cellnumbersplit = splitRowIntoRows - 1;

			Row newrow;
			PageCell cell;
			int temp = site.Table.FindCellRowIndex(this);
			for (int i = temp + 1; i < cellnumbersplit + temp + 1; i++)
			{
				newrow = new Row();
				if (i < site.Table.Rows.Count)
					site.Table.Rows.Insert(i, newrow);
				else
					site.Table.Rows.Add(newrow);
				cell = new PageCell();
				cell.Attributes.RowSpan = newrowspan;
				newrow.Cells.Add(cell);
			}

			// The surplus rows are absorbed by lengthening every other cell that starts in this
			// cell's layout row.
			if (deletenumbers != 0)
			{
				IInternalTableCell tempCell;
				var currentRow = site.Table.LayoutRows[startingRow];
				int rowCount = currentRow.Count;
				for (int i = 0; i < rowCount; i++)
				{
					tempCell = currentRow[i] as IInternalTableCell;
					if (this != tempCell)
						((ITableCell)tempCell).Attributes.RowSpan += deletenumbers;
				}
			}
			site.Table.PerformLayout(deviceInfo);
		}

		/// <summary>
		/// Deletes the cell.
		/// </summary>
		/// <param name="deviceInfo"></param>
		public void Delete(DeviceInfo deviceInfo)
		{
			Row deleteRow = site.Table.FindCellRow(this);
			if (deleteRow != null)
			{
				deleteRow.Cells.Remove(this);
				site.Table.PerformLayout(deviceInfo);
			}
		}
    }
}
