/*
 * Draws a scrollable grid of page thumbnails, each with its page number beneath it, and lets the
 * user select one page by mouse or keyboard. RecalcLayout works out the column count from the
 * client width and the row count from PageCount, and sets the scrollable content size.
 * GetImageRect turns a page index into a rectangle in content coordinates; OnPaint, scrolling and
 * IndexFromPoint all use the same cell pitch. Images are fetched during painting through GetPage,
 * so only visible rows are requested. Changing SelectedIndex scrolls that page into view, repaints
 * and raises SelectedPageChanged.
 */
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false)]
	internal class ThumbnailViewer : ScrollableControl, IColorableControl
	{
		#region Constants
		/// <summary>
		/// Layout spacing in pixels; each row is ThumbSize.Height plus the font height plus
		/// VerticalGap tall.
		/// </summary>
		private const int HorizontalGap = 12;
		private const int MinMarginX = 16;
		private const int MarginY = 12;
		public const int MinThumbSize = 16;
		private const int SelectionFrameWeight = 2;
		private const int VerticalGap = 8;
		#endregion

		#region Fields

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Color BackColor { get; set; } = Color.White;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color SelectedBackColor { get; set; } = SystemColors.Highlight;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BorderColor { get; set; } = Color.Black;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color TextColor { get; set; } = SystemColors.ControlText;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color SelectedTextColor { get; set; } = SystemColors.HighlightText;

		/// <summary>
		/// SuppressScroll tells RecalcLayout not to scroll the selection into view, so a PageCount
		/// change leaves the scroll position alone.
		/// </summary>
		private enum Mode
		{
			None = 0,
			SuppressScroll = 1,
		}

		/// <summary>
		/// Set only by RecalcLayout; once it has run with pages present, _colCount is at least 1,
		/// which GetImageRect and IndexFromPoint rely on when dividing.
		/// </summary>
		private int _colCount;
		private int _rowCount;
		private int _pageCount;
		/// <summary>
		/// Cached Font.Height: the strip under each thumbnail reserved for its page number,
		/// refreshed in OnFontChanged.
		/// </summary>
		private int _fontHeight;
		/// <summary>
		/// -1 means no page is selected.
		/// </summary>
		private int _selectedIndex = -1;
		private Size _thumbSize = new Size(32, 48);
		private bool _disposed;
		private IContainer components;
		#endregion

		#region Constructor

		public ThumbnailViewer()
		{
			InitializeComponent();

			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			_fontHeight = Font.Height;
		}
		#endregion

		#region IColorableControl Implementation
		/// <summary>
		/// Theming applies colors through these setters, one per control and element type pair; the
		/// selected border has no entry.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new ColorableElement[] {
				new ColorableElement {
					ControlType = ControlType.PageThumbnail,
					ElementType = ElementType.Background,
					ApplyColor = color => { BackColor = color; },
				},
				new ColorableElement {
					ControlType = ControlType.PageThumbnail,
					ElementType = ElementType.Border,
					ApplyColor = color => { BorderColor = color; },
				},
				new ColorableElement {
					ControlType = ControlType.PageThumbnail,
					ElementType = ElementType.Text,
					ApplyColor = color => { TextColor = color; },
				},
				new ColorableElement {
					ControlType = ControlType.PageThumbnailSelected,
					ElementType = ElementType.Background,
					ApplyColor = color => { SelectedBackColor = color; },
				},
				new ColorableElement {
					ControlType = ControlType.PageThumbnailSelected,
					ElementType = ElementType.Text,
					ApplyColor = color => { SelectedTextColor = color; },
				},
			};
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		#endregion
		#region Bindable Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Func<int, Image> PageGetter { get; set; }

		/// <summary>
		/// Negative values throw; an unchanged value is ignored; otherwise the layout is recomputed
		/// without scrolling.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PageCount
		{
			get { return _pageCount; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentException();
				}
				if (_pageCount == value)
				{
					return;
				}
				_pageCount = value;
				RecalcLayout(Mode.SuppressScroll);
			}
		}

		/// <summary>
		/// Both sides must be at least MinThumbSize; a change recomputes columns and rows and
		/// repaints.
		/// </summary>
		[DefaultValue("32; 48")]
		public Size ThumbSize
		{
			get { return _thumbSize; }
			set
			{
				if (_thumbSize != value)
				{
					if (value.Width < MinThumbSize || value.Height < MinThumbSize)
					{
						throw new ArgumentException(Properties.Resources.ThumbnailsPane_SizeIsTooSmall, nameof(value));
					}
					_thumbSize = value;
					RecalcLayout(Mode.None);
					Invalidate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				// An index past the page count is let through: the viewer's current page is bound here
				// and can be set before the page's thumbnail is added.
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException(nameof(value), value, string.Empty);
				}
				if (_selectedIndex != value)
				{
					_selectedIndex = value;
					// ScrollIntoView ignores indices outside the page range, so a page that is not
					// yet present is selected without scrolling.
					ScrollIntoView(value);
					Invalidate();
					OnSelectionChanged(value);
				}
			}
		}

		#endregion

		#region Custom Events

		public class SelectedPageChangeEventArgs : EventArgs
		{

			public SelectedPageChangeEventArgs(int pageIndex)
			{
				PageIndex = pageIndex;
			}

			public int PageIndex { get; private set; }
		}

		protected virtual void OnSelectionChanged(int selectionIndex)
		{
			SelectedPageChanged?.Invoke(this, new SelectedPageChangeEventArgs(selectionIndex));
		}

		public event EventHandler<SelectedPageChangeEventArgs> SelectedPageChanged;

		#endregion

		#region Protected Methods

		protected virtual Image GetPage(int pageIndex)
		{
			return PageGetter == null ? null : PageGetter(pageIndex);
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// Only rows that overlap the view are drawn. With a 48-pixel thumb, font height 13 and
		/// scroll offset 200, the pitch is 69, the first row is (200-12)/69 = 2 and, for a
		/// 300-pixel-high control, the last is 488/69 = 7.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			int firstVisibleRowIndex = (-AutoScrollPosition.Y - MarginY) / (_thumbSize.Height + _fontHeight + VerticalGap);
			int lastVisibleRowIndex = (-AutoScrollPosition.Y - MarginY + Bounds.Height) / (_thumbSize.Height + _fontHeight + VerticalGap);

			firstVisibleRowIndex = Math.Max(0, firstVisibleRowIndex);
			lastVisibleRowIndex = Math.Max(0, lastVisibleRowIndex);

			// This is an exclusive bound: the end of the last visible row, capped at the page
			// count.
			int lastVisiblePageIndex = Math.Min((lastVisibleRowIndex + 1) * _colCount, _pageCount);

			// With no pages a centered message is shown and the loop below runs zero times.
			if (_pageCount == 0)
			{
				var sf = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
				pe.Graphics.DrawString(Properties.Resources.ThumbnailsPane_NoPages, Font, new SolidBrush(TextColor), ClientRectangle, sf);
			}

			for (int pageIndex = firstVisibleRowIndex * _colCount; pageIndex < lastVisiblePageIndex; ++pageIndex)
			{
				var imageRect = GetImageRect(pageIndex);
				// AutoScrollPosition is zero or negative, so this shifts the content rectangle
				// into client coordinates.
				imageRect.Offset(AutoScrollPosition.X, AutoScrollPosition.Y);

				if (_selectedIndex == pageIndex)
				{
					// The highlight is painted first, so it shows as a frame around the image and
					// behind the page number.
					var selectionRect = GetSelectionRect(imageRect);
					pe.Graphics.FillRectangle(new SolidBrush(SelectedBackColor), selectionRect);
				}

				// With no image, nothing but the selection highlight is drawn for this page.
				var image = GetPage(pageIndex);
				if (image != null)
				{
					// The image is drawn at its own size, not scaled, and is centered in the slot
					// when smaller: a 20-pixel-wide image in a 32-pixel slot moves right by 6.
					var pageRect = new Rectangle(imageRect.X, imageRect.Y, image.Width, image.Height);
					if (pageRect.Width < imageRect.Width)
					{
						pageRect.X += (imageRect.Width - pageRect.Width) / 2;
					}
					if (pageRect.Height < imageRect.Height)
					{
						pageRect.Y += (imageRect.Height - pageRect.Height) / 2;
					}

					imageRect = pageRect;

					using (SolidBrush bkgBrush = new SolidBrush(BackColor))
					{
						pe.Graphics.FillRectangle(bkgBrush, pageRect);
					}

					pe.Graphics.DrawImage(image, imageRect.Location);

					using (Pen p = new Pen(BorderColor))
					{
						pe.Graphics.DrawRectangle(p, pageRect.X, pageRect.Y, pageRect.Width - 1, pageRect.Height - 1);
					}

					// The number sits directly under the drawn image, because imageRect now holds
					// the image's own bounds.
					var textRect = new Rectangle(imageRect.X, imageRect.Bottom, imageRect.Width, _fontHeight);
					var sf = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
					pe.Graphics.DrawString((pageIndex + 1).ToString(), Font, _selectedIndex == pageIndex ? new SolidBrush(SelectedTextColor) : new SolidBrush(TextColor), textRect, sf);
				}

			}
		}

		protected override void OnResize(EventArgs e)
		{
			// A width change can change how many columns fit.
			RecalcLayout(Mode.None);
			base.OnResize(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			if (_fontHeight != Font.Height)
			{
				_fontHeight = Font.Height;
				RecalcLayout(Mode.None);
				Invalidate();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Clicks outside any cell return -1 and leave the selection unchanged; taking focus
			// lets ProcessCmdKey receive the arrow keys.
			int clickedIndex = IndexFromPoint(e.X, e.Y);

			if (clickedIndex >= 0)
			{
				SelectedIndex = clickedIndex;
			}

			Focus();
		}

		/// <summary>
		/// Scrolls by one client height, clamped at the top and at content height minus client
		/// height. With content 1000 high, client 300 and position 600, scrolling down gives
		/// min(700, 900) = 700.
		/// </summary>
		internal void ScrollUpDown(bool up)
		{
			if (_disposed)
			{
				return;
			}
			int yScrollPosition = -AutoScrollPosition.Y;
			int dy = ClientRectangle.Height;

			if (up)
			{
				yScrollPosition -= dy;
				if (yScrollPosition < 0)
				{
					yScrollPosition = 0;
				}
			}
			else
			{
				yScrollPosition = Math.Min(AutoScrollMinSize.Height - dy, yScrollPosition + dy);
			}

			SetAutoScrollPosition(new Point(AutoScrollPosition.X, yScrollPosition));
		}

		private void SetAutoScrollPosition(Point autoScrollPosition) => Viewer.SafeWin32Call(() => AutoScrollPosition = autoScrollPosition);
		private void SetAutoScrollMinSize(Size autoScrollMinSize) => Viewer.SafeWin32Call(() => AutoScrollMinSize = autoScrollMinSize);

		/// <summary>
		/// Up and Down move a whole row (_colCount pages), Left and Right move one page, and Home
		/// and End jump to the ends; handled keys return true so the base does not process them.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			var index = SelectedIndex;
			switch (keyData)
			{
				case Keys.PageDown:
					ScrollUpDown(false);
					return true;
				case Keys.PageUp:
					ScrollUpDown(true);
					return true;
				case Keys.Down:
					// With 4 columns, 7 pages and page 5 selected, Down gives 9, which is clamped
					// to the last page, 6.
					index += _colCount;
					if (index >= _pageCount)
					{
						index = _pageCount - 1;
					}
					SelectedIndex = index;
					return true;
				case Keys.Up:
					// With nothing selected (-1), Up clamps to 0 and selects the first page.
					index -= _colCount;
					if (index < 0)
					{
						index = 0;
					}
					if (_pageCount > 0)
					{
						SelectedIndex = index;
					}
					return true;
				case Keys.Right:
					if (index < _pageCount - 1)
					{
						SelectedIndex = index + 1;
					}
					return true;
				case Keys.Left:
					if (index > 0)
					{
						SelectedIndex = index - 1;
					}
					return true;
				case Keys.End:
					if (_pageCount > 0)
					{
						SelectedIndex = _pageCount - 1;
					}
					return true;
				case Keys.Home:
					if (_pageCount > 0)
					{
						SelectedIndex = 0;
					}
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		#region Private Methods
		private void ScrollIntoView(int itemIndex)
		{
			if (itemIndex < 0 || itemIndex >= _pageCount)
			{
				return;
			}
			if (itemIndex >= 0)
			{
				var itemRect = GetImageRect(itemIndex);
				var selectionRect = GetSelectionRect(itemRect);
				ScrollIntoView(selectionRect);
			}
		}

		/// <summary>
		/// rect is in content coordinates, and clientRect is shifted into the same space to get the
		/// visible area. When rect extends below the view, its bottom is aligned to the view's
		/// bottom; when it extends above, its top is aligned to the view's top. The horizontal
		/// position is reset to 0.
		/// </summary>
		private void ScrollIntoView(Rectangle rect)
		{
			if (_disposed)
			{
				return;
			}
			var clientRect = ClientRectangle;
			clientRect.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			int newScrollValue;
			if (clientRect.Bottom < rect.Bottom)
			{
				newScrollValue = rect.Bottom - clientRect.Height;
			}
			else
			{
				if (clientRect.Top > rect.Top)
				{
					newScrollValue = rect.Top;
				}
				else
				{
					return;
				}
			}
			SetAutoScrollPosition(new Point(0, newScrollValue));
		}

		private Rectangle GetSelectionRect(Rectangle imageRect)
		{
			// Grows the image rectangle by SelectionFrameWeight on each side and extends it down
			// to cover the page number.
			var rc = Rectangle.Inflate(imageRect, SelectionFrameWeight, SelectionFrameWeight);
			rc.Height += _fontHeight;
			return rc;
		}

		/// <summary>
		/// With 4 columns, a left offset of 18 and font height 13, page 5 is row 1, column 1, at x
		/// = 18 + 44 = 62 and y = 69 + 12 = 81.
		/// </summary>
		private Rectangle GetImageRect(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= _pageCount)
			{
				return Rectangle.Empty;
			}
			int row = pageIndex / _colCount;
			int col = pageIndex % _colCount;
			return new Rectangle(
				CalculateLeftOffset() + (col * (_thumbSize.Width + HorizontalGap)),
				row * (_thumbSize.Height + _fontHeight + VerticalGap) + MarginY,
				_thumbSize.Width,
				_thumbSize.Height);
		}

		/// <summary>
		/// Centers the grid by halving the spare width, but never goes below MinMarginX; a
		/// 200-pixel client with 4 columns of 32 gives (200 - 176 + 12) / 2 = 18.
		/// </summary>
		private int CalculateLeftOffset() => Math.Max(MinMarginX, (ClientSize.Width - (_colCount * (_thumbSize.Width + HorizontalGap)) + HorizontalGap) / 2);

		private void RecalcLayout(Mode mode)
		{
			if (_disposed)
			{
				return;
			}

			// A gap is added back because the last column has no gap after it: a 200-pixel width
			// with 32-pixel thumbs fits floor((200 - 32 + 12) / 44) = 4 columns.
			var itemsInRow = (int)Math.Floor(((ClientSize.Width - (MinMarginX * 2)) + HorizontalGap) / (double)(_thumbSize.Width + HorizontalGap));
			// At least one column is kept even when the control is narrower than a thumbnail.
			itemsInRow = Math.Max(itemsInRow, 1);
			// Ceiling division: 7 pages in 4 columns make 2 rows.
			var rowCount = (_pageCount + itemsInRow - 1) / itemsInRow;

			bool needUpdateLayout = false;

			// With no pages the scroll area is cleared.
			if ((itemsInRow * rowCount) == 0)
			{
				SetAutoScrollMinSize(Size.Empty);
			}
			else
			{
				// The content size is margins on both sides plus the cells, less the trailing gap
				// after the last column and row.
				int width = (MinMarginX * 2) + (itemsInRow * (_thumbSize.Width + HorizontalGap)) - HorizontalGap;
				int height = (MarginY * 2) + (rowCount * (_thumbSize.Height + _fontHeight + VerticalGap)) - VerticalGap;
				var size = new Size(width, height);
				if (AutoScrollMinSize != size)
				{
					SetAutoScrollMinSize(size);
					needUpdateLayout = true;
				}
			}
			// A column change moves every thumbnail, so the selection is scrolled back into view;
			// a row-only change just repaints.
			if (_colCount != itemsInRow || _rowCount != rowCount)
			{
				if (_colCount != itemsInRow)
				{
					needUpdateLayout = true;
				}
				_colCount = itemsInRow;
				_rowCount = rowCount;
				Invalidate();
			}

			if (needUpdateLayout && mode != Mode.SuppressScroll)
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
			// The point is converted into content space and divided by the cell pitch. Gaps and
			// the number strip count as part of a cell, so a click in the gap to the right of a
			// thumbnail selects that thumbnail.
			var unitHeight = (y - AutoScrollPosition.Y - MarginY) / (float)(_thumbSize.Height + _fontHeight + VerticalGap);
			var unitWidth = (x - CalculateLeftOffset()) / (float)(_thumbSize.Width + HorizontalGap);
			var result = -1;
			if (unitHeight >= 0 && unitWidth >= 0 && unitWidth < _colCount)
			{
				result = ((int)Math.Floor(unitHeight) * _colCount) + (int)Math.Floor(unitWidth);
				// Cells past the last page in the final row hit nothing.
				if (result >= _pageCount)
				{
					result = -1;
				}
			}
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// The flag is set first, so the layout, scrolling and hit-test methods become no-ops
			// and a second Dispose returns at once.
			_disposed = true;
			if (!IsHandleCreated)
			{
				return;
			}

			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
		#endregion
	}
}
