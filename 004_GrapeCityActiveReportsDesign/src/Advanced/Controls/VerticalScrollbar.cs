/*
 * Draws a thin thumb that acts as a vertical scrollbar for a ScrollableControl, and moves that
 * control's AutoScrollPosition when the thumb is dragged or the wheel turns. SetScrolledControl
 * must be called before the bar is used. It sizes the bar to the control, passes the control to
 * HandleEvents, and keeps the content height _moMaximum current as children are added, removed or
 * change visibility. The bar widens to ThumbWidth when the mouse enters and collapses to zero
 * width through the leave timer. Thumb position and scroll offset map proportionally, so offset =
 * thumbTop * _moMaximum / Height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// Auto-hiding vertical scrollbar for a scrollable control.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), System.ComponentModel.ToolboxItem(false)]
	internal partial class VerticalScrollbar : UserControl
	{
		private int _moThumbTop;
		private bool _hidden = true;
		private int _moMaximum;
		private bool _moThumbDown;
		private ScrollableControl _scrolledControl;
		private int _nClickPoint;
		private bool _moThumbDragging;

		private Timer _leavingTimer = new Timer();

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ThumbColor { get; set; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_leavingTimer.Tick -= LeavingTimerEventHandler;
				_leavingTimer.Dispose();
				WheelRedirectFilter.Detach(this);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Scales the visible share of content to the bar as Height*Height/_moMaximum, clamped to
		/// 5..Height. For example, Height 200 and content 800 give 50. It returns 0 before any
		/// content height is known, which also avoids dividing by zero.
		/// </summary>
		private int GetThumbHeight()
		{
			if (_moMaximum == 0)
			{
				return 0;
			}
			var height = Height * Height / _moMaximum;
			if (height > Height)
				height = Height;
			if (height < 5)
				height = 5;
			return height;
		}

		/// <summary>
		/// Only visible direct children are summed, and 5 is added, so an empty control gives 5.
		/// </summary>
		private int GetScrollableControlHeight()
		{
			var sum = 0;
			foreach (Control control in _scrolledControl.Controls)
			{
				if (control.Visible)
				{
					sum += control.Height;
				}
			}
			return sum + 5;
		}

		/// <summary>
		/// Wiring happens in this order: size, child tracking, thumb mouse and wheel handlers, the
		/// initial content height, and finally the wheel redirect filter.
		/// </summary>
		public void SetScrolledControl(ScrollableControl scroller)
		{
			_scrolledControl = scroller;
			Height = _scrolledControl.Height;

			HandleEvents(_scrolledControl);

			// A child added later gets the same handling, and the height is recomputed because it
			// depends on the set of children.
			_scrolledControl.ControlAdded += (c, e) =>
			{
				HandleEvents(e.Control);
				_moMaximum = GetScrollableControlHeight();
			};
			_scrolledControl.ControlRemoved += (d, e) =>
			{
				UnHandleEvents(e.Control);
				_moMaximum = GetScrollableControlHeight();
			};
			_scrolledControl.Resize += new EventHandler(Control_Resize);

			MouseDown += new MouseEventHandler(OnThumbMouseDown);
			MouseMove += new MouseEventHandler(OnThumbMouseMove);
			MouseUp += new MouseEventHandler(OnThumbMouseUp);
			_moMaximum = GetScrollableControlHeight();
			MouseWheel += new MouseEventHandler(ScrollByMouseWheel);

			WheelRedirectFilter.Attach(this);
		}

		/// <summary>
		/// Walks the control and all its descendants, removing the enter, leave and visibility
		/// handlers from each.
		/// </summary>
		private void UnHandleEvents(Control control)
		{
			control.MouseEnter -= OnMouseEnter;
			control.MouseLeave -= OnMouseLeave;
			control.VisibleChanged -= Control_VisibleChanged;
			foreach (Control child in control.Controls)
			{
				UnHandleEvents(child);
			}
		}

		private void Control_Resize(object sender, EventArgs e)
		{
			// This divides by _moMaximum, which is at least 5 once SetScrolledControl has run.
			var thumbHeight = _scrolledControl.Height * _scrolledControl.Height / _moMaximum;
			if (thumbHeight > _scrolledControl.Height)
				thumbHeight = _scrolledControl.Height;
			// Collapses when all content fits. For example, a control height of 300 with content
			// of 250 hides the bar and scrolls back to the top.
			if (_scrolledControl.Height <= thumbHeight || _moMaximum <= _scrolledControl.Height)
			{
				Width = 0;
				_hidden = true;
				_moThumbTop = 0;
				_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, 0);
			}
			else
			{
				// AutoScrollPosition.Y is negative when scrolled, hence Math.Abs. With content
				// 800, height 300 and offset 600, only 200 remains, so the thumb is pinned to the
				// bottom and the view scrolls to 500.
				if (_moMaximum - Math.Abs(_scrolledControl.AutoScrollPosition.Y) < _scrolledControl.Height)
				{
					_moThumbTop = _scrolledControl.Height - thumbHeight;
					_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, _moMaximum - _scrolledControl.Height);
				}
				else
				{
					// Maps the offset proportionally, so offset 200 with height 300 and content
					// 800 gives a thumb top of 75.
					_moThumbTop = Math.Abs(_scrolledControl.AutoScrollPosition.Y) * _scrolledControl.Height / _moMaximum;
				}
			}
		}

		private void Control_VisibleChanged(object sender, EventArgs e)
		{
			_moMaximum = GetScrollableControlHeight();
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			// The hide starts only once the pointer has left the whole scrolled control, so moving
			// between children keeps the bar shown.
			if (!_scrolledControl.ClientRectangle.Contains(_scrolledControl.PointToClient(Control.MousePosition)))
			{
				HideScrollbar();
				WheelRedirectFilter.Active = false;
			}
			base.OnMouseEnter(e);
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			_leavingTimer.Enabled = false;
			ShowScrollbar();
			WheelRedirectFilter.Active = true;
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Stops the timer so one leave collapses the bar once.
		/// </summary>
		private void LeavingTimerEventHandler(object sender, EventArgs e)
		{
			if (_leavingTimer.Enabled)
			{
				_leavingTimer.Enabled = false;
			}
			if (_hidden)
			{
				return;
			}
			Width = 0;
			_hidden = true;
			Invalidate();
		}

		protected override void OnMouseEnter(System.EventArgs e)
		{
			_leavingTimer.Enabled = false;
			ShowScrollbar();
			WheelRedirectFilter.Active = true;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			HideScrollbar();
			WheelRedirectFilter.Active = false;
			base.OnMouseLeave(e);
		}

		private void ShowScrollbar()
		{
			if (_leavingTimer.Enabled)
			{
				_leavingTimer.Enabled = false;
			}
			if (!_hidden)
			{
				return;
			}
			// Shows the bar only when the thumb would be shorter than the bar, that is, when the
			// content needs scrolling.
			if (Height > GetThumbHeight())
			{
				Width = ThumbWidth;
				_hidden = false;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_hidden)
			{
				return;
			}
			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			using (var brush = new SolidBrush(ThumbColor))
			{
				var thumbHeight = GetThumbHeight();
				if (thumbHeight > 0)
					e.Graphics.FillRectangle(brush, new Rectangle(0, _moThumbTop, ThumbWidth, thumbHeight));
			}
		}

		private void OnThumbMouseDown(object sender, MouseEventArgs e)
		{
			var point = PointToClient(Cursor.Position);
			var target = new Rectangle(new Point(0, _moThumbTop), new Size(Width, GetThumbHeight()));
			if (target.Contains(point))
			{
				// Keeps the grab offset within the thumb so the thumb does not jump under the
				// cursor while dragging.
				_nClickPoint = point.Y - _moThumbTop;
				_moThumbDown = true;
			}
		}

		private void OnThumbMouseUp(object sender, MouseEventArgs e)
		{
			_moThumbDown = false;
			_moThumbDragging = false;
		}

		/// <summary>
		/// Clamps the thumb top to 0..Height-thumbHeight, then scrolls to
		/// thumbTop*_moMaximum/Height. For example, Height 200, content 800 and top 50 scroll to
		/// 200.
		/// </summary>
		private void MoveThumb(int pnY)
		{
			var nClickOffset = _nClickPoint;
			var maxTop = Height - GetThumbHeight();
			if (_moThumbDown)
			{
				if ((_moMaximum > 0) && (maxTop > 0))
				{
					var t = pnY - nClickOffset;
					if (t < 0)
					{
						t = _moThumbTop = 0;
					}
					else
					{
						if (t > maxTop)
						{
							t = _moThumbTop = maxTop;
						}
						else
						{
							_moThumbTop = pnY - nClickOffset;
						}
					}
					var pos = (_moThumbTop * _moMaximum) / Height;
					// Scrolls only while a full view still fits below pos, or when the thumb sits
					// at the bottom. DoEvents lets the control repaint during the drag.
					if ((pos + _scrolledControl.Height) < _moMaximum || t == maxTop)
						_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, pos);
					Application.DoEvents();
					Invalidate();
				}
			}
		}

		private void OnThumbMouseMove(object sender, MouseEventArgs e)
		{
			if (_moThumbDown)
			{
				_moThumbDragging = true;
			}
			if (_moThumbDragging)
			{
				MoveThumb(e.Y);
			}
		}

		/// <summary>
		/// The bar is not hidden at once; the leave timer is enabled so its tick performs the
		/// collapse.
		/// </summary>
		private void HideScrollbar()
		{
			if (!_hidden)
			{
				if (!_leavingTimer.Enabled)
				{
					_leavingTimer.Enabled = true;
				}
			}
		}

		private void ScrollByMouseWheel(object sender, MouseEventArgs e)
		{
			if (_hidden)
			{
				return;
			}
			// Each wheel notch moves the thumb 10 pixels, capped by the room left in that
			// direction. For example, a thumb top of 4 scrolling up gives a step of -4.
			var wheel = e.Delta < 0 ? 10 : -10;
			var thumbHeight = GetThumbHeight();
			var step = Math.Min(Math.Abs(wheel), Math.Abs(e.Delta < 0 ? Height - _moThumbTop - thumbHeight : _moThumbTop)) * (e.Delta < 0 ? 1 : -1);
			if (_moThumbTop + step + thumbHeight <= Height)
			{
				_moThumbTop += step;
				// Uses the same thumb-to-offset ratio as dragging.
				_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, _moThumbTop * _moMaximum / Height);
				Application.DoEvents();
				Invalidate();
			}
		}
	}
}
