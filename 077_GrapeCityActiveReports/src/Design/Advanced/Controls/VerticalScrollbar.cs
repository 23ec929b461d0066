/*
 * An auto-hiding, thumb-only vertical scrollbar that drives a ScrollableControl's
 * AutoScrollPosition. SetScrolledControl connects it: it hooks mouse enter, mouse leave and
 * visibility changes on the scrolled control and every descendant, and recomputes the content
 * height (_moMaximum) when children are added, removed or shown. Visibility is expressed through
 * Width: 0 when hidden and ThumbWidth when shown. Leaving starts a 200 ms timer that collapses the
 * bar, and entering cancels it. The thumb top (_moThumbTop) is in scrollbar pixels and maps to a
 * scroll offset as _moThumbTop * _moMaximum / Height.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// An auto-hiding vertical scrollbar
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class VerticalScrollbar : UserControl
	{
		public VerticalScrollbar()
		{
			// Redrawing on resize with double buffering avoids flicker while the thumb is dragged.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);

			// The timer delays hiding, so moving between child controls, which raises leave then
			// enter, does not make the bar blink.
			_leavingTimer = new Timer();
			_leavingTimer.Interval = 200;
			_leavingTimer.Tick += LeavingTimerEventHandler;
			_leavingTimer.Enabled = false;
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				_leavingTimer.Tick -= LeavingTimerEventHandler;
				_leavingTimer.Dispose();
				ScrollbarHoverTracker.Detach(this); //Just in case it hasn't been done already.
			}
			base.Dispose(disposing);
		}

		private Int32 GetThumbHeight()
		{
			// When the content height is 0, no thumb is drawn.
			if (_moMaximum == 0)
			{
				return 0;
			}

			// Thumb height is proportional to the visible fraction: Height 200 with content 800
			// gives 200*200/800 = 50. Content shorter than the view is clamped to the full height,
			// and the minimum is 5 pixels.
			var value = Height * Height / _moMaximum;

			if (value > Height)
			{
				value = Height;
			}

			if (value < 5)
			{
				value = 5;
			}
			return value;
		}

		private int GetScrollableControlHeight()
		{
			// Content height is the sum of the visible direct children plus 5; for example,
			// visible children of 120 and 80 give 205. Because of the +5, the result is never
			// zero, so the divisions by _moMaximum stay defined.
			var result = 0;
			foreach (Control ctrl in _scrolledControl.Controls)
			{
				if (ctrl.Visible)
				{
					result += ctrl.Height;
				}
			}
			return result + 5;
		}

		#region Properties

		/// <summary>
		/// Color of the thumb.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Color ThumbColor { set; get; } = Color.Red;

		/// <summary>
		/// Width of the thumb.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Int32 ThumbWidth { set; get; } = 6;

		#endregion Properties

		#region Scrollbar manager

		/// <summary>
		/// Sets the scrollbar on the scrolled control
		/// </summary>
		/// <param name="control"></param>
		public void SetScrolledControl(ScrollableControl control)
		{
			_scrolledControl = control;
			// The bar takes the scrolled control's height once; later resizes of that control only
			// adjust the thumb.
			Height = _scrolledControl.Height;

			// Only controls present now are hooked here; later children are hooked through
			// ControlAdded.
			HandleEvents(_scrolledControl);

			_scrolledControl.ControlAdded += (c, b) =>
			{
				HandleEvents(b.Control);
				_moMaximum = GetScrollableControlHeight();
			};

			_scrolledControl.ControlRemoved += (d, b) =>
			{
				UnHandleEvents(b.Control);
				_moMaximum = GetScrollableControlHeight();
			};

			_scrolledControl.Resize += Control_Resize;

			MouseDown += OnThumbMouseDown;
			MouseMove += OnThumbMouseMove;
			MouseUp += OnThumbMouseUp;

			_moMaximum = GetScrollableControlHeight();

			MouseWheel += ScrollByMouseWheel;

			ScrollbarHoverTracker.Attach(this);
		}

		private void HandleEvents(Control control)
		{
			// Hooks the whole subtree recursively, so hovering any nested child keeps the bar
			// shown.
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

		private void Control_Resize(object a, EventArgs b)
		{
			// Same proportion as GetThumbHeight, but based on the scrolled control's height.
			var height = _scrolledControl.Height * _scrolledControl.Height / _moMaximum;
			if (height > _scrolledControl.Height)
			{
				height = _scrolledControl.Height;
			}

			// When the content fits in the view, the bar collapses and scrolling resets to the
			// top.
			if (_scrolledControl.Height <= height || _moMaximum <= _scrolledControl.Height)
			{
				Width = 0;
				_hidden = true;
				_moThumbTop = 0;
				_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, 0);
			}
			else
			{
				// AutoScrollPosition reads back negative, hence Math.Abs. For example, with
				// content 205, view 200 and offset 10: 205 - 10 < 200, so the offset is pulled
				// back to 5 and the thumb is pinned to the bottom.
				if (_moMaximum - Math.Abs(_scrolledControl.AutoScrollPosition.Y) < _scrolledControl.Height)
				{
					_moThumbTop = _scrolledControl.Height - height;
					_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, _moMaximum - _scrolledControl.Height);
				}
				else
				{
					// Otherwise the thumb keeps the same proportion: an offset of 300 with view
					// 200 and content 800 gives a thumb top of 75.
					_moThumbTop = Math.Abs(_scrolledControl.AutoScrollPosition.Y) * _scrolledControl.Height / _moMaximum;
				}
			}
		}

		private void Control_VisibleChanged(object a, EventArgs b)
		{
			_moMaximum = GetScrollableControlHeight();
		}

		#endregion Scrollbar manager

		#region Mouse Events Manager

		private void OnMouseLeave(object a, EventArgs b)
		{
			//We must check if the mouse has indeed left the control. The reason is that child controls will also raise this event and that is not what we want.

			if (!_scrolledControl.ClientRectangle.Contains(_scrolledControl.PointToClient(Control.MousePosition)))
			{
				HideScrollbar();
				ScrollbarHoverTracker.Active = false;
			}
			base.OnMouseLeave(b);
		}

		private void OnMouseEnter(object a, EventArgs b)
		{
			_leavingTimer.Enabled = false;
			ShowScrollbar();
			ScrollbarHoverTracker.Active = true;
			base.OnMouseEnter(b);
		}

		private void LeavingTimerEventHandler(object a, EventArgs b)
		{
			// A single tick does the job: the timer turns itself off so it does not fire again.
			if (_leavingTimer.Enabled)
			{
				_leavingTimer.Enabled = false;
			}

			if (_hidden == false)
			{
				Width = 0;
				_hidden = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_leavingTimer.Enabled = false;
			ShowScrollbar();
			ScrollbarHoverTracker.Active = true;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			HideScrollbar();
			ScrollbarHoverTracker.Active = false;
			base.OnMouseLeave(e);
		}

		#endregion Mouse Events Manager

		#region Visibility Management

		private void ShowScrollbar()
		{
			// Cancels any pending hide before deciding whether to show the bar.
			if (_leavingTimer.Enabled)
			{
				_leavingTimer.Enabled = false;
			}
			if (_hidden)
			{
				// We hide the scrollbar if the thumb is as big as the control height and if ever Height=0
				if (this.Height > GetThumbHeight())
				{
					Width = ThumbWidth;
					_hidden = false;
					Invalidate();
				}
			}
		}

		#endregion Visibility Management

		#region Paint Events

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_hidden)
			{
				return;
			}

			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;

			using (var color = new SolidBrush(ThumbColor))
			{
				var height = GetThumbHeight();

				if (height > 0)
				{
					// The thumb is drawn at its stored top with the current proportional height;
					// the track itself is not painted.
					e.Graphics.FillRectangle(color, new Rectangle(0, _moThumbTop, ThumbWidth, height));
				}
			}
		}

		#endregion Paint Events

		#region Thumb move events

		private void OnThumbMouseDown(object a, MouseEventArgs b)
		{
			var point = PointToClient(Cursor.Position);
			// Only a press inside the current thumb rectangle starts a drag; a click on the empty
			// track does nothing.
			var rectangle = new Rectangle(new Point(0, _moThumbTop), new Size(Width, GetThumbHeight()));
			if (rectangle.Contains(point))
			{
				// Stores how far down the thumb the press landed, so the thumb does not jump under
				// the cursor while dragging.
				_nClickPoint = point.Y - _moThumbTop;
				_moThumbDown = true;
			}
		}

		private void OnThumbMouseUp(object a, MouseEventArgs b)
		{
			_moThumbDown = false;
			_moThumbDragging = false;
		}

		private void MoveThumb(Int32 position)
		{
			var mouse = _nClickPoint;
			// Height here is the free travel of the thumb: a bar of 200 with a thumb of 50 leaves
			// 150.
			var height = Height - GetThumbHeight();

			if (_moThumbDown)
			{
				if (_moMaximum > 0 && height > 0)
				{
					// Clamps the thumb top to 0..travel. For example, a press 10 pixels into the
					// thumb with the pointer at 100 gives a top of 90.
					var point = position - mouse;
					if (point < 0)
					{
						point = _moThumbTop = 0;
					}
					else if (point > height)
					{
						point = _moThumbTop = height;
					}
					else
					{
						_moThumbTop = position - mouse;
					}

					// Converts the thumb top to a content offset: 90 * 800 / 200 = 360. That
					// offset is applied while the view still ends inside the content, or when the
					// thumb is at the very bottom.
					var top = _moThumbTop * _moMaximum / Height;

					if (top + _scrolledControl.Height < _moMaximum || point == height)
					{
						_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, top);
					}

					// Lets the scrolled control repaint at once during the drag before the thumb
					// itself is repainted.
					Application.DoEvents();
					Invalidate();
				}
			}
		}

		private void OnThumbMouseMove(object a, MouseEventArgs b)
		{
			if (_moThumbDown)
			{
				_moThumbDragging = true;
			}
			// Dragging continues only while the button that went down on the thumb is still held;
			// MouseUp clears both flags.
			if (_moThumbDragging)
			{
				MoveThumb(b.Y);
			}
		}

		#endregion Thumb move events

		#region Scrollbar Interface

		/// <summary>
		/// Hides the scrollbar
		/// </summary>
		private void HideScrollbar()
		{
			if (_hidden == false)
			{
				// Hiding is deferred to the leaving timer, so a quick return of the pointer
				// cancels it.
				if (_leavingTimer.Enabled == false)
				{
					_leavingTimer.Enabled = true;
				}
			}
		}

		private void ScrollByMouseWheel(object a, MouseEventArgs b)
		{
			if (_hidden)
			{
				return;
			}

			// Wheel down moves the thumb 10 pixels down, and wheel up moves it 10 pixels up.
			var scrollByAmount = b.Delta < 0 ? 10 : -10;
			var thumbHeight = GetThumbHeight();
			// The step is limited to the room left in that direction: with Height 200, thumb 50
			// and top 145, only 5 pixels remain below, so the thumb moves by 5.
			var scrollInstead = Math.Min(Math.Abs(scrollByAmount), Math.Abs(b.Delta < 0 ? Height - _moThumbTop - thumbHeight : _moThumbTop))
				* (b.Delta < 0 ? 1 : -1);

			if (_moThumbTop + scrollInstead + thumbHeight <= Height)
			{
				_moThumbTop += scrollInstead;
				// The content offset comes from the same thumb-to-content ratio used while
				// dragging.
				_scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, _moThumbTop * _moMaximum / Height);
				Application.DoEvents();
				Invalidate();
			}
		}

		#endregion Scrollbar Interface

		#region Private Variables

		private ScrollableControl _scrolledControl;

		/// <summary>
		/// Content height in pixels. It starts at 100, and after SetScrolledControl it comes from
		/// GetScrollableControlHeight, so it is at least 5.
		/// </summary>
		private Int32 _moMaximum = 100;

		/// <summary>
		/// Starts hidden, which matches the initial zero-width, unpainted state.
		/// </summary>
		private Boolean _hidden = true;
		private Int32 _moThumbTop; // Remembers where the thumb is drawn

		private Int32 _nClickPoint; //remembers where on the thumb the user clicked
		private Boolean _moThumbDown; //True if the left mouse button is down over the thumb.
		private Boolean _moThumbDragging; //True if the left mouse button is down over the thumb and user is dragging it.

		private Timer _leavingTimer;

		#endregion Private Variables
	}
}
