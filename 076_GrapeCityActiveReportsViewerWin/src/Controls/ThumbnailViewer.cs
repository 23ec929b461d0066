/*
 * Lays out page thumbnails in a scrollable grid, paints the visible ones, and turns mouse clicks
 * and navigation keys into a selected page index. Page images are fetched through PageGetter only
 * while painting, so the control keeps just counts and geometry. RecalcLayout derives the column
 * and row counts and the scrollable area from the client width, thumbnail size and font height.
 * GetImageRect, IndexFromPoint and OnPaint reuse the same row pitch and left offset. Setting
 * SelectedIndex scrolls the selection into view, repaints and raises SelectedPageChanged, and
 * theme colors arrive through the delegates returned by GetElements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
	/// <summary>
	/// The viewer that shows thumbnails of document pages.
	/// </summary>
	[ToolboxItem(false)]
	internal class ThumbnailViewer : ScrollableControl, IColorableControl
	{
		/// <summary>
		/// The minimum width and height of the thumbnails.
		/// </summary>
		public const int MinThumbSize = 16;

		/// <summary>
		/// SuppressScroll stops RecalcLayout from scrolling back to the selection; the PageCount
		/// setter uses it so that adding pages does not move the view.
		/// </summary>
		private enum Mode
		{
			None,
			SuppressScroll,
		}

		private const int HorizontalGap = 12;
		private const int MinMarginX = 16;
		private const int MarginY = 12;
		private const int SelectionFrameWeight = 2;
		private const int VerticalGap = 8;

		/// <summary>
		/// Grid cached by the last RecalcLayout; _colCount is 0 until the first layout and at least
		/// 1 after it, and GetImageRect and IndexFromPoint divide or compare by it.
		/// </summary>
		private int _colCount;
		private int _rowCount;
		private int _pageCount;
		private int _selectedIndex = -1;
		/// <summary>
		/// Height reserved under each thumbnail for its page number, so it is part of every row
		/// pitch (thumbnail height + font height + VerticalGap).
		/// </summary>
		private int _fontHeight;

		private IContainer components;

		private Size _thumbSize = new Size(32, 48);

		/// <inheritdoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Color BackColor { get; set; } = Color.White;

		/// <summary>Gets or sets the background color of a selected thumbnail.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color SelectedBackColor { get; set; } = SystemColors.Highlight;
		/// <summary>Gets or sets the border color of a thumbnail.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BorderColor { get; set; } = Color.Black;
		/// <summary>Gets or sets the color of the thumbnail page number.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color TextColor { get; set; } = SystemColors.ControlText;
		/// <summary>Gets or sets the color of the selected thumbnail page number.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color SelectedTextColor { get; set; } = SystemColors.HighlightText;

		/// <summary>
		/// Creates a new instance of the <see cref="ThumbnailViewer"/> class.
		/// </summary>
		public ThumbnailViewer()
		{
			InitializeComponent();

			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			// Cached so OnFontChanged can tell whether the height really changed before relaying
			// out.
			_fontHeight = this.Font.Height;
		}

		/// <inheritdoc/>
		public IEnumerable<ColorableElement> GetElements()
		{
			// A theme sets colors by calling each element's ApplyColor, which writes one color
			// property; these setters do not call Invalidate themselves.
			return new[]
			{
				new ColorableElement { ControlType = ControlType.PageThumbnail, ElementType = ElementType.Background, ApplyColor = (c) => BackColor = c },
				new ColorableElement { ControlType = ControlType.PageThumbnail, ElementType = ElementType.Border,  ApplyColor = (c) => BorderColor = c },
				new ColorableElement { ControlType = ControlType.PageThumbnail, ElementType = ElementType.Text,  ApplyColor = (c) => TextColor = c },
				new ColorableElement { ControlType = ControlType.PageThumbnailSelected, ElementType = ElementType.Background, ApplyColor = (c) => SelectedBackColor = c },
				new ColorableElement { ControlType = ControlType.PageThumbnailSelected, ElementType = ElementType.Text, ApplyColor = (c) => SelectedTextColor = c },
			};
		}

		/// <inheritdoc/>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		/// <inheritdoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>Gets or sets the delegate used to get the page by its index.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Func<int, Image> PageGetter { get; set; }


		/// <summary>Gets or sets the total number of the thumbnails.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PageCount
		{
			get => _pageCount;

			set
			{
				if (value < 0)
				{
					throw new ArgumentException();
				}
				// An unchanged value returns early, skipping the relayout.
				if (_pageCount == value)
				{
					return;
				}

				_pageCount = value;
				RecalcLayout(Mode.SuppressScroll);
			}
		}

		/// <summary>Gets or sets the thumbnail size.</summary>
		/// <remarks>Width and height have to be at least 16 pixels.</remarks>
		/// <exception cref="ArgumentException">Thrown when <paramref name="value"/> is less than the <see cref="MinThumbSize"/>.</exception>
		[DefaultValue("32; 48")]
		public Size ThumbSize
		{
			get => _thumbSize;

			set
			{
				if (_thumbSize != value)
				{
					if (value.Width < MinThumbSize || value.Height < MinThumbSize)
					{
						throw new ArgumentException(
							Resources.ThumbnailsPane_SizeIsTooSmall, nameof(value));
					}

					_thumbSize = value;
					// Invalidate follows because RecalcLayout repaints only when the column or row
					// count changes.
					RecalcLayout(Mode.None);
					Invalidate();
				}
			}
		}

		/// <summary>Gets or sets the page index of the selected thumbnail.</summary>
		/// <value>The 0-based index of the selected page, or -1 if there is no selection.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SelectedIndex
		{
			get => _selectedIndex;
			set
			{
				// An index past the page count is let through: the viewer's current page is bound here
				// and can be set before the page's thumbnail is added.
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException(nameof(value), value, "");
				}
				if (_selectedIndex != value)
				{
					_selectedIndex = value;
					// ScrollIntoView ignores -1 and indices at or past the page count, so such a
					// selection is stored and announced without scrolling.
					ScrollIntoView(value);
					Invalidate();
					OnSelectionChanged(value);
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="SelectedPageChanged"/> event.
		/// </summary>
		protected virtual void OnSelectionChanged(int selectionIndex)
		{
			SelectedPageChanged?.Invoke(this, new SelectedPageChangeEventArgs(selectionIndex));
		}

		/// <summary>Occurs when the <see cref="SelectedIndex"/> changes.</summary>
		public event EventHandler<SelectedPageChangeEventArgs> SelectedPageChanged;

		/// <summary>
		/// Returns a thumbnail at the specified index.
		/// </summary>
		protected virtual Image GetPage(int pageIndex)
		{
			// Null when no getter is set; OnPaint then draws neither that image nor its page
			// number.
			return (PageGetter != null) ? PageGetter(pageIndex) : null;
		}

		/// <inheritdoc/>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			// Rows are found from the scroll offset; e.g. a 48 px thumbnail, 13 px font and 8 px
			// gap give a 69 px pitch, so an offset of 200 gives row (200-12)/69 = 2, and a 300 px
			// height gives last row 488/69 = 7.
			var firstRow = (-AutoScrollPosition.Y - MarginY) / (_thumbSize.Height + _fontHeight + VerticalGap);
			var lastRow = (-AutoScrollPosition.Y - MarginY + Bounds.Height) / (_thumbSize.Height + _fontHeight + VerticalGap);
			firstRow = Math.Max(0, firstRow);
			lastRow = Math.Max(0, lastRow);
			// The +1 keeps the partly visible last row; Math.Min stops at the final page.
			var lastIndex = Math.Min((lastRow + 1) * _colCount, _pageCount);

			// With no pages only the centered message is drawn; lastIndex is 0, so the loop does
			// not run.
			if (_pageCount == 0)
			{
				var strFormat = new StringFormat(StringFormatFlags.NoWrap);
				strFormat.Alignment = strFormat.LineAlignment = StringAlignment.Center;
				pe.Graphics.DrawString(Resources.ThumbnailsPane_NoPages, Font, new SolidBrush(TextColor), ClientRectangle, strFormat);
			}

			for (int i = firstRow * _colCount; i < lastIndex; ++i)
			{
				var rectImage = GetImageRect(i);
				// Layout rectangles are in content coordinates; AutoScrollPosition is zero or
				// negative, so this offset moves them into client coordinates.
				rectImage.Offset(AutoScrollPosition.X, AutoScrollPosition.Y);

				if (_selectedIndex == i)
				{
					// The selection is filled before the image, so it shows as a frame around the
					// image and behind the number.
					var selectionRect = GetSelectionRect(rectImage);
					pe.Graphics.FillRectangle(new SolidBrush(SelectedBackColor), selectionRect);
				}

				var image = GetPage(i);
				if (image != null)
				{
					// The image keeps its own size and is not scaled; a smaller one is centered in
					// the cell, e.g. 24x40 in a 32x48 cell moves by (4, 4), while a larger one
					// starts at the cell's corner.
					var rect = new Rectangle(rectImage.X, rectImage.Y, image.Width, image.Height);
					if (rect.Width < rectImage.Width)
					{
						rect.X += (rectImage.Width - rect.Width) / 2;
					}
					if (rect.Height < rectImage.Height)
					{
						rect.Y += (rectImage.Height - rect.Height) / 2;
					}
					// From here the border and number follow the image's real rectangle rather
					// than the cell; BackColor is filled first so transparent areas show the
					// background.
					rectImage = rect;

					using (var brush = new SolidBrush(BackColor))
					{
						pe.Graphics.FillRectangle(brush, rect);
					}

					pe.Graphics.DrawImage(image, rectImage.Location);
					using (var pen = new Pen(BorderColor))
					{
						// Width and height minus 1 keep the one-pixel border inside the image
						// rectangle.
						pe.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
					}

					var rectText = new Rectangle(rectImage.X, rectImage.Bottom, rectImage.Width, _fontHeight);
					var format = new StringFormat(StringFormatFlags.NoWrap);
					format.Alignment = format.LineAlignment = StringAlignment.Center;
					pe.Graphics.DrawString((i + 1).ToString(), Font,
						_selectedIndex == i ? new SolidBrush(SelectedTextColor) : new SolidBrush(TextColor), rectText, format);
				}
			}
		}

		/// <inheritdoc/>
		protected override void OnResize(EventArgs e)
		{
			// Columns are recomputed for the new client width before the base class raises Resize.
			RecalcLayout(Mode.None);
			base.OnResize(e);
		}

		/// <inheritdoc/>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			// Only a real height change alters the row pitch, so only then are the layout and
			// painting redone.
			if (_fontHeight != this.Font.Height)
			{
				_fontHeight = this.Font.Height;
				RecalcLayout(Mode.None);
				Invalidate();
			}
		}

		/// <inheritdoc/>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// IndexFromPoint returns -1 for margins, the area right of the last column and cells
			// past the last page, which leaves the selection as it is.
			var index = IndexFromPoint(e.X, e.Y);
			if (index >= 0)
			{
				SelectedIndex = index;
			}

			// Focus is taken on every click so that ProcessCmdKey receives the navigation keys
			// afterwards.
			Focus();
		}

		internal void ScrollUpDown(bool up)
		{
			if (_disposed)
			{
				return;
			}

			// y is the positive content offset of the view's top edge.
			int y = -AutoScrollPosition.Y;
			int height = base.ClientRectangle.Height;

			if (up)
			{
				y -= height;
				if (y < 0)
				{
					y = 0;
				}
			}
			else
			{
				// Paging down stops where the view shows the end of the content; e.g. a 1000 px
				// content height, a 300 px view and y = 600 give min(700, 900) = 700.
				y = Math.Min(base.AutoScrollMinSize.Height - height, y + height);
			}

			SetAutoScrollPosition(new Point(AutoScrollPosition.X, y));
		}

		private void SetAutoScrollPosition(Point autoScrollPosition)
		{
			Viewer.SafeWin32Call(() => { AutoScrollPosition = autoScrollPosition; });
		}

		private void SetAutoScrollMinSize(Size autoScrollMinSize)
		{
			Viewer.SafeWin32Call(() => { AutoScrollMinSize = autoScrollMinSize; });
		}

		/// <inheritdoc/>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Navigation keys are consumed here by returning true; Up and Down move one row
			// (_colCount items), while Left and Right move through the flat list, crossing row
			// ends.
			var newSelectedIndex = SelectedIndex;

			switch (keyData)
			{
				case Keys.PageDown:
					{ ScrollUpDown(false); return true; }
				case Keys.PageUp:
					{ ScrollUpDown(true); return true; }
				case Keys.Down:
					{
						newSelectedIndex += _colCount;
						// Down is clamped to the last page; e.g. 10 pages, 6 columns and selection
						// 7 give 13, clamped to 9, and with no pages this yields -1.
						if (newSelectedIndex >= _pageCount)
						{
							newSelectedIndex = _pageCount - 1;
						}

						SelectedIndex = newSelectedIndex;
						return true;
					}
				case Keys.Up:
					{
						newSelectedIndex -= _colCount;
						if (newSelectedIndex < 0)
						{
							newSelectedIndex = 0;
						}
						// The guard keeps Up from selecting page 0 when there are no pages.
						if (_pageCount > 0) SelectedIndex = newSelectedIndex;
						return true;
					}
				case Keys.Right:
					{
						if (newSelectedIndex < _pageCount - 1)
						{
							SelectedIndex = newSelectedIndex + 1;
						}
						return true;
					}
				case Keys.Left:
					{
						if (newSelectedIndex > 0)
						{
							SelectedIndex = newSelectedIndex - 1;
						}
						return true;
					}
				case Keys.End:
					{ if (_pageCount > 0) SelectedIndex = _pageCount - 1; return true; }
				case Keys.Home:
					{ if (_pageCount > 0) SelectedIndex = 0; return true; }
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void ScrollIntoView(int itemIndex)
		{
			if (itemIndex < 0 || itemIndex >= _pageCount)
			{
				return;
			}

			if (itemIndex >= 0)
			{
				// The selection rectangle is used, so the frame and the page number are both
				// brought fully into view.
				var rectSelection = GetSelectionRect(GetImageRect(itemIndex));
				ScrollIntoView(rectSelection);
			}
		}

		private void ScrollIntoView(Rectangle rect)
		{
			if (_disposed)
			{
				return;
			}

			var clientRect = ClientRectangle;
			// clientRect becomes the visible area in content coordinates.
			clientRect.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);

			int top;

			// A rectangle below the view is aligned to the view's bottom and one above it to the
			// top; when it is taller than the view, the bottom test wins. The horizontal position
			// is reset to 0.
			if (clientRect.Bottom < rect.Bottom)
			{
				top = rect.Bottom - clientRect.Height;
			}
			else if (clientRect.Top > rect.Top)
			{
				top = rect.Top;
			}
			else
			{
				return;
			}

			SetAutoScrollPosition(new Point(0, top));
		}

		private Rectangle GetSelectionRect(Rectangle imageRect)
		{
			// Example: a 32x48 image at (100, 12) with a 13 px font gives (98, 10) sized 36x65,
			// covering the frame and the number.
			var rect = Rectangle.Inflate(imageRect, SelectionFrameWeight, SelectionFrameWeight);
			rect.Height += _fontHeight;

			return rect;
		}

		private Rectangle GetImageRect(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= _pageCount)
			{
				return Rectangle.Empty;
			}
			// Pages run in rows; with 6 columns, index 8 is in row 1, column 2.
			var row = pageIndex / _colCount;
			var col = pageIndex % _colCount;

			var top = row * (_thumbSize.Height + _fontHeight + VerticalGap) + MarginY;
			var left = CalculateLeftOffset() + col * (_thumbSize.Width + HorizontalGap);

			return new Rectangle(left, top, _thumbSize.Width, _thumbSize.Height);
		}

		private int CalculateLeftOffset()
		{
			// The grid is centered: 6 columns of 32 px in a 300 px client give (300 - 264 + 12) /
			// 2 = 24, and the result is never below MinMarginX.
			var left = (ClientSize.Width - _colCount * (_thumbSize.Width + HorizontalGap) + HorizontalGap) / 2;

			return Math.Max(MinMarginX, left);
		}

		private void RecalcLayout(Mode mode)
		{
			if (_disposed)
			{
				return;
			}

			// Counts the thumbnails that fit between two MinMarginX margins, adding one gap
			// because the last column has none; e.g. (300 - 32 + 12) / 44 = 6.36 gives 6. At least
			// 1 column is kept even when the client is narrower.
			var colCount = (int)Math.Floor((ClientSize.Width - 2.0 * MinMarginX + HorizontalGap) / (_thumbSize.Width + HorizontalGap));
			colCount = Math.Max(colCount, 1);
			// Ceiling division; with 0 pages there are 0 rows and the scroll area is emptied.
			var rowCount = (_pageCount + colCount - 1) / colCount;

			var scrollPositionChanged = false;

			if (colCount * rowCount == 0)
			{
				SetAutoScrollMinSize(Size.Empty);
			}
			else
			{
				var newWidth = 2 * MinMarginX + colCount * (_thumbSize.Width + HorizontalGap) - HorizontalGap;
				// Top and bottom margins plus each row's pitch, minus the trailing gap; 3 rows of
				// 69 px give 12 + 207 - 8 + 12 = 223.
				var newHeight = MarginY + rowCount * (_thumbSize.Height + _fontHeight + VerticalGap) - VerticalGap + MarginY;
				var newSize = new Size(newWidth, newHeight);

				if (AutoScrollMinSize != newSize)
				{
					SetAutoScrollMinSize(newSize);
					scrollPositionChanged = true;
				}
			}

			if ((_colCount != colCount) || (_rowCount != rowCount))
			{
				if (_colCount != colCount)
				{
					scrollPositionChanged = true;
				}

				_colCount = colCount;
				_rowCount = rowCount;
				Invalidate();
			}

			// After a change in scroll size or column count the selection is scrolled back into
			// view, unless the caller passes SuppressScroll.
			if (scrollPositionChanged && mode != Mode.SuppressScroll)
			{
				ScrollIntoView(SelectedIndex);
			}
		}

		private int IndexFromPoint(int x, int y)
		{
			if (_disposed)
			{
				return -1;
			}

			// The reverse of GetImageRect: y is moved into content coordinates and divided by the
			// row pitch, and x is measured from the centered left offset.
			var relY = (float)(y - AutoScrollPosition.Y - MarginY) / (float)(_thumbSize.Height + _fontHeight + VerticalGap);
			var relX = (float)(x - CalculateLeftOffset()) / (float)(_thumbSize.Width + HorizontalGap);
			var index = -1;

			// A point in a gap or a number area maps to the cell whose pitch contains it; relX <
			// _colCount rejects points right of the last column.
			if (relY >= 0 && relX >= 0 && relX < _colCount)
			{
				index = (int)Math.Floor(relY) * _colCount + (int)Math.Floor(relX);
				if (index >= _pageCount)
				{
					index = -1;
				}
			}

			return index;
		}

		private bool _disposed;

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// The flag is set first; ScrollUpDown, ScrollIntoView, RecalcLayout and IndexFromPoint
			// check it and do nothing once disposal has begun.
			_disposed = true;

			if (!IsHandleCreated)
			{
				return;
			}

			if (disposing)
			{
				components?.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}

		/// <summary>
		/// Provides data for the <see cref="ThumbnailViewer.SelectedPageChanged"/> event.
		/// </summary>
		public class SelectedPageChangeEventArgs : EventArgs
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ThumbnailViewer.SelectedPageChangeEventArgs"/> class.
			/// </summary>
			/// <param name="pageIndex">The page index.</param>
			public SelectedPageChangeEventArgs(int pageIndex)
			{
				PageIndex = pageIndex;
			}

			/// <summary>
			/// Gets the page index.
			/// </summary>
			/// <value>The page index.</value>
			public int PageIndex { get; private set; }
		}
	}
}
