using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Provies a thin horizontal scroll bar for the scrolled control.
	/// </summary>
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	public class HorizontalScrollbar : UserControl
	{
		/// <summary>
		/// Sets or gets the thumbs color.
		/// </summary>
		public Color ThumbColor { get; set; } = Color.Red;
		/// <summary>
		/// Sets or gets the thumbs height.
		/// </summary>
		public int ThumbHeight { get; set; } = 6;

		#region Private Members
		private ScrollableControl _scrolledControl;
		private int _moMaximum = 100;
		private int _moThumbLeft;
		private int _nClickPoint;
		private bool _moThumbDown;
		private bool _moThumbDragging;
		private Timer _leavingTimer;
		/// <summary>
		/// True while the bar is collapsed. OnPaint and wheel scrolling do nothing in that state.
		/// </summary>
		private bool _hidden = true;
		#endregion

		/// <summary>
		/// Creates a new instance of Horizontal Scroll Bar.
		/// </summary>
		public HorizontalScrollbar() : base()
		{
			// minimize flicker by setting control styles.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			// The 200 ms delay keeps the bar visible when the mouse briefly leaves, such as moving
			// from the panel onto the bar. Any mouse enter stops the timer.
			_leavingTimer = new Timer()
			{
				Interval = 200
			};
			_leavingTimer.Tick += LeavingTimerEventHandler;
			_leavingTimer.Enabled = false;
		}

		/// <summary>
		/// Overrides the Dispose() method to guaranty a call of Dispose() for an owned _leavingTimer.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_leavingTimer.Tick -= LeavingTimerEventHandler;
				_leavingTimer.Dispose();

				// Pairs with the Attach call in SetScrolledControl.
				MouseWheelRedirector.Detach(this);
			}

			base.Dispose(disposing);
		}

		private int GetThumbWidth()
		{
			if (_moMaximum == 0)
			{
				return 0;
			}

			// The thumb is proportional to the visible share. Width 200 with maximum 800 gives
			// 40000 / 800 = 50. The result is clamped to the range 5 to Width.
			var thumb = (Width * Width) / _moMaximum;
			if (thumb > Width)
			{
				thumb = Width;
			}
			if (thumb < 5)
			{
				thumb = 5;
			}
			return thumb;
		}
		private int GetScrollableControlWidth()
		{
			int width = 0;
			foreach (Control item in _scrolledControl.Controls)
			{
				if (item.Visible)
					width += item.Width;
			}
			// Counts only visible children, summed as if they sit in one row, plus 5 px.
			return width + 5;
		}
		/// <summary>
		/// Sets the scrolled control for which the horizontal scroll bar is used.
		/// </summary>
		public void SetScrolledControl(ScrollableControl scrolledControl)
		{
			_scrolledControl = scrolledControl;
			// link the horizontal scrollbar width to scrolled control width.
			Width = _scrolledControl.Width;

			HandleEvents(_scrolledControl);
			// Children added later also get the hover handlers, and the maximum is recomputed.
			// These lambdas are never unsubscribed.
			_scrolledControl.ControlAdded += (a, b) =>
			{
				HandleEvents(b.Control);
				_moMaximum = GetScrollableControlWidth();
			};
			_scrolledControl.ControlRemoved += (a, b) =>
			{
				UnHandleEvents(b.Control);
				_moMaximum = GetScrollableControlWidth();
			};
			_scrolledControl.Resize += Control_Resize;

			MouseDown += OnThumbMouseDown;
			MouseMove += OnThumbMouseMove;
			MouseUp += OnThumbMouseUp;

			_moMaximum = GetScrollableControlWidth();
			MouseWheel += ScrollByMouseWheel;
			// Each call to SetScrolledControl subscribes every handler again.
			MouseWheelRedirector.Attach(this);
		}

		/// <summary>
		/// Recursive, so entering any nested child shows the bar.
		/// </summary>
		private void HandleEvents(Control control)
		{
			control.MouseEnter += OnMouseEnter;
			control.MouseLeave += OnMouseLeave;
			control.VisibleChanged += Control_VisibleChanged;
			foreach (Control item in control.Controls)
			{
				HandleEvents(item);
			}
		}

		private void UnHandleEvents(Control control)
		{
			control.MouseEnter -= OnMouseEnter;
			control.MouseLeave -= OnMouseLeave;
			control.VisibleChanged -= Control_VisibleChanged;
			foreach (Control item in control.Controls)
			{
				UnHandleEvents(item);
			}
		}

		private void Control_Resize(object sender, EventArgs e)
		{
			//Calculate Thumb length again
			var thumb = (_scrolledControl.Width * _scrolledControl.Width) / _moMaximum;
			if (thumb > _scrolledControl.Width) thumb = _scrolledControl.Width;
			//if there is no need for the scrollbar, reset the thumb size to 0 and
			//move it to the left
			if (_scrolledControl.Width <= thumb || _moMaximum <= _scrolledControl.Width)
			{
				Height = 0;
				_hidden = true;
				_moThumbLeft = 0;
				_scrolledControl.AutoScrollPosition = new Point(0, _scrolledControl.AutoScrollPosition.Y);
				return;
			}
			//Check if thumb is within the new width
			if (_moMaximum - Math.Abs(_scrolledControl.AutoScrollPosition.X) < _scrolledControl.Width)
			{
				_moThumbLeft = _scrolledControl.Width - thumb;
				_scrolledControl.AutoScrollPosition = new Point(_moMaximum - _scrolledControl.Width, _scrolledControl.AutoScrollPosition.Y);
			}
			else
				_moThumbLeft = Math.Abs(_scrolledControl.AutoScrollPosition.X) * _scrolledControl.Width / _moMaximum;
		}

		private void Control_VisibleChanged(object sender, EventArgs e)
		{
			_moMaximum = GetScrollableControlWidth();
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			// Moving from the panel into a child also raises MouseLeave. Hiding starts only when
			// the cursor is really outside the scrolled control.
			if (!_scrolledControl.ClientRectangle.Contains(_scrolledControl.PointToClient(MousePosition)))
			{
				HideScrollbar();
				MouseWheelRedirector.Active = false;
			}
			base.OnMouseEnter(e);
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			//if the horizontal scrollbar was on its way to hide, interrupt it
			_leavingTimer.Enabled = false;

			// whenever the mouse enters the scrollbar, show it and activate it
			ShowScrollbar();
			MouseWheelRedirector.Active = true;

			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Lets a delay, showing the scroll bar a while.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LeavingTimerEventHandler(object sender, EventArgs e)
		{
			// A Windows Forms Timer repeats, so it is disabled on the first tick to act once.
			if (_leavingTimer.Enabled)
			{
				//Since we do have a timer that does not stop, we need to force it to stop.
				_leavingTimer.Enabled = false;
			}
			if (_hidden) return;

			//reset the height and notify the parent of the change
			Height = 0;
			_hidden = true;

			Invalidate();
		}

		/// <summary>
		/// When the mouse enters the control screen, show the scroll bar, and clear
		/// all hide request.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseEnter(EventArgs e)
		{
			//Stop leaving timer
			_leavingTimer.Enabled = false;

			ShowScrollbar();
			MouseWheelRedirector.Active = true;
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// When the mouse leaves the control screen, hide the scroll bar.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave(EventArgs e)
		{
			HideScrollbar();
			MouseWheelRedirector.Active = false;
			base.OnMouseLeave(e);
		}
		private void ShowScrollbar()
		{
			if (_leavingTimer.Enabled)
			{
				//Since we do have a timer that does not stop, we need to force it to stop.
				_leavingTimer.Enabled = false;
			}

			if (_hidden)
			{
				//we only show the scrollbar if we need it, meaning there is some thumb space available
				if (Width > GetThumbWidth())
				{
					//reset the scrollbar height
					Height = ThumbHeight;
					_hidden = false;

					Invalidate();
				}
			}
		}

		/// <summary>
		/// Paints the thumb
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (_hidden) return;

			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;

			using (var thumbBrush = new SolidBrush(ThumbColor))
			{
				var thumbWidth = GetThumbWidth();
				if (thumbWidth > 0)
				{
					e.Graphics.FillRectangle(thumbBrush, new Rectangle(_moThumbLeft, 0, thumbWidth, ThumbHeight));
				}
			}
		}

		/// <summary>
		/// React to a left mouse button, and if its on the thumb, prepare for dragging.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnThumbMouseDown(object sender, MouseEventArgs e)
		{
			var pointOnClient = PointToClient(Cursor.Position);
			var thumbRectangle = new Rectangle(new Point(_moThumbLeft, 0), new Size(GetThumbWidth(), Height));
			if (thumbRectangle.Contains(pointOnClient))
			{
				// Keeps the grab offset inside the thumb, so dragging does not snap the thumb's
				// left edge to the cursor.
				_nClickPoint = pointOnClient.X - _moThumbLeft;
				_moThumbDown = true;
			}
		}

		/// <summary>
		/// Reacts to the left button mouse release, to stop thumb dragging.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnThumbMouseUp(object sender, MouseEventArgs e)
		{
			_moThumbDown = false;
			_moThumbDragging = false;
		}

		/// <summary>
		/// Does not use the mouse wheel at all.
		/// Actively dragging the scroll bar thumb to a mouse x location.
		/// </summary>
		/// <param name="x">the x location of the mouse</param>
		private void MoveThumb(int x)
		{
			var goBackFromEnd = _nClickPoint;
			//That finds the space available to move the thumb.
			var goAroundWidth = Width - GetThumbWidth();
			// If the thumb is down and we dragging it
			if (_moThumbDown)
			{
				if (_moMaximum > 0 && goAroundWidth > 0)
				{
					// Just drag the thumb the distance dragged
					var startFrom = x - goBackFromEnd;
					if (startFrom < 0)
					{
						// The thumb needs to start at 0
						_moThumbLeft = startFrom = 0;
					}
					else if (startFrom > goAroundWidth)
					{
						//it needs to end right before the scroll bar ends
						_moThumbLeft = startFrom = goAroundWidth;
						_scrolledControl.AutoScrollPosition = new Point(_moMaximum - _scrolledControl.Width, _scrolledControl.AutoScrollPosition.Y);
					}
					else
					{
						_moThumbLeft = x - goBackFromEnd;
					}

					//find the actual ratio between how far the thumb went, and how far the continuity container
					//can go
					var actualScrollContainerX = (_moThumbLeft * _moMaximum) / Width;
					// The view moves only while its right edge stays inside the content.
					if (actualScrollContainerX + _scrolledControl.Width < _moMaximum)
					{
						//if the difference is larger enough, move the scroll container to that point to give the look of dragging
						_scrolledControl.AutoScrollPosition = new Point(actualScrollContainerX, _scrolledControl.AutoScrollPosition.Y);
					}

					// Pumps pending messages so the panel repaints during the drag. Other handlers
					// may run here.
					Application.DoEvents();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Reacts to moving the mouse, and if its already dragging the thumb, notify the program to
		/// start dragging it.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnThumbMouseMove(object sender, MouseEventArgs e)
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

		private void HideScrollbar()
		{
			//if we are already hidden, then don't bother hiding, and if there exist a timer counting 
			//to hide, ignore this.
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
			if (_hidden) return;
			// Wheel down (negative delta) moves right and wheel up moves left, 10 px a notch.
			var originalStep = e.Delta < 0 ? 10 : -10;
			var barWidth = GetThumbWidth();
			// The step is capped by the room left. Thumb 195, bar 50 and width 250 leave 5, so the
			// step is 5.
			var actualStep = Math.Min(Math.Abs(originalStep), Math.Abs(e.Delta < 0 ? Width - _moThumbLeft - barWidth : _moThumbLeft)) * (e.Delta < 0 ? 1 : -1);
			if (_moThumbLeft + actualStep + barWidth <= Width)
			{
				_moThumbLeft += actualStep;
				// Scales the thumb position to the content offset the same way dragging does.
				_scrolledControl.AutoScrollPosition = new Point(_moThumbLeft * _moMaximum / Width, _scrolledControl.AutoScrollPosition.Y);

				Application.DoEvents();
				Invalidate();
			}
		}
	}
}
