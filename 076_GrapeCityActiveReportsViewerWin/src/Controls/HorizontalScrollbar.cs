/*
 * Draws a thin horizontal scrollbar as one colored thumb for a ScrollableControl;
 * SetScrolledControl wires all of it. The content width (_moMaximum) is the summed width of the
 * visible direct children plus 5, and it is recomputed when children are added, removed or change
 * visibility. The bar gets its height when the pointer enters the control, any descendant or the
 * bar itself. It collapses to zero height after a 200 ms timer once the pointer leaves. Dragging
 * the thumb or turning the wheel maps _moThumbLeft onto AutoScrollPosition.X, and a resize of the
 * control maps that position back to the thumb.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using df = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiHelper;
using MouseWheelRedirector = GrapeCity.ActiveReports.Design.Win.Internal.WheelRedirectFilter;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HorizontalScrollbar : UserControl
	{
		ScrollableControl _scrolledControl;
		/// <summary>
		/// Content width in pixels, and the divisor in every mapping between thumb and scroll
		/// position.
		/// </summary>
		int _moMaximum = 100;
		/// <summary>
		/// Left edge of the thumb in this bar's pixels, from 0 to Width minus the thumb width.
		/// </summary>
		int _moThumbLeft;
		/// <summary>
		/// Distance from the thumb's left edge to the press point, so the thumb does not jump under
		/// the cursor when a drag starts.
		/// </summary>
		int _nClickPoint;
		bool _moThumbDown;
		bool _moThumbDragging;
		/// <summary>
		/// Starts true, so nothing is painted before the first hover.
		/// </summary>
		bool _hidden = true;
		Timer _leavingTimer;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ThumbColor { get; set; } = Color.Red;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ThumbHeight { get; set; } = 6;

		public HorizontalScrollbar()
		{
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			// Delays hiding so the pointer can move from the content onto the bar; entering either
			// one disables the timer again.
			_leavingTimer = new Timer();
			_leavingTimer.Interval = 200;
			_leavingTimer.Tick += LeavingTimerEventHandler;
			_leavingTimer.Enabled = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_leavingTimer.Tick -= LeavingTimerEventHandler;
				_leavingTimer.Dispose();

				MouseWheelRedirector.Detach(this);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// The width is the track width times the visible fraction, Width*Width/_moMaximum, kept
		/// between 5 and Width. For example, Width 200 and content 800 give 50.
		/// </summary>
		private int GetThumbWidth()
		{
			if (_moMaximum == 0)
				return 0;
			int nThumbWidth = Width * Width / _moMaximum;
			if (nThumbWidth > Width)
				nThumbWidth = Width;
			if (nThumbWidth < 5)
				nThumbWidth = 5;
			return nThumbWidth;
		}

		/// <summary>
		/// Treats the visible direct children as one row; with the extra 5 the result is at least
		/// 5.
		/// </summary>
		private int GetScrollableControlWidth()
		{
			int width = 0;
			foreach (Control ctrl in _scrolledControl.Controls)
			{
				if (ctrl.Visible)
					width += ctrl.Width;
			}
			return width + 5;
		}

		/// <summary>
		/// Subscribes to the control and to every descendant already present, so hovering anywhere
		/// over the content shows the bar.
		/// </summary>
		public void SetScrolledControl(ScrollableControl scrolledControl)
		{
			_scrolledControl = scrolledControl;
			Width = _scrolledControl.Width;
			HandleEvents(_scrolledControl);
			_scrolledControl.ControlAdded += (_, e) =>
			{
				HandleEvents(e.Control);
				_moMaximum = GetScrollableControlWidth();
			};
			_scrolledControl.ControlRemoved += (_, e) =>
			{
				UnHandleEvents(e.Control);
				_moMaximum = GetScrollableControlWidth();
			};
			_scrolledControl.Resize += Control_Resize;
			MouseDown += OnThumbMouseDown;
			MouseMove += OnThumbMouseMove;
			MouseUp += OnThumbMouseUp;
			_moMaximum = GetScrollableControlWidth();
			MouseWheel += ScrollByMouseWheel;
			MouseWheelRedirector.Attach(this);
		}

		private void HandleEvents(Control control)
		{
			control.MouseEnter += OnMouseEnter;
			control.MouseLeave += OnMouseLeave;
			control.VisibleChanged += Control_VisibleChanged;
			foreach (Control ctrl in control.Controls)
			{
				HandleEvents(ctrl);
			}
		}

		private void UnHandleEvents(Control control)
		{
			control.MouseEnter -= OnMouseEnter;
			control.MouseLeave -= OnMouseLeave;
			control.VisibleChanged -= Control_VisibleChanged;
			foreach (Control ctrl in control.Controls)
			{
				UnHandleEvents(ctrl);
			}
		}

		/// <summary>
		/// Keeps the thumb in step after the scrolled control resizes. AutoScrollPosition.X reads
		/// as zero or negative, hence Math.Abs.
		/// </summary>
		private void Control_Resize(object sender, EventArgs e)
		{
			int thumbWidth = (_scrolledControl.Width * _scrolledControl.Width) / _moMaximum;
			if (thumbWidth > _scrolledControl.Width)
				thumbWidth = _scrolledControl.Width;
			// When all the content fits, the bar collapses and the scroll resets to 0, so nothing
			// stays scrolled out of view.
			if ((_scrolledControl.Width <= thumbWidth) || (_moMaximum <= _scrolledControl.Width))
			{
				Height = 0;
				_hidden = true;
				_moThumbLeft = 0;
				_scrolledControl.AutoScrollPosition = new Point(0, _scrolledControl.AutoScrollPosition.Y);
				return;
			}
			// Blank space would show on the right. For example, content 800, width 300 and offset
			// 600 give 200 < 300, so it scrolls back to 500 and pins the thumb at the right end.
			if ((_moMaximum - Math.Abs(_scrolledControl.AutoScrollPosition.X)) < _scrolledControl.Width)
			{
				_moThumbLeft = (int)_scrolledControl.Width - thumbWidth;
				_scrolledControl.AutoScrollPosition = new Point(_moMaximum - _scrolledControl.Width, _scrolledControl.AutoScrollPosition.Y);
			}
			else
			{
				// Otherwise the thumb is placed by offset*width/content, for example 200*300/800 =
				// 75.
				_moThumbLeft = (Math.Abs(_scrolledControl.AutoScrollPosition.X) * _scrolledControl.Width) / _moMaximum;
			}
		}

		private void Control_VisibleChanged(object sender, EventArgs e)
		{
			_moMaximum = GetScrollableControlWidth();
		}

		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			// Moving from one child to a sibling stays inside the client area, so hiding starts
			// only when the pointer really leaves.
			if (!_scrolledControl.ClientRectangle.Contains(_scrolledControl.PointToClient(MousePosition)))

			{
				HideScrollbar();
				MouseWheelRedirector.Active = false;
			}
			base.OnMouseLeave(e);
		}

		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			_leavingTimer.Enabled = false;
			ShowScrollbar();
			MouseWheelRedirector.Active = true;
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Runs once after the delay and stops itself so it does not repeat; it collapses the bar
		/// unless it is already hidden.
		/// </summary>
		private void LeavingTimerEventHandler(object sender, System.EventArgs e)
		{
			if (_leavingTimer.Enabled)
				_leavingTimer.Enabled = false;
			if (_hidden)
				return;
			Height = 0;
			_hidden = true;
			Invalidate();
		}

		/// <summary>
		/// Entering the bar itself cancels a pending hide.
		/// </summary>
		protected override void OnMouseEnter(System.EventArgs e)
		{
			_leavingTimer.Enabled = false;
			ShowScrollbar();
			MouseWheelRedirector.Active = true;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			HideScrollbar();
			MouseWheelRedirector.Active = false;
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Shows the bar only when the thumb is narrower than the track, that is, when there is
		/// something to scroll.
		/// </summary>
		private void ShowScrollbar()
		{
			if (_leavingTimer.Enabled)
				_leavingTimer.Enabled = false;
			if (_hidden)
			{
				if (Width > GetThumbWidth())
				{
					Height = df.Scale(ThumbHeight);
					_hidden = false;
					Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_hidden)
				return;
			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			using (SolidBrush aBrush = new SolidBrush(ThumbColor))
			{
				int wd = GetThumbWidth();
				if (wd > 0)
				{
					e.Graphics.FillRectangle(aBrush, new Rectangle(_moThumbLeft, 0, wd,
						df.Scale(ThumbHeight)));
				}
			}
		}

		/// <summary>
		/// A drag starts only when the press falls on the thumb; clicks on the bare track do
		/// nothing.
		/// </summary>
		private void OnThumbMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point pmPoint;
			pmPoint = PointToClient(Cursor.Position);
			Rectangle r;
			r = new Rectangle(new Point(_moThumbLeft, 0), new Size(GetThumbWidth(), Height));
			if (r.Contains(pmPoint))
			{
				_nClickPoint = (pmPoint.X - _moThumbLeft);
				_moThumbDown = true;
			}
		}

		private void OnThumbMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_moThumbDown = false;
			_moThumbDragging = false;
		}

		/// <summary>
		/// Clamps the new left edge to [0, Width minus thumb] and maps it by left*content/Width.
		/// For example, 50*800/200 gives offset 200. The scroll is skipped when it would reach past
		/// the content's end, though the thumb still moves.
		/// </summary>
		private void MoveThumb(int x)
		{
			int clickPoint = _nClickPoint;
			int max = Width - GetThumbWidth();
			if (_moThumbDown)
			{
				if (_moMaximum > 0 && max > 0)
				{
					int left = x - clickPoint;
					if (left < 0)
					{
						_moThumbLeft = left = 0;
					}
					else if (left > max)
					{
						_moThumbLeft = left = max;
					}
					else
					{
						_moThumbLeft = x - clickPoint;
					}
					int scrollPositionX = _moThumbLeft * _moMaximum / Width;
					if ((scrollPositionX + _scrolledControl.Width) < _moMaximum)
					{
						_scrolledControl.AutoScrollPosition = new Point(scrollPositionX, _scrolledControl.AutoScrollPosition.Y);
					}
					// Pumps pending messages so the content repaints during the drag.
					Application.DoEvents();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The first move after a press on the thumb starts dragging, which lasts until mouse up.
		/// </summary>
		private void OnThumbMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (_moThumbDown)
			{
				_moThumbDragging = true;
			}
			if (_moThumbDragging)
			{
				MoveThumb(e.X);
			}
		}

		/// <summary>
		/// Only arms the timer; LeavingTimerEventHandler does the collapse.
		/// </summary>
		private void HideScrollbar()
		{
			if (!_hidden)
			{
				if (!_leavingTimer.Enabled)
					_leavingTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Each wheel event moves the thumb up to 10 pixels, rightward for negative Delta. The step
		/// is capped by the track space left on that side. For example, Width 200, thumb 50 and
		/// left 145 leave 5, so left becomes 150.
		/// </summary>
		private void ScrollByMouseWheel(object sender, MouseEventArgs e)
		{
			if (_hidden)
				return;
			int delta = e.Delta < 0 ? 10 : -10;
			int width = GetThumbWidth();
			int scroll = Math.Min(Math.Abs(delta), Math.Abs(e.Delta < 0 ? Width - _moThumbLeft - width : _moThumbLeft))
			* (e.Delta < 0 ? 1 : -1);
			if (_moThumbLeft + scroll + width <= Width)
			{
				_moThumbLeft += scroll;
				// The offset uses the same left*content/Width mapping as dragging.
				_scrolledControl.AutoScrollPosition = new Point(_moThumbLeft * _moMaximum / Width, _scrolledControl.AutoScrollPosition.Y);
				Application.DoEvents();
				Invalidate();
			}
		}
	}
}
