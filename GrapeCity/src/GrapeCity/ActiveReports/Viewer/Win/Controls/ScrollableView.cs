/*
 * Provides a base control that hosts lazily created horizontal and vertical scrollbars over a
 * content area whose size subclasses report through ScrollableArea, and exposes the scroll offset
 * as ScrollPosition, the negated scrollbar values. RecalcScrollBars runs on each resize and
 * decides which bars exist, lays them out, sets their ranges and stores the largest in-range value
 * per axis, which the overscroll code later treats as the resting maximum. When overscroll is
 * allowed and the view is active, positions past either end are damped with a square root and
 * stored either by stretching the bar's Maximum or in per-axis displacement fields. The bouncing
 * timers then walk that displacement back in steps of five until the flags clear. A padding panel
 * fills the corner where both bars meet, and a vertical paged mode treats each scrollbar value as
 * a page index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Views;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Base class for controls hosting HScrollbar and VScrollbar controls.
	/// </summary>
	internal abstract class ScrollableView : Control
	{
		#region Constants

		/// <summary>
		/// Size of line that is between scrollbars (empty rectangle if they are visible).
		/// </summary>
		private const int BorderWidth = 0;

		/// <summary>
		/// Win32 button-down message ids; the scrollbar subclasses watch for them in WndProc.
		/// </summary>
		private const int WmLButtonDown = 0x0201;
		private const int WmRButtonDown = 0x0204;

		private HScrollBarEx _hscroll;
		private VScrollBarEx _vscroll;
		/// <summary>
		/// Corner filler shown only while both bars exist; created once and hidden until
		/// InvalidateInternal places it.
		/// </summary>
		private readonly Control _pad;

		#endregion

		/// <summary>
		/// The background color of the pad between the scrollbars.
		/// </summary>
		public Color PadBackColor
		{
			get { return _pad.BackColor; }
			set { _pad.BackColor = value; }
		}

		public Rectangle? SnapshotRectangle { get; set; }

		#region Constructor/Initialize/Dispose

		/// <summary>
		/// Initializes a new instance of the <see cref="ScrollableView"/> class.
		/// </summary>
		protected ScrollableView()
		{
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			_pad = new Panel
			{
				BackColor = SystemColors.Control,
				Cursor = Cursors.Default,
				Visible = false
			};
			// Adds the pad before any bar is created, so bars added later are stacked above it
			// until BringToFront is called.
			if (Controls != null)
				Controls.Add(_pad);
		}

		/// <summary>
		/// Cleans-up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				if (_hscroll != null)
					_hscroll.Dispose();
				if (_vscroll != null)
					_vscroll.Dispose();
				if (_pad != null)
					_pad.Dispose();
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the vertical scrolling bar is changed.
		/// </summary>
		private void OnVerticalScrollValueChanged(object obj, EventArgs args)
		{
			OnScrollChanged(EventArgs.Empty);
			Invalidate();
		}

		/// <summary>
		/// Occurs when the horizontal scrolling bar is changed.
		/// </summary>
		private void OnHorizontalScrollValueChanged(object obj, EventArgs args)
		{
			OnScrollChanged(EventArgs.Empty);
			Invalidate();
		}

		protected virtual void OnScrollChanged(EventArgs args)
		{
			if (_scroll != null)
				_scroll(this, args);
		}

		/// <summary>
		/// Recalculates the scrollbars when the size of the control changes.
		/// </summary>
		protected override void OnSizeChanged(EventArgs args)
		{
			base.OnSizeChanged(args);
			RecalcScrollBars();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Setting the view's cursor resets both existing bars to the default cursor, so a custom
		/// cursor for the content never shows over the bars; bars created later are not touched.
		/// </summary>
		public override Cursor Cursor
		{
			get => base.Cursor;
			set
			{
				base.Cursor = value;
				if (_hscroll != null)
					_hscroll.Cursor = Cursors.Default;
				if (_vscroll != null)
					_vscroll.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Handlers are stored in _scroll, which OnScrollChanged raises after each bar value change
		/// and at the end of a full recalculation.
		/// </summary>
		public event EventHandler Scroll
		{
			add => _scroll = (EventHandler)Delegate.Combine(_scroll, value);
			remove => _scroll = (EventHandler)Delegate.Remove(_scroll, value);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual System.Drawing.Point ScrollPosition
		{
			// Coordinates are zero or negative while in range; a positive coordinate is returned
			// only while overscrolled past the start.
			get
			{
				// The position is negative of the scrollbars values
				int x = GetScrollPosition(ScrollBarDirection.Horizontal);
				int y = GetScrollPosition(ScrollBarDirection.Vertical);
				return new Point(x, y);
			}
			set
			{
				SetScrollPosition(ScrollBarDirection.Horizontal, value.X);
				SetScrollPosition(ScrollBarDirection.Vertical, value.Y);
			}
		}

		internal bool CanOverscroll { get; set; }

		internal bool IsVOverscrolled { get; set; }
		internal bool IsHOverscrolled { get; set; }

		/// <summary>
		/// Square-root damping of the magnitude, truncated and always non-negative: 100 gives 10
		/// and 50 gives 7, so far pulls move the content only a little.
		/// </summary>
		private static int DampPosition(int coordinate)
		{
			return (int)Math.Pow(Math.Abs(coordinate), DampFactor);
		}

		private void SetScrollPosition(ScrollBarDirection direction, int coord)
		{
			// The coordinate is negative of the scrollbars value.
			// (i.e. if you scroll down or right the coordinate will be negative)
			ScrollBar scroll = direction == ScrollBarDirection.Vertical ? _vscroll : (ScrollBar)_hscroll;

			if (scroll != null)
			{
				if (CanOverscroll && IsActive)
				{
					SetScrollPositionCanOverscroll(coord, direction);
					return;
				}

				int shift;
				// shift is the largest value that keeps the viewport inside the content: with
				// Maximum 1000 and LargeChange 300 it is 700. In paged mode each value is a page
				// index, so Maximum itself is allowed.
				if (!IsPagedScrolling)
					shift = Math.Max(0, scroll.Maximum - scroll.LargeChange); // Modifies shift from 1 to 0 in order to calculate inverse coordinate.
				else
					shift = scroll.Maximum;

				// The coordinate is negated and clamped into 0..shift: -250 becomes 250, while 50
				// (before the start) becomes 0.
				coord = Math.Max(0, Math.Min(-coord, shift));
				if (direction == ScrollBarDirection.Horizontal && RightToLeft == RightToLeft.Yes)
					coord = shift - coord;
				scroll.Value = coord;
			}
			else if (CanOverscroll && IsActive)
			{
				// With no bar on this axis the whole offset is overscroll; the damped magnitude
				// keeps the sign of the negated coordinate and is kept in the displacement field,
				// which paint code reads through ScrollPosition.
				var inverseCoordinate = -coord;
				var dampedCoordinate = DampPosition(inverseCoordinate);

				SetScrollPositionForOverscroll(direction, inverseCoordinate > 0 ? dampedCoordinate : -dampedCoordinate);
				SetOverscrolled(direction);

				Refresh();
			}
		}

		private int GetScrollPosition(ScrollBarDirection direction)
		{
			var coordinate = 0;
			ScrollBar scroll = direction == ScrollBarDirection.Vertical ? _vscroll : (ScrollBar)_hscroll;
			// A negative stored displacement means the view is pulled past the start; that offset
			// is reported as a positive coordinate while the bar value stays 0.
			var scrollPosition = GetScrollPositionForOverscroll(direction);

			if (scroll != null)
			{
				// A Value for overscroll
				if (scrollPosition < 0)
					coordinate = -scrollPosition;
				else
					coordinate = -scroll.Value;
			}
			else if (CanOverscroll)
				coordinate = -scrollPosition;
			// For right-to-left horizontal bars this replaces the result above: with Maximum 1000,
			// LargeChange 300 and Value 450 it returns -250, the inverse of the mirroring in
			// SetScrollPosition.
			if (direction == ScrollBarDirection.Horizontal && RightToLeft == RightToLeft.Yes && scroll != null)
			{
				int shift = Math.Max(0, scroll.Maximum - scroll.LargeChange);
				coordinate = scroll.Value - shift;
			}

			return coordinate;
		}

		private void SetOriginMaxScroll(ScrollBarDirection direction, int value)
		{
			if (direction == ScrollBarDirection.Vertical)
				_originMaxVScroll = value;
			else
				_originMaxHScroll = value;
		}

		private void SetOverscrolled(ScrollBarDirection direction)
		{
			if (direction == ScrollBarDirection.Vertical)
				IsVOverscrolled = true;
			else
				IsHOverscrolled = true;
		}

		private int GetOriginMaxScroll(ScrollBarDirection direction)
		{
			return direction == ScrollBarDirection.Vertical ? _originMaxVScroll : _originMaxHScroll;
		}

		private int GetScrollPositionForOverscroll(ScrollBarDirection direction)
		{
			return direction == ScrollBarDirection.Vertical ? _scrollPositionVForOverscroll : _scrollPositionHForOverscroll;
		}

		private void SetScrollPositionForOverscroll(ScrollBarDirection direction, int value)
		{
			if (direction == ScrollBarDirection.Vertical)
				_scrollPositionVForOverscroll = value;
			else
				_scrollPositionHForOverscroll = value;
		}

		private bool IsOverscrolled(ScrollBarDirection direction)
		{
			return direction == ScrollBarDirection.Vertical ? IsVOverscrolled : IsHOverscrolled;
		}

		private void ResetOverscrolled(ScrollBarDirection direction)
		{
			if (direction == ScrollBarDirection.Vertical)
				IsVOverscrolled = false;
			else
				IsHOverscrolled = false;
		}

		/// <summary>
		/// Called only when a bar exists for the axis. Moves the value inside the range, stretches
		/// Maximum past the end, or records a damped displacement before the start, and finally
		/// assigns the value.
		/// </summary>
		private void SetScrollPositionCanOverscroll(int coordinate, ScrollBarDirection direction)
		{
			var scroll = direction == ScrollBarDirection.Vertical ? _vscroll : (ScrollBar)_hscroll;
			// shift comes from the current Maximum, which may already be stretched by an earlier
			// overscroll, so the end check is made against the stretched range.
			var shift = Math.Max(0, scroll.Maximum - scroll.LargeChange); // Modifies shift from 1 to 0 in order to calculate inverse coordinate.

			// In right-to-left layout the horizontal coordinate is mirrored against the shift
			// before range checks. With a shift of 700, a coordinate of -100 becomes -600.
			if (direction == ScrollBarDirection.Horizontal && RightToLeft == RightToLeft.Yes)
				coordinate = -(shift + coordinate);
			int inverseCoordinate = -coordinate;

			if (inverseCoordinate > shift)
			{
				if (!IsOverscrolled(direction))
					SetOverscrolled(direction);

				var originMaxScroll = GetOriginMaxScroll(direction);
				var displacementMaxScroll = 0;

				// Only the part beyond the resting maximum is damped: with originMax 700,
				// LargeChange 300 and an inverse of 800, damp(100) is 10, so Maximum becomes 1010
				// and Value becomes 710, leaving the thumb at the stretched end.
				if (inverseCoordinate > originMaxScroll)
					displacementMaxScroll = DampPosition(inverseCoordinate - originMaxScroll);

				// Max is the sum of maxDisplacement with original max (scroll.Maximum) corrected by shift.
				scroll.Maximum = displacementMaxScroll + originMaxScroll + scroll.LargeChange;
				inverseCoordinate = originMaxScroll + displacementMaxScroll;
			}

			else if (inverseCoordinate < 0)
			{
				if (!IsOverscrolled(direction))
					SetOverscrolled(direction);

				// Before the start, an inverse of -100 damps to 10. Maximum grows by 10, -10 is
				// stored as the displacement, and the bar value is pinned at 0.
				inverseCoordinate = DampPosition(inverseCoordinate);
				scroll.Maximum = inverseCoordinate + GetOriginMaxScroll(direction) + scroll.LargeChange;
				SetScrollPositionForOverscroll(direction, -inverseCoordinate);
				inverseCoordinate = 0;

				Refresh();
			}

			else if (IsOverscrolled(direction))
			{
				// Back inside the range after an overscroll, the resting Maximum and a zero
				// displacement are restored before the in-range value is assigned.
				scroll.Maximum = GetOriginMaxScroll(direction) + scroll.LargeChange;
				SetScrollPositionForOverscroll(direction, 0);

				ResetOverscrolled(direction);
			}

			scroll.Value = inverseCoordinate;
		}

		/// <summary>
		/// Drops all overscroll state. The scrollbars are recalculated first only when a flag is
		/// set, because that recalculation is what resets a stretched Maximum and the stored
		/// resting maximum.
		/// </summary>
		public void ResetOverscrollCalc()
		{
			if (IsHOverscrolled || IsVOverscrolled)
				RecalcScrollBars();
			SetScrollPositionForOverscroll(ScrollBarDirection.Vertical, 0);
			SetScrollPositionForOverscroll(ScrollBarDirection.Horizontal, 0);
			ResetOverscrolled(ScrollBarDirection.Vertical);
			ResetOverscrolled(ScrollBarDirection.Horizontal);
		}

		#endregion

		#region Bouncing

		/// <summary>
		/// Pixels removed from the overscroll displacement or the stretched Maximum on each timer
		/// tick.
		/// </summary>
		private const int BouncingStep = 5;

		/// <summary>
		/// Created on first use and reused; the Tick handler is attached only once, at creation.
		/// </summary>
		private Timer TimerVerticalBouncing
		{
			get
			{
				if (_timerVerticalBouncing == null)
				{
					_timerVerticalBouncing = new Timer { Interval = 1 };
					_timerVerticalBouncing.Tick += TimerVerticalBouncing_Tick;
				}
				return _timerVerticalBouncing;
			}
		}

		private Timer TimerHorizontalBouncing
		{
			get
			{
				if (_timerHorizontalBouncing == null)
				{
					_timerHorizontalBouncing = new Timer { Interval = 1 };
					_timerHorizontalBouncing.Tick += TimerHorizontalBouncing_Tick;
				}
				return _timerHorizontalBouncing;
			}
		}

		internal bool HorizontalBouncingTimerEnabled
		{
			get { return _timerHorizontalBouncing != null && _timerHorizontalBouncing.Enabled; }
		}
		internal bool VerticalBouncingTimerEnabled
		{
			get { return _timerVerticalBouncing != null && _timerVerticalBouncing.Enabled; }
		}

		internal ScrollBar HScrollbar
		{
			get { return _hscroll; }
		}

		internal ScrollBar VScrollbar
		{
			get { return _vscroll; }
		}

		/// <summary>
		/// Stopping before starting restarts the interval when a bounce is already running.
		/// </summary>
		internal void VerticalBouncing()
		{
			if (TimerVerticalBouncing.Enabled)
				TimerVerticalBouncing.Stop();
			TimerVerticalBouncing.Start();
		}

		internal void HorizontalBouncing()
		{
			if (TimerHorizontalBouncing.Enabled)
				TimerHorizontalBouncing.Stop();
			TimerHorizontalBouncing.Start();
		}

		/// <summary>
		/// The timer runs until Bouncing or another call clears the overscroll flag for this axis.
		/// </summary>
		private void TimerVerticalBouncing_Tick(object obj, EventArgs args)
		{
			// Check this because at the last doBouncing it can be already false.
			if (!IsVOverscrolled)
			{
				_timerVerticalBouncing.Stop();
				return;
			}
			Bouncing(ScrollBarDirection.Vertical);
		}

		private void TimerHorizontalBouncing_Tick(object obj, EventArgs args)
		{
			// Check this because at the last doBouncing it can be already false.
			if (!IsHOverscrolled)
			{
				_timerHorizontalBouncing.Stop();
				return;
			}
			Bouncing(ScrollBarDirection.Horizontal);
		}

		private void Bouncing(ScrollBarDirection direction)
		{
			var scrollPosition = GetScrollPositionForOverscroll(direction);
			var originMaxScroll = GetOriginMaxScroll(direction);
			var scroll = direction == ScrollBarDirection.Vertical ? _vscroll : (ScrollBar)_hscroll;

			// A nonzero displacement covers a pull past the start, or any pull on an axis with no
			// bar; the stretched Maximum is shrunk in step so it falls back to the resting range
			// together with the displacement.
			if (scrollPosition != 0)
			{
				// Stop responding when page is close to edge.
				if (Math.Abs(scrollPosition) <= BouncingStep)
				{
					SetScrollPositionForOverscroll(direction, 0);
					if (scroll != null)
						scroll.Maximum = originMaxScroll + scroll.LargeChange;
					ResetOverscrolled(direction);
				}
				else
				{
					// Decrease displacement of page
					var sign = scrollPosition > 0 ? -BouncingStep : BouncingStep;
					scrollPosition += sign;
					SetScrollPositionForOverscroll(direction, scrollPosition);

					// Up maximum to move
					if (scroll != null)
						scroll.Maximum -= BouncingStep;
				}
				Refresh();
			}
			else if (scroll != null)
			{
				// A pull past the end exists only as extra Maximum. With originMax 700 and
				// LargeChange 300, Maximum 1010 goes to 1005 with Value 705, and the next tick
				// snaps to 1000 and 700 and clears the flag.
				if (Math.Abs(scroll.Maximum - originMaxScroll - scroll.LargeChange) <= BouncingStep)
				{
					scroll.Maximum = originMaxScroll + scroll.LargeChange;
					scroll.Value = originMaxScroll;
					ResetOverscrolled(direction);
				}
				else
				{
					scroll.Maximum -= BouncingStep;
					// Keeping Value at Maximum minus LargeChange holds the thumb at the end while
					// the stretch shrinks, so the content eases back to its last in-range
					// position.
					scroll.Value = scroll.Maximum - scroll.LargeChange;
				}
			}
		}

		#endregion // Bouncing

		#region Properties
		/// <summary>
		/// Removes the space taken by existing bars; in right-to-left layout the vertical bar sits
		/// at the left edge, so the origin moves right by its width.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle displayRect = base.DisplayRectangle;

				if (_vscroll != null)
				{
					displayRect.Width -= _vscroll.Width;
					if (RightToLeft == RightToLeft.Yes)
						displayRect.X += _vscroll.Width;
				}
				if (_hscroll != null)
					displayRect.Height -= _hscroll.Height;

				return displayRect;
			}
		}

		internal bool DisableActionOnInertiaStopping
		{
			get { return _disableAction; }
			set { _disableAction = value; }
		}

		internal virtual bool IsMouseEventFromTouch
		{
			get { return NativeMethods.IsMouseEventFromTouch; }
		}

		/// <summary>
		/// Reports whether the bar exists, not whether it is shown; RecalcScrollBars hides bars
		/// without removing them when _scrollsVisible is false.
		/// </summary>
		public bool IsHorizontalScrollVisible
		{
			get { return _hscroll != null; }
		}

		public bool IsVerticalScrollVisible
		{
			get { return _vscroll != null; }
		}

		/// <summary>
		/// Reads true only when both bars exist as well. Setting it triggers a full recalculation,
		/// which either hides the bars or shows them again.
		/// </summary>
		protected bool ScrollsVisible
		{
			get { return _scrollsVisible && IsHorizontalScrollVisible && IsVerticalScrollVisible; }
			set
			{
				_scrollsVisible = value;
				RecalcScrollBars();
			}
		}

		/// <summary>
		/// Size in which the scroll is changed after clicking plus on scroll free space (scroll > myHeight - ScrollingChange).
		/// </summary>
		/// <remarks>If scroll is not visible corresponding value will be zero.</remarks>
		protected Size ScrollingChange
		{
			get
			{
				int width = IsHorizontalScrollVisible ? _hscroll.LargeChange : 0;
				int height = IsVerticalScrollVisible ? _vscroll.LargeChange : 0;
				return new Size(width, height);
			}
		}

		#endregion

		#region Methods

		protected void RecalcScrollBars()
		{
			// Hidden bars keep their ranges and values, and no Scroll event is raised on this
			// path.
			if (!_scrollsVisible)
			{
				if (_hscroll != null && _hscroll.Visible)
					_hscroll.Visible = false;
				if (_vscroll != null && _vscroll.Visible)
					_vscroll.Visible = false;
				InvalidateInternal();
				return;
			}

			// The first pass measures against the full client area, so a bar is added only when
			// the content overflows even without the other bar, and removed otherwise.
			Size displayRect = base.DisplayRectangle.Size;
			if (displayRect.Height < ScrollableArea.Height)
			{
				InsertVScrollBar();
			}
			else if (this._vscroll != null)
			{
				var oldVScroll = _vscroll;
				// The field is cleared before the old bar is unhooked and disposed, so its
				// ValueChanged handler can no longer reach it through the field.
				_vscroll = null;
				oldVScroll.ValueChanged -= OnVerticalScrollValueChanged;
				oldVScroll.LeftMouseClicked -= OnScrollLeftMouseClicked;
				Controls.Remove(oldVScroll);
				oldVScroll.Dispose();
			}

			if (displayRect.Width < ScrollableArea.Width)
			{
				InsertHScrollBar();
			}
			else if (_hscroll != null)
			{
				var oldHScroll = _hscroll;
				_hscroll = null;
				oldHScroll.ValueChanged -= OnHorizontalScrollValueChanged;
				oldHScroll.LeftMouseClicked -= OnScrollLeftMouseClicked;
				Controls.Remove(oldHScroll);
				oldHScroll.Dispose();
			}

			// The second pass measures again without the space of the bars just added, since one
			// bar can cause an overflow on the other axis. With a 500 by 500 client and 600 by 490
			// content, the first pass adds only the horizontal bar, which reduces the height below
			// 490 and so adds the vertical bar. This pass only adds bars.
			var displayRectNew = DisplayRectangle.Size;

			if (displayRectNew.Height < ScrollableArea.Height)
			{
				InsertVScrollBar();
			}

			if (displayRectNew.Width < ScrollableArea.Width)
			{
				InsertHScrollBar();
			}

			if (_vscroll != null && !_vscroll.Visible)
				_vscroll.Visible = true;
			if (_hscroll != null && !_hscroll.Visible)
				_hscroll.Visible = true;
			RecalcVScrollBar();
			RecalcHScrollBar();
			OnScrollChanged(EventArgs.Empty);
			InvalidateInternal();
		}

		/// <summary>
		/// BeginInvoke needs a window handle, so before one exists only a plain repaint is
		/// requested.
		/// </summary>
		private void InvalidateInternal()
		{
			if (!IsHandleCreated)
			{
				Invalidate();
				return;
			}

			if (IsHorizontalScrollVisible && IsVerticalScrollVisible && Visible)
			{
				// The pad is sized and placed on the square between the end of the horizontal bar
				// and the bottom of the vertical bar. Showing it and bringing it to the front are
				// queued on the UI thread and run after the current message.
				_pad.Size = new Size(_vscroll.Width, _hscroll.Height);
				_pad.Location = new Point(_vscroll.Left, _hscroll.Top);
				BeginInvoke((MethodInvoker)(() =>
				{
					_pad.BringToFront();
					_pad.Visible = true;
				}));
			}
			else
				BeginInvoke((MethodInvoker)(() => { _pad.Visible = false; }));

			Invalidate();
		}

		/// <summary>
		/// Repositions the horizontal ScrollBar side.
		/// </summary>
		private void RecalcHScrollBar()
		{
			if (_hscroll == null)
				return;

			int left = 0, width = ClientRectangle.Width;
			if (_vscroll != null)
			{
				if (RightToLeft == RightToLeft.Yes)
					left += _vscroll.Width;
				width -= _vscroll.Width;
			}

			int top = ClientRectangle.Height - _hscroll.Height;
			_hscroll.Location = new Point(left, top);
			_hscroll.Width = width;

			_hscroll.Minimum = 0;
			// Maximum is the content width and LargeChange the visible width, at least 5, with
			// SmallChange a fifth of it.
			_hscroll.Maximum = Math.Max(0, ScrollableArea.Width);
			_hscroll.LargeChange = Math.Max(5, width);
			_hscroll.SmallChange = _hscroll.LargeChange / 5;
			// The threshold is the largest in-range value (content 1000, width 300 gives 700).
			// Value is clamped to it after a resize, and it is stored as the resting maximum that
			// the overscroll and bouncing code restore.
			int scrollTreshold = Math.Max(0, _hscroll.Maximum - _hscroll.LargeChange);
			if (_hscroll.Value > scrollTreshold)
				_hscroll.Value = scrollTreshold;
			SetOriginMaxScroll(ScrollBarDirection.Horizontal, scrollTreshold);

			_hscroll.BringToFront();
		}

		/// <summary>
		/// Repositions the vertical ScrollBar side.
		/// </summary>
		private void RecalcVScrollBar()
		{
			if (_vscroll == null)
				return;

			int height = ClientRectangle.Height;
			if (_hscroll != null)
				height -= _hscroll.Height;

			int left = ClientRectangle.Width - _vscroll.Width;
			if (RightToLeft == RightToLeft.Yes)
				left = 0;
			_vscroll.Location = new Point(left, 0);
			_vscroll.Height = height;

			_vscroll.Minimum = 0;
			if (!IsPagedScrolling)
			{
				_vscroll.Maximum = Math.Max(0, ScrollableArea.Height);
				_vscroll.LargeChange = Math.Max(5, height);
				_vscroll.SmallChange = _vscroll.LargeChange / 5;
			}
			else
			{
				// Paged mode uses page indexes: 10 pages give Maximum 9 with LargeChange 1, so the
				// value may reach 9 while the stored resting maximum is 8.
				_vscroll.Maximum = Math.Max(PagedScrollingTotalPages - 1, 0);
				_vscroll.LargeChange = 1;
				_vscroll.SmallChange = 1;
			}

			int scrollTreshold = Math.Max(0, _vscroll.Maximum - _vscroll.LargeChange);
			int limit = IsPagedScrolling ? _vscroll.Maximum : scrollTreshold;
			if (_vscroll.Value > limit)
				_vscroll.Value = limit;
			SetOriginMaxScroll(ScrollBarDirection.Vertical, scrollTreshold);

			_vscroll.BringToFront();
		}
		/// <summary>
		/// Creates the bar once per need. It stays out of the tab order, starts hidden when bars
		/// are suppressed, and reports clicks through LeftMouseClicked.
		/// </summary>
		private void InsertHScrollBar()
		{
			if (_hscroll != null)
				return;

			_hscroll = new HScrollBarEx
			{
				TabStop = false
			};
			_hscroll.ValueChanged += OnHorizontalScrollValueChanged;
			_hscroll.LeftMouseClicked += OnScrollLeftMouseClicked;
			_hscroll.Visible = _scrollsVisible;
			_hscroll.AccessibleName = "HorizontalScroll";
			Controls.Add(_hscroll);
		}

		private void InsertVScrollBar()
		{
			if (_vscroll != null)
				return;

			_vscroll = new VScrollBarEx
			{
				TabStop = false
			};
			_vscroll.ValueChanged += OnVerticalScrollValueChanged;
			_vscroll.LeftMouseClicked += OnScrollLeftMouseClicked;
			_vscroll.Visible = _scrollsVisible;
			_vscroll.AccessibleName = "VerticalScroll";
			Controls.Add(_vscroll);
		}

		#endregion

		#region ScrollBarEx

		private sealed class VScrollBarEx : VScrollBar
		{
			public event EventHandler LeftMouseClicked;

			protected override void WndProc(ref Message message)
			{
				// Both left and right button-down raise the event, and they raise it before the
				// bar handles the message itself.
				if (message.Msg == WmLButtonDown || message.Msg == WmRButtonDown)
					LeftMouseClicked?.Invoke(this, EventArgs.Empty);

				base.WndProc(ref message);
			}

			protected override void OnHandleCreated(EventArgs e)
			{
				// The window handle is registered with NativeMethods.SetHWndTouchInfo, using
				// GestureConfigBlockPan, only when NativeMethods reports gesture support.
				if (NativeMethods.IsGestureSupported)
					NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, Handle);
				base.OnHandleCreated(e);
			}
		}

		private sealed class HScrollBarEx : HScrollBar
		{
			public event EventHandler LeftMouseClicked;

			protected override void WndProc(ref Message message)
			{
				if (message.Msg == WmLButtonDown || message.Msg == WmRButtonDown)
					LeftMouseClicked?.Invoke(this, EventArgs.Empty);

				base.WndProc(ref message);
			}

			protected override void OnHandleCreated(EventArgs e)
			{
				if (NativeMethods.IsGestureSupported)
					NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, Handle);
				base.OnHandleCreated(e);
			}
		}

		#endregion

		#region Mouse press

		/// <summary>
		/// A click on either bar is passed on as a click on the view, and the view takes focus,
		/// since the bars are not tab stops.
		/// </summary>
		protected virtual void OnScrollLeftMouseClicked(object sender, EventArgs e)
		{
			OnClick(EventArgs.Empty);
			Focus();
		}

		#endregion

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			int lineToMove = ScrollableTools.CalculateNumberLineToMove(e.Delta);
			MoveScroll(lineToMove, e.Delta);
			base.OnMouseWheel(e);
		}

		protected void MoveScroll(int lineToMove, int delta)
		{
			if (lineToMove == 0)
				return;
			// Paged mode moves exactly one page in the direction of the sign, whatever the line
			// count. Because Y is the negated page index, decreasing Y selects the next page, and
			// the setter clamps it to 0..Maximum.
			if (IsPagedScrolling)
			{
				var currentScroll = ScrollPosition;
				if (lineToMove < 0)
					currentScroll.Y--;
				else if (lineToMove > 0)
					currentScroll.Y++;
				ScrollPosition = currentScroll;
			}
			else
				SetScrollPosition(ScrollPosition, delta);
		}

		private void SetScrollPosition(Point scrollPosition, int delta)
		{
			// The state of the modifier keys, as judged by ScrollableTools, decides whether the
			// wheel delta moves the horizontal or the vertical coordinate; the other coordinate is
			// kept.
			if (ScrollableTools.IsHorizontalScrollableByKeys(ModifierKeys))
			{
				int value = ScrollableTools.CalculateScrollCoordinate(scrollPosition.X,
					delta, Font);
				ScrollPosition = new Point(value, scrollPosition.Y);
			}
			else
			{
				int value = ScrollableTools.CalculateScrollCoordinate(scrollPosition.Y,
					delta, Font);
				ScrollPosition = new Point(scrollPosition.X, value);
			}
		}

		/// <summary>
		/// Draws the selection frame only while SnapshotRectangle has a value; callers supply the
		/// Graphics, usually during painting.
		/// </summary>
		protected void UpdateSnapshotRectangle(Graphics graphics)
		{
			if (!SnapshotRectangle.HasValue)
				return;

			graphics.DrawRectangle(_bordersPen, SnapshotRectangle.Value);
		}

		/// <summary>
		/// Dashed 1.5-pixel pen in the selection frame color, created once per view.
		/// </summary>
		private readonly Pen _bordersPen = new Pen(HighlightView.SelectionFrameColor, 1.5f) { DashStyle = DashStyle.Dash };
		private EventHandler _scroll;

		private bool _scrollsVisible = true;

		/// <summary>
		/// Gates overscroll: while false, set positions are simply clamped to the bar range.
		/// </summary>
		protected abstract bool IsActive { get; }

		/// <summary>
		/// Total content size. A dimension larger than the client area gets a scrollbar, and its
		/// value becomes that bar's Maximum.
		/// </summary>
		protected abstract Size ScrollableArea { get; }

		internal abstract bool IsPagedScrolling { get; }

		protected abstract int PagedScrollingTotalPages { get; }

		private enum ScrollBarDirection { Horizontal, Vertical }

		/// <summary>
		/// Damped displacement per axis. It is negative while pulled past the start with a bar
		/// present; without a bar it holds the signed damped offset.
		/// </summary>
		private int _scrollPositionVForOverscroll;
		/// <summary>
		/// Resting maximum per axis, set by each bar recalculation to Maximum minus LargeChange, at
		/// least zero.
		/// </summary>
		private int _originMaxVScroll;
		private int _scrollPositionHForOverscroll;
		private int _originMaxHScroll;

		private const double DampFactor = 0.5;
		private Timer _timerVerticalBouncing;
		private Timer _timerHorizontalBouncing;

		private bool _disableAction;
	}
}
