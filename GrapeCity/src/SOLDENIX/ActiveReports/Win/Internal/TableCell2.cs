/*
 * Represents one report table cell: its layout sizes, border widths, padding attributes and a list
 * of text lines that are already laid out, and it draws them. Render picks a path by context. A
 * PageSegment goes to RenderToPage, which draws the lines through a DrawCanvas and then the
 * border. A GraphicsRenderContext2 fills the background, draws the border and passes the lines to
 * RenderToGraphics for GDI+. Both paths first reduce the cell bounds by border widths and padding
 * in GetContentBounds, working in inches. The min width, max width and height that the
 * IInternalTableCell calculations return are only the values stored by SetMinSize or the setters.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Xml;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Document.Section;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Summary description for HtmlTableCell.
	/// </summary>
	internal class TableCell2 : ITableCell, IDisposable, IInternalTableCell, IComparable
	{
		private const int JustifyCenter = 1;
		private const int JustifyFull = 2;

		/// <summary>
		/// Starts with no border, inch-based padding and an empty back color. Only the padding
		/// value depends on whether the cell came from HTML.
		/// </summary>
		internal TableCell2(bool isHtmlCell)
		{
			m_isHtmlCell = isHtmlCell;
			m_tableCellInfo = new CellFormat();
			m_borderWidth = new Margins2();
			m_contentBounds = RectangleF.Empty;
			m_lines = new ArrayList();
			Attributes.Padding.SameAsWholeTable = false;
			attributes.Border = new GrapeCity.ActiveReports.Border();
			attributes.Border.Style = BorderLineStyle.None;
			// The field initializer sets White, but this resets the color to Empty, so
			// RenderContentToPage skips the whole-cell fill until a color is assigned.
			backColor = Color.Empty;
			Attributes.Padding.Type = UnitType.Inches;
			if (m_isHtmlCell)
			{
				Attributes.Padding.Value = 0.002f;
				Attributes.Padding.SameAsWholeTable = false;
			}
			else
			{
				Attributes.Padding.Value = -1.1f;
			}
		}

		/// <summary>
		/// Creates a non-HTML cell. ShallowClone goes through this, so a shallow clone is always a
		/// non-HTML cell.
		/// </summary>
		internal TableCell2() : this(false)
		{
		}


		///<summary>
		///</summary>
		///<param name="context"></param>
		public void Render(IRenderContext context)
		{
			if (!((ITableCell)this).Visible)
			{
				return;
			}

			if( context is PageSegment)
			{
				PageSegment pageRenderContext = (PageSegment)context;

				RenderToPage(pageRenderContext);
				return;
			}
			if( context is GraphicsRenderContext2)
			{
				GraphicsRenderContext2 graphicRenderContext = context as GraphicsRenderContext2;

				RectangleF cellBounds = bounds;
				cellBounds.Offset(graphicRenderContext.Offset);
				if( BackColor != Color.Transparent|| BackColor != Color.Empty )
				{
					Brush brush = new SolidBrush(BackColor);

					float cellBoundsX = cellBounds.X * graphicRenderContext.Graphics.DpiX;
					float cellBoundsY = cellBounds.Y * graphicRenderContext.Graphics.DpiY;
					float cellBoundsWidth = cellBounds.Width * graphicRenderContext.Graphics.DpiX;
					float cellBoundsHeight = cellBounds.Height * graphicRenderContext.Graphics.DpiY;
					graphicRenderContext.Graphics.FillRectangle(brush, cellBoundsX, cellBoundsY, cellBoundsWidth,cellBoundsHeight);

					brush.Dispose();
				}

				// The border is drawn after the background fill and before the text, so the fill
				// never covers the text.
				BorderRenderer.Render(attributes.Border, graphicRenderContext.Graphics, cellBounds, false);

				RectangleF contentBounds = GetContentBounds();
				contentBounds.Offset(graphicRenderContext.Offset);
				// Margin is 0 and the log height is 100 inches, so lines normally stop only at the
				// bottom of the content rectangle.
				this.RenderToGraphics(graphicRenderContext.Graphics, contentBounds, 0, 100f);
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Border widths are read as inches by layout and rendering. Any side at or below zero
		/// counts as no border.
		/// </summary>
		private Margins2 m_borderWidth;
		internal Margins2 BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
			}
		}

		internal bool HasNoWidthUnit
		{
			get
			{
				return hasNoWidthUnit;
			}
            set
            {
                hasNoWidthUnit = value;
            }
		}
		private ReportTableRow m_parentRow;
		private ReportTable childTable;

		internal ReportTable ChildTable
		{
			get
			{
				return childTable;
			}
			set
			{
				childTable = value;
			}
		}
		
		internal ReportTableRow ParentRow
		{
			get
			{
				return m_parentRow;
			}
			set
			{
				m_parentRow = value;
			}
		}
		private CellFormat m_tableCellInfo;

		internal CellFormat TableCellInfo
		{
			get
			{
				return m_tableCellInfo;
			}
			set
			{
				m_tableCellInfo = value;
			}
		}

		internal int CurrentPosition
		{
			get
			{
				return this.cp;
			}
			set
			{
				this.cp = value;
			}
		}



		/// <summary>
		/// EndPosition of the cell in the c_text.
		/// </summary>
		internal int EndPosition
		{
			get
			{
				return this.endPos;
			}
			set
			{
				this.endPos = value;
			}
		}
		internal int Length
		{
			get
			{
				return len;
			}
			// The given value is used only for the comparison. If it differs from len, len is
			// recomputed from the positions; for example, EndPosition 20 and CurrentPosition 5
			// give 15.
			set
			{
				if (len == value)
					return;
				len = EndPosition - CurrentPosition;
			}
		}


		private readonly bool m_isHtmlCell;

		/// <summary>
		/// The pictures referenced by image pieces are drawn through this document.
		/// </summary>
		internal RichTextDocument Parent;

		internal bool HasOwnPadding
		{
			get
			{
				return hasOwnPadding;
			}
			set
			{
				hasOwnPadding = value;
			}
		}


		public override string ToString()
		{
			return attributes.Width.ToString();
		}
		/// <summary>
		/// Gets and sets the background color for the ctable cell.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backColor = value;
			}
		}

		/// <summary>
		/// Gets and sets the foreground color for the table cell.
		/// </summary>
		public Color ForeColor
		{
			get
			{
				return foreColor;
			}
			set
			{
				foreColor = value;
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			// This is a lock-free add. It reads the current delegate, builds the combined one, and
			// swaps it in with CompareExchange only if no other thread changed it in between.
			// Otherwise it retries with the value just seen.
			add
			{
				System.ComponentModel.PropertyChangedEventHandler h = addh;
				System.ComponentModel.PropertyChangedEventHandler handle;
				System.ComponentModel.PropertyChangedEventHandler newValue;

				do
				{
					handle = h;
					newValue = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(handle, value);

					h = System.Threading.Interlocked.CompareExchange(ref addh, newValue, handle);
				} 
				while (h != handle);
			}
			// Removal uses the same compare-and-swap retry loop as add.
			remove
			{
				System.ComponentModel.PropertyChangedEventHandler h = addh;
				System.ComponentModel.PropertyChangedEventHandler handle;
				System.ComponentModel.PropertyChangedEventHandler newValue;

				do
				{
					handle = h;
					newValue = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(handle, value);

					h = System.Threading.Interlocked.CompareExchange(ref addh, newValue, handle);
				}
				while (h != handle);
			}
		}

		private Color backColor = Color.White;

		private Color foreColor = Color.Black;

		private RectangleF m_contentBounds;

		internal bool ShouldUpdateBorder = true;

		float IInternalTableCell.ActualWidth
		{
			get
			{
				return actualWidth;
			}
			set
			{
				actualWidth = value;
			}
		}

		float IInternalTableCell.ActualHeight
		{
			get
			{
				return actualHeight;
			}
			set
			{
				actualHeight = value;
			}
		}

		float IInternalTableCell.MinWidth
		{
			get
			{
				return minWidth;
			}
			set
			{
				minWidth = value;
			}
		}

		float IInternalTableCell.MaxWidth
		{
			get
			{
				return maxWidth;
			}
			set
			{
				maxWidth = value;
			}
		}

		float IInternalTableCell.Height
		{
			get
			{
				return height;
			}
		}

		/// <summary>
		/// Returns the stored value; the device and force flag are not read.
		/// </summary>
		float IInternalTableCell.CalculateMinWidth(DeviceInfo deviceInfo, bool bForceZero)
		{
			return minWidth;
		}

		float IInternalTableCell.CalculateMaxWidth(DeviceInfo deviceInfo, bool bForceZero)
		{
			return maxWidth;
		}


		float IInternalTableCell.CalculateHeight(DeviceInfo deviceInfo, float maxHeight)
		{
			return height;
		}



		RectangleF IInternalTableCell.Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}



		SizeF IInternalTableCell.CellSpacing
		{
			get
			{
				return this.cellSpacing;
			}
			set
			{
				this.cellSpacing = value;
			}
		}


		/// <summary>
		/// Gets and sets the site for a cell.
		/// </summary>
		ICellSite IInternalTableCell.Site
		{
			get
			{
				return this.site;
			}
			set
			{
				this.site = value;
			}
		}

		int IInternalTableCell.StartingColumn
		{
			get
			{
				return startingColumn;
			}
			set
			{
				startingColumn = value;
			}
		}


		int IInternalTableCell.StartingRow
		{
			get
			{
				return startingRow;
			}
			set
			{
				startingRow = value;
			}
		}


		/// <summary>
		/// Clears the placement from an earlier layout pass. The starting column and row go back to
		/// the -1 they start with. Min width, max width and height are kept.
		/// </summary>
		void IInternalTableCell.ResetLayoutData()
		{
			this.bounds = RectangleF.Empty;
			this.startingColumn = -1;
			this.startingRow = -1;

			this.cellSpacing = SizeF.Empty;


			this.actualHeight = 0;
			this.actualWidth = 0;
		}

		/// <summary>
		/// The result is negative when this cell starts in an earlier column, so sorting orders
		/// cells left to right. The argument must be an IInternalTableCell, or the cast throws.
		/// </summary>
		int IComparable.CompareTo(object cell)
		{
			return this.startingColumn - 
				((IInternalTableCell)cell).StartingColumn;
		}


		void IInternalTableCell.Save(BinaryWriter writer, short iVersion)
		{
		}


		void IInternalTableCell.Load(BinaryReader reader, short iVersion, IImageConverterService imageConverterService)
		{

		}


		bool IInternalTableCell.ReadXml(XmlNode node)
		{
			return true;
		}


		bool IInternalTableCell.WriteXml(XmlElement node)
		{
			return true;
		}


		RectangleF ITableCell.Bounds
		{
			get
			{
				return bounds;
			}
		}

		/// <summary>
		/// Gets and sets the attributes of a table cell.
		/// </summary>
		public TableCellAttributes Attributes
		{
			get
			{
				return attributes;
			}
			set
			{
				attributes = value;
			}
		}


		string ITableCell.TagName
		{
			get
			{
				return this.tagName;
			}
		}


		bool ITableCell.Visible
		{
			get
			{
				return this.isVisible;
			}
			set
			{
				this.isVisible = value;
			}
		}

		private TableCellAttributes attributes = new TableCellAttributes();

		/// <summary>
		/// The CellFormat object and the attributes are shared with this cell, not copied, so edits
		/// through either cell show in both. Bounds, sizes, lines and the starting column and row
		/// start fresh.
		/// </summary>
		IInternalTableCell IInternalTableCell.ShallowClone()
        {
			return new TableCell2
			{
				TableCellInfo = TableCellInfo,
				attributes = attributes,
				BorderWidth = BorderWidth,
				cp = cp,
				endPos = endPos,
				Parent = Parent,
				BackColor = BackColor
			};
        }

		/// <summary>
		/// Goes deeper than ShallowClone. The CellFormat is cloned, with its own prefWidth, and any
		/// child table is cloned. Lines gets a new list that holds the same line objects.
		/// Attributes and BorderWidth are assigned as they are. Site and the starting column and
		/// row are not copied, so the copy starts unplaced.
		/// </summary>
		ITableCell ITableCell.Clone()
		{
			TableCell2 cell = new TableCell2(m_isHtmlCell);
			cell.m_tableCellInfo = this.m_tableCellInfo.Clone() as CellFormat;
			cell.BorderWidth = this.BorderWidth;
			cell.cp = this.cp;
			cell.endPos = this.endPos;
			cell.Parent = this.Parent;
			cell.backColor = this.backColor;
			cell.bounds = this.bounds;
			cell.actualWidth = this.actualWidth;
			cell.actualHeight = this.actualHeight;
			cell.attributes = this.attributes;
			cell.cellSpacing = this.cellSpacing;
			cell.foreColor = this.foreColor;
			cell.height = this.height;
			cell.len = this.len;
			cell.maxWidth = this.maxWidth;
			cell.minWidth = this.minWidth;
			cell.isVisible = this.isVisible;
			cell.hasOwnPadding = this.hasOwnPadding;
			if( childTable != null )
			{
				cell.childTable = childTable.Clone() as ReportTable;
			}
			cell.hasNoWidthUnit = this.hasNoWidthUnit;
			cell.Lines = new ArrayList(this.Lines);
			return cell;
		}

		/// <summary>
		/// Text positions stay at -1 until they are set.
		/// </summary>
		private int cp = -1;
		private int len = -1;
		private int endPos = -1;

		/// <summary>
		/// Sets the minimum size of the table cell.
		/// </summary>
		internal void SetMinSize(SizeF spc, int iMaxWidth)
		{
			SizeF minSize = new SizeF(spc.Width, spc.Height);

			CalculateValue(null, this.Attributes.Width.Value, this.Attributes.Width.Type);

			float fHeight = m_isHtmlCell ? 0 : iMaxWidth / 1440f;

			if (minSize == SizeF.Empty)
			{
				minWidth = 0;
				maxWidth = 0;
				height = fHeight;
				return;
			}
			float curMinWidth = minSize.Width;
			if (fHeight <= minSize.Height)
			{
				fHeight = minSize.Height;
			}

			//Need to set the minWidth to min width. 
			//we need to add this otherwise layout does not work when there is a tables with one column.
			minWidth = curMinWidth;
			maxWidth = curMinWidth;

			// Negative border widths are skipped, so they never lower the height.
			float curWidth = m_borderWidth.Top;
			if (curWidth >= 0)
				fHeight += curWidth;
			curWidth = m_borderWidth.Bottom;
			if (curWidth >= 0)
				fHeight += curWidth;
			
			this.height = fHeight;
		}



		/// <summary>
		/// Passes the bounds to ReportTable.OffSet twice: first with the border widths, where zero
		/// or negative sides become 0, and then with the four padding sides converted by
		/// CalculateValue. With no Graphics, pixel padding passes through unchanged. The result is
		/// cached in m_contentBounds, which RenderToPage reads for its width.
		/// </summary>
		RectangleF GetContentBounds()
		{
			RectangleF curBounds = bounds;

			float fleftBorerWidth = m_borderWidth.Left <= 0 ? 0 : m_borderWidth.Left;
			float frightBorderWidth = m_borderWidth.Right <= 0 ? 0 : m_borderWidth.Right;
			float ftopBorderWidth = m_borderWidth.Top <= 0 ? 0 : m_borderWidth.Top;
			float fbottomBorderWidth = m_borderWidth.Bottom <= 0 ? 0 : m_borderWidth.Bottom;
			curBounds = ReportTable.OffSet(curBounds, fleftBorerWidth, frightBorderWidth, ftopBorderWidth, fbottomBorderWidth);

			fleftBorerWidth = CalculateValue(null, attributes.Padding.Left.Value, attributes.Padding.Left.Type);
			frightBorderWidth = CalculateValue(null, attributes.Padding.Right.Value, attributes.Padding.Right.Type);
			ftopBorderWidth = CalculateValue(null, attributes.Padding.Top.Value, attributes.Padding.Top.Type);
			fbottomBorderWidth = CalculateValue(null, attributes.Padding.Bottom.Value, attributes.Padding.Bottom.Type);
			curBounds = ReportTable.OffSet(curBounds, fleftBorerWidth, frightBorderWidth, ftopBorderWidth, fbottomBorderWidth);

			m_contentBounds = curBounds;

			// If the adjusted rectangle is empty, the full bounds are returned, but
			// m_contentBounds still holds the empty rectangle.
			if (m_contentBounds == RectangleF.Empty)
			{
				return bounds;
			}
			return m_contentBounds;
		}
		/// <summary>
		/// Returns the width left for text: the cell width in inches, multiplied by ColSpan for
		/// non-HTML cells, minus the left and right padding and the left and right border widths,
		/// floored at 0. For example, width 1.5 in, ColSpan 2, padding 0.05 per side and borders
		/// 0.01 per side give 3 − 0.1 − 0.02 = 2.88. A width of zero or less returns 0 at once.
		/// iMaxWidth and bForceZero are not read.
		/// </summary>
		internal float GetContentlayoutWidth(float iMaxWidth, bool bForceZero)
		{
			float fRealMaxWidth = CalculateValue(null, Attributes.Width.Value, Attributes.Width.Type);
			if (fRealMaxWidth <= 0)
			{

				fRealMaxWidth = 0;
				return fRealMaxWidth;
			}
			if (!m_isHtmlCell)
			{
				fRealMaxWidth *= this.Attributes.ColSpan;
			}

			fRealMaxWidth -= CalculateValue(null, Attributes.Padding.Left.Value + Attributes.Padding.Right.Value, Attributes.Padding.Type);
			fRealMaxWidth -= CalculateValue(null, BorderWidth.Left + BorderWidth.Right, UnitType.Inches);
			if (fRealMaxWidth <= 0)
			{
				fRealMaxWidth = 0;
				return fRealMaxWidth;
			}

			return fRealMaxWidth;

		}

		/// <summary>
		/// The getter creates the list on first use. The renderers read m_lines directly, so they
		/// still check for null after a null set.
		/// </summary>
		internal ArrayList Lines
		{
			get
			{
				if (m_lines == null)
				{
					m_lines = new ArrayList();
				}
				return m_lines;
			}
			set
			{
				m_lines = value;
			}
		}
		private ArrayList m_lines;
		/// <summary>
		/// r is in inches and is scaled to pixels by DPI. Each TextLine2 is drawn piece by piece
		/// from its offsets, baseline and font height. Drawing stops when a line starts below the
		/// content bottom, or once the lines drawn reach logHeight inches. margin is not read.
		/// </summary>
		void RenderToGraphics(Graphics dc, RectangleF r,
			float margin, float logHeight)
		{
			if (m_lines == null)
			{
				return;
			}

			int ilineCount = m_lines.Count;
			if (ilineCount <= 0)
			{
				return;
			}
			float dpix = dc.DpiX;
			float dpiy = dc.DpiY;

			RectangleF rect = new RectangleF(r.Left * dpix, r.Top * dpiy, r.Width * dpix, r.Height * dpiy);

			bool bGridTextRendering = false;
			TextRenderingHint oldHint = dc.TextRenderingHint;

			// System-default and single-bit hinting are swapped for ClearType grid fit while
			// drawing. The old hint is restored at the end only if it was changed.
			switch (oldHint)
			{
				case TextRenderingHint.SystemDefault:
				case TextRenderingHint.SingleBitPerPixel:
				case TextRenderingHint.SingleBitPerPixelGridFit:
					bGridTextRendering = true;
					dc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					break;
			}



			RectangleF drawingRect = RectangleF.Empty;
			drawingRect.Y = rect.Top;
			// One StringFormat is reused across pieces and lines, so alignment and flags set for
			// one piece carry over until something resets them.
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.FormatFlags = 0;
			for (int i = 0; i < ilineCount; i++)
			{

				TextFlowLayout.TextLine2 lt = (TextFlowLayout.TextLine2)m_lines[i];
				float bottom = r.Bottom * dpiy;
				if (drawingRect.Y > bottom)
				{
					break;
				}
				int iPieces = lt.GetPieceCount();
				for (int j = 0; j < iPieces; j++)
				{
					TextFlowLayout.TextLine2.LinePiece2 stg = lt.GetPiece(j);
					drawingRect.X = rect.Left + stg.OffsetX * dpix;
					drawingRect.Width = rect.Width - stg.OffsetX * dpix;

					drawingRect.Height = stg.fontHeightInch * dpiy;

					// A piece that would cross the content bottom gets a shorter height, so a
					// rectangle-based DrawString clips it there.
					if (drawingRect.Y + drawingRect.Height > bottom)
					{
						drawingRect.Height = bottom - drawingRect.Y;
					}
					// With full justification, the last piece is aligned to the far edge. Earlier
					// pieces are shifted by the width that r.Width has beyond the content width,
					// then moved back by the right indent.
					if (lt.justify == JustifyFull)
					{
						if (j == iPieces - 1)
						{
							//last one
							format.Alignment = StringAlignment.Far;
							format.FormatFlags |= StringFormatFlags.FitBlackBox;
						}
						else
						{
                            format.Alignment = StringAlignment.Near;
							float ldrawingWidth = (r.Width - lt.contentWidth) * dpiy;
							drawingRect.X = drawingRect.X + ldrawingWidth;
							drawingRect.Width -= ldrawingWidth;
							drawingRect.X -= lt.rightIndent;
						}
					}

					// The direction flag is set or cleared on every piece, so the shared format
					// doesn't carry it over from an earlier line.
					if (lt.righttoleft != 0)
					{
						format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

					}
					else
					{
						format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
					}
					// A pictureIndex of -1 marks a text piece; any other value indexes an image in
					// Parent.Pictures.
					if(stg.pictureIndex == -1)
					{
						float oldY = drawingRect.Y;

						// Moves from the line top down to this piece's top relative to the
						// baseline. The move is undone after drawing, so the next piece starts
						// from the same line top.
						drawingRect.Y += (lt.baseLinePos - stg.yOffset) * dpiy;

						// Lines that are neither centered nor fully justified are drawn at a
						// point, so the text is not wrapped or clipped by the rectangle.
						if (lt.justify != JustifyCenter && lt.justify != JustifyFull)
						{
							format.Alignment = StringAlignment.Near;
							PointF pt = new PointF(drawingRect.Left, drawingRect.Top);

							// The highlight starts at oldY, the line top, so it spans the full
							// line height.
							DrawBackcolor(dc, pt.X, oldY, stg, lt);
							using (Brush brush = new SolidBrush(stg.color))
							{
								dc.DrawString(stg.Text, stg.font, brush, pt, format);
							}
						}
						else if (lt.justify == JustifyFull)
						{
							// TrimEnd with an empty array removes trailing white space, so a piece
							// made only of spaces draws nothing.
							string text = stg.Text.TrimEnd(Array.Empty<char>());
							if (text.Length != 0)
							{

								if (lt.righttoleft != 0)
								{
									format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

								}

								DrawBackcolor(dc, drawingRect.Left, oldY, stg, lt);
								using (Brush brush = new SolidBrush(stg.color))
								{
									dc.DrawString(text, stg.font, brush, drawingRect, format);
								}
							}
						}
						else if (lt.justify == JustifyCenter)
						{

							string text = stg.Text.TrimEnd(Array.Empty<char>());
							format.Alignment = StringAlignment.Center;
							if (text.Length != 0)
							{
								// This replaces the shared format, so later pieces in this call
								// use it. Alignment is Near because centering is done by moving
								// the rectangle.
								format = new StringFormat(StringFormat.GenericTypographic);
								format.Alignment = StringAlignment.Near;
								format.FormatFlags = 0;
								if (lt.righttoleft != 0)
								{
									format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

								}
								// Half the unused width. For example, a 3 in rectangle at 96 DPI
								// holding 2 in of content moves by (288 − 192) / 2 = 48 px.
								float diffx = (rect.Width - lt.contentWidth * dpix) / 2;
								drawingRect.Width -= diffx;
								drawingRect.X += diffx;

								DrawBackcolor(dc, drawingRect.Left, oldY, stg, lt);

								using (Brush brush = new SolidBrush(stg.color))
								{
									dc.DrawString(text, stg.font, brush, drawingRect, format);
								}
							}
						}


						drawingRect.Y -= (lt.baseLinePos - stg.yOffset) * dpiy;
					}
					else
					{
                        // The image Y is worked out in inches (pixel Y divided by DPI plus the
                        // piece offset), then scaled back to pixels. Nothing is drawn when the
                        // parent or its picture list is missing.
                        if (Parent != null && Parent.Pictures != null)
                        {
                            float offSetY = Parent.Pictures.CalculateImageYOffset(stg.pictureIndex, (float)drawingRect.Y / dc.DpiY + stg.yOffset,
                                                                                  lt.baseLinePos);
                            Parent.Pictures.Render(dc, stg.pictureIndex, drawingRect.X, offSetY * dc.DpiY);
                        }
					}

				}

				// Advances by this line's own height. The logHeight limit is measured from the
				// content top.
				drawingRect.Y += lt.lineHeight * dpiy;
				if ((drawingRect.Y - rect.Top) >= logHeight * dpiy)
				{
					break;
				}
			}

			if (bGridTextRendering)
			{
				dc.TextRenderingHint = oldHint;
			}
		}

        /// <summary>
        /// Fills a rectangle one piece wide and one line tall. x and oldY are already in pixels,
        /// while the width and height are inches scaled here. An empty back color draws nothing.
        /// </summary>
        private void DrawBackcolor(Graphics dc, float x, float oldY, TextFlowLayout.TextLine2.LinePiece2 stg, TextFlowLayout.TextLine2 lt)
        {
            if (stg.backColor != Color.Empty)
            {
                using (Brush tbrush = new SolidBrush(stg.backColor))
                {
                    dc.FillRectangle(tbrush, x, oldY, stg.width * dc.DpiX, lt.lineHeight * dc.DpiY);
                }
            }
        }




		/// <summary>
		/// Page counterpart of RenderToGraphics. Everything stays in inches, and the canvas back
		/// color, fore color, alignment, direction and font are changed per piece, then restored at
		/// the end. With margin m, drawing starts m inches above ptLocation.Y and lines wholly
		/// above ptLocation.Y are skipped. For example, margin 0.5 with 0.2 in lines skips two
		/// lines and draws the third, which straddles ptLocation.Y.
		/// </summary>
		private void RenderContentToPage(DrawCanvas section, PointF ptLocation, float width, float margin, float logHeight)
		{
			Color preBackColor = section.BackColor;
			// The whole-cell background is filled before the lines. The early returns below
			// restore the canvas back color so the fill color does not carry over.
			if (BackColor != Color.Empty)
			{
				section.BackColor = BackColor;
				section.FillRect(bounds);


			}

			if (m_lines == null)
			{

				if (section.BackColor != preBackColor)
					section.BackColor = preBackColor;
				return;
			}
			int ilineCount = m_lines.Count;
			if (ilineCount <= 0)
			{
				if (section.BackColor != preBackColor)
					section.BackColor = preBackColor;
				return;
			}

			Color preForeColor = section.ForeColor;
			TextAlignment preAlignment = section.TextAlignment;
			bool bRightToLeft = section.RightToLeft;
			GrapeCity.ActiveReports.Document.Drawing.Font previousFont = section.Font;
			RectangleF rect = new RectangleF(ptLocation.X, ptLocation.Y, width, logHeight - margin);


			RectangleF drawingRect = RectangleF.Empty;
			drawingRect.Y = ptLocation.Y - margin;
			for (int i = 0; i < ilineCount; i++)
			{

				TextFlowLayout.TextLine2 lt = (TextFlowLayout.TextLine2)m_lines[i];
				float lineHeightInch = lt.lineHeight;
				if (drawingRect.Y + lineHeightInch < ptLocation.Y)
				{
					drawingRect.Y += lineHeightInch;
					continue;
				}
				// Stops at the first line that starts past logHeight from the shifted start. The
				// 1e-05 added means a line starting exactly at the limit is also cut, even with
				// float rounding.
				if (drawingRect.Y - ptLocation.Y + margin + 1e-05f > logHeight)
				{
					break;
				}
				int iPieces = lt.GetPieceCount();

				float tableBottom = ptLocation.Y + logHeight - margin;
				float firstOffsetX = 0;
				for (int j = 0; j < iPieces; j++)
				{
					TextFlowLayout.TextLine2.LinePiece2 stg = lt.GetPiece(j);
					// The first piece's offset is saved so that centering and full justification
					// can subtract it from the free width.
					if(j == 0)
                    {
						firstOffsetX = stg.OffsetX;
					}
					drawingRect.X = rect.Left + stg.OffsetX;
					drawingRect.Width = rect.Width - stg.OffsetX;
					drawingRect.Height = stg.fontHeightInch;
					if (drawingRect.Y + drawingRect.Height > tableBottom)
					{
						drawingRect.Height = tableBottom - drawingRect.Y;
					}
					if (lt.justify == JustifyFull)
					{

						// Full justification shifts each piece right by the free width (rect width
						// minus content width minus the first offset), then left by the right
						// indent.
						float offSetRightX = rect.Width - lt.contentWidth - firstOffsetX;
						drawingRect.X += offSetRightX;
						drawingRect.X -= lt.rightIndent;
						drawingRect.Width -= offSetRightX;
					}

					if(stg.pictureIndex == -1)
					{
						drawingRect.Y += lt.baseLinePos - stg.yOffset;

						// The piece's own color is replaced by the cell's back color. The fill
						// uses the same centering offset as the text.
						stg.backColor = BackColor;
						if (stg.backColor != Color.Empty)
						{
							if (section.BackColor != stg.backColor)
							{
								section.BackColor = stg.backColor;
							}
							// For example, a 3 in rect, 2 in of content and a first offset of 0.2
							// give (3 − 2 − 0.2) / 2 = 0.4 in.
							float fillOffset = lt.justify == JustifyCenter ? (rect.Width - lt.contentWidth - firstOffsetX) / 2 : 0;
							section.FillRect(new RectangleF(drawingRect.Left + fillOffset, drawingRect.Top, stg.width, drawingRect.Height));
						}
						if (stg.Text.TrimEnd(Array.Empty<char>()).Length != 0)
						{
							if (section.ForeColor != stg.color)
							{
								section.ForeColor = stg.color;
							}


							// Alignment is set to Left only for lines that are not centered or
							// fully justified. The other lines keep the canvas alignment and are
							// placed by offsets.
							if (lt.justify != JustifyFull && lt.justify != JustifyCenter)
							{
								section.TextAlignment = TextAlignment.Left;
							}

							section.Font = FontExtensions.ToSection(stg.font);

							if (lt.righttoleft != 0)
							{
								section.RightToLeft = true;

							}
							else
							{
								section.RightToLeft = false;
							}
							float offSet = 0;
							if (lt.justify == JustifyCenter)
							{
								offSet = (rect.Width - lt.contentWidth - firstOffsetX) / 2;
							}
							if (!string.IsNullOrEmpty(stg.hyperlink))
							{
								section.DrawText(new string[] { stg.Text }, drawingRect.Left + offSet, drawingRect.Top, drawingRect.Width, drawingRect.Height, stg.hyperlink);
							}
							else
							{
								section.DrawText(new string[] { stg.Text }, drawingRect.Left + offSet, drawingRect.Top, drawingRect.Width, drawingRect.Height);
							}
						}
						drawingRect.Y -= lt.baseLinePos - stg.yOffset;
					}
					else
					{
						// Images use the line position plus a Y offset from Parent.Pictures.
						// Nothing is drawn without a parent or a picture list.
						float offSet = 0;
						if (lt.justify == JustifyCenter)
						{
							offSet = (rect.Width - lt.contentWidth) / 2;
						}
                        if (Parent != null && Parent.Pictures != null)
                        {
                            float offSetY = Parent.Pictures.CalculateImageYOffset(stg.pictureIndex, drawingRect.Y + stg.yOffset,
                                                                                  lt.baseLinePos);

                            Parent.Pictures.RenderToPage(section, stg.pictureIndex, drawingRect.Left + offSet, offSetY);
                        }
					}

				}

				drawingRect.Y += lt.lineHeight;


			}

			// Each canvas setting is written back only if it changed, leaving the canvas as it was
			// before this call.
			if (section.Font != previousFont)
			{
				section.Font = previousFont;
			}

			if (section.RightToLeft != bRightToLeft)
			{
				section.RightToLeft = bRightToLeft;
			}

			if (section.TextAlignment != preAlignment)
			{
				section.TextAlignment = preAlignment;
			}

			if (section.ForeColor != preForeColor)
			{
				section.ForeColor = preForeColor;
			}
			if (section.BackColor != preBackColor)
				section.BackColor = preBackColor;

		}



		/// <summary>
		/// context.tag must be a Page, and endPos is used as the height limit in inches. Content is
		/// drawn from the top-left of the content bounds with no margin, using the width that
		/// GetContentBounds has just cached. The border goes on last, over the content, with each
		/// border width multiplied by 144 for DrawBorder.
		/// </summary>
		public void RenderToPage(PageSegment context)
		{
			Page page = (Page)context.tag;
			float fheight = context.endPos;

			DrawCanvas section = new DrawCanvas(DeviceInfo.Default, GdiTextLayoutService.Instance, GdiImageConverterService.Instance, page);

			RectangleF contentBounds = GetContentBounds();
			float fwidth = m_contentBounds.Width;

			RenderContentToPage(section, new PointF(contentBounds.X, contentBounds.Y), fwidth, 0, fheight);


			RectangleF cellBounds = bounds;
			section.DrawBorder(attributes.Border, cellBounds, m_borderWidth.Top * 144f, m_borderWidth.Left * 144f, m_borderWidth.Bottom * 144f, m_borderWidth.Right * 144f);
		}

		/// <summary>
		/// Converts a value to inches. Inches pass through, twips are divided by 1440 (720 gives
		/// 0.5), and pixels are divided by the horizontal DPI. With no Graphics, pixel values are
		/// returned unchanged, and so are values in any unit not listed.
		/// </summary>
		internal static float CalculateValue(Graphics dc, float value, UnitType uType)
		{

			switch (uType)
			{
				default:
				case UnitType.Inches:
					return value;
				case UnitType.Pixel:
					if (dc == null)
					{
						return value;
					}
					return value / dc.DpiX;
				case UnitType.Twips:
					return value / 1440f;
			}
		}


		private readonly string tagName = "TD";
		private int startingColumn = -1;
		private int startingRow = -1;

		private float minWidth;
		private float maxWidth;
		private float height;
		private bool isVisible = true;
		private bool hasOwnPadding = false;
		private bool hasNoWidthUnit = false;

		private float actualWidth;
		private float actualHeight;

		private SizeF cellSpacing;
		private RectangleF bounds;
		private ICellSite site;

		private System.ComponentModel.PropertyChangedEventHandler addh;

        /// <summary>
        /// Builds a text dump of the line count, piece X offsets, line heights and baselines for
        /// inspecting layout. It reads m_lines directly rather than through Lines.
        /// </summary>
        internal string DebugLines()
        {
            StringBuilder sb = new StringBuilder();
            int iLines = m_lines.Count;
            sb.AppendFormat("\r\nlineCount: " + iLines.ToString());
            for(int i=0;i<iLines;i++)
            {
                TextFlowLayout.TextLine2 desLine=(TextFlowLayout.TextLine2)m_lines[i];
                sb.AppendFormat("\r\nlinePieceCount: " + desLine.GetPieceCount().ToString());
                for(int j=0;j<desLine.GetPieceCount();j++)
                {
                    sb.AppendFormat("\r\npiece.X: " + desLine.GetPiece(j).OffsetX.ToString());
                }
                sb.AppendFormat("\r\nline lineHeight: {0} baselinepos: {1} ",desLine.lineHeight,desLine.baseLinePos);
            }
            return sb.ToString();
        }

        internal RectangleF GetBounds()
        {
            return bounds;
        }
	}
}
