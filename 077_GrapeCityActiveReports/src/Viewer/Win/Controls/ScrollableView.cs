/*
 * Provides an abstract Windows Forms view that adds and removes its own horizontal and vertical
 * scroll bars whenever the content size (ScrollableArea) outgrows the client area, and exposes the
 * scroll offset as negated coordinates through ScrollPosition. Size changes and layout changes
 * flow into RecalcScrollBars, which decides which bars exist, lays them out, records each axis's
 * normal maximum scroll value and raises Scroll. When CanOverscroll and IsActive are both true,
 * positions past either end are accepted with square-root damping; the bar maximum or a separate
 * offset grows to hold them, and per-axis timers later step them back to rest. It also supports
 * paged vertical scrolling, right-to-left mirroring, a filler panel in the corner between the
 * bars, and a dashed snapshot frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Views;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal abstract class ScrollableView : Control
	{
		private const int BorderWidth = 0;


		/// <summary>
		/// Dashed pen that UpdateSnapshotRectangle uses to outline SnapshotRectangle.
		/// </summary>
		private readonly Pen _bordersPen = new Pen(HighlightView.SelectionFrameColor, 1.5f)
												{
													DashStyle = DashStyle.Dash
												};
		/// <summary>
		/// Created by InsertHScrollBar and set back to null once the content fits, so null means
		/// this axis has no bar; IsHorizontalScrollVisible reports exactly that.
		/// </summary>
		private HScrollBarEx _hscroll;
		private VScrollBarEx _vscroll;
		/// <summary>
		/// When false, RecalcScrollBars only hides the existing bars and skips all layout.
		/// </summary>
		private bool _scrollsVisible = true;
		/// <summary>
		/// Filler panel shown in the corner square left between the two bars when both exist;
		/// InvalidateInternal positions and shows it.
		/// </summary>
		private readonly Control _pad;
		/// <summary>
		/// Exponent for DampPosition: 0.5 takes the square root, so a pull of 100 pixels is shown
		/// as 10.
		/// </summary>
		private const double DampFactor = 0.5;
		/// <summary>
		/// Damped overscroll offset for the vertical axis. A negative value means the content was
		/// pulled past its start; Bouncing steps it back to zero.
		/// </summary>
		private int _scrollPositionVForOverscroll;
		/// <summary>
		/// Normal largest Value of the vertical bar (Maximum minus LargeChange) from the last
		/// RecalcVScrollBar; overscroll grows Maximum past it and bouncing restores it.
		/// </summary>
		private int _originMaxVScroll;
		private int _scrollPositionHForOverscroll;
		private int _originMaxHScroll;

		#region PadBackColor

		/// <summary>
		///    Gets or sets the back color of the pad between the scroll bars.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color PadBackColor
		{
			get { return _pad.BackColor; }
			set { _pad.BackColor = value; }
		}
		#endregion

		/// <summary>
		/// UserPaint together with AllPaintingInWmPaint and DoubleBuffer make the derived view
		/// paint everything itself into a back buffer. The corner pad starts hidden until both bars
		/// exist.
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

			if (Controls != null)
			{
				Controls.Add(_pad);
			}
		}

		#region Dispose
		/// <summary>
		/// The scroll bars and the pad are disposed only on an explicit Dispose, not from a
		/// finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!disposing)
			{
				return;
			}

			if (_hscroll != null)
			{
				_hscroll.Dispose();
			}
			if (_vscroll != null)
			{
				_vscroll.Dispose();
			}
			if (_pad != null)
			{
				_pad.Dispose();
			}
		}
		#endregion
		#region Event Handling

		/// <summary>
		/// A bar's value change both raises Scroll and repaints, so subscribers and the drawing
		/// follow the new offset.
		/// </summary>
		private void OnVerticalScrollValueChanged(object sender, EventArgs e)
		{
			OnScrollChanged(EventArgs.Empty);
			Invalidate();
		}

		private void OnHorizontalScrollValueChanged(object sender, EventArgs e)
		{
			OnScrollChanged(EventArgs.Empty);
			Invalidate();
		}

		protected virtual void OnScrollChanged(EventArgs e)
		{
			Scroll?.Invoke(this, e);
		}

		/// <summary>
		/// Event handler for a change in the size of the control.
		/// Triggers a recalculation of the scrollbars.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RecalcScrollBars();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Cursor Cursor
		{
			get { return base.Cursor; }
			// The view's cursor is not passed on to the scroll bars; they keep the default arrow.
			set
			{
				base.Cursor = value;
				if (_hscroll != null)
				{
					_hscroll.Cursor = Cursors.Default;
				}
				if (_vscroll != null)
				{
					_vscroll.Cursor = Cursors.Default;
				}
			}
		}

		public event EventHandler Scroll;

		#endregion

		#region Overscrolled

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Point ScrollPosition
		{
			// Positions are negated bar values: a vertical bar at Value 200 gives Y = -200. A
			// negative pull-past-start offset takes precedence and yields a positive coordinate.
			get
			{
				int horPos = GetScrollPosition(ScrollBarDirection.Horizontal);
				int verPos = GetScrollPosition(ScrollBarDirection.Vertical);

				return new Point(horPos, verPos);
			}

			set
			{
				SetScrollPosition(ScrollBarDirection.Horizontal, value.X);
				SetScrollPosition(ScrollBarDirection.Vertical, value.Y);
			}
		}

		/// <summary>
		/// Overscroll is used only when this is true and the derived view reports IsActive.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool CanOverscroll { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool IsVOverscrolled { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool IsHOverscrolled { get; set; }

		/// <summary>
		/// Returns the truncated square root of the distance with its sign dropped; callers put the
		/// sign back. For example, -50 gives 7.
		/// </summary>
		private static int DampPosition(int pos)
		{
			return (int)Math.Pow(Math.Abs(pos), DampFactor);
		}

		#region ScrollableViewHelper

		/// <summary>
		/// The value arrives as a negated offset. It is turned back into a bar value and clamped to
		/// [0, maxScroll]. With Maximum 1000 and LargeChange 300, maxScroll is 700, so -900 becomes
		/// 700 and 50 becomes 0.
		/// </summary>
		private void SetScrollPosition(ScrollBarDirection direction, int value)
		{
			ScrollBar sb = direction == ScrollBarDirection.Vertical
				? (ScrollBar)_vscroll
				: _hscroll;

			if (sb != null)
			{
				if (CanOverscroll && IsActive)
				{
					SetScrollPositionCanOverscroll(value, direction);
					return;
				}

				// In paged mode the value can reach Maximum itself, the last page index, instead
				// of stopping one page short of the end.
				int maxScroll = IsPagedScrolling
					? sb.Maximum
					: Math.Max(0, sb.Maximum - sb.LargeChange);
				value = Math.Max(0, Math.Min(-value, maxScroll));
				// In right-to-left layout the horizontal bar is mirrored: position 0 maps to Value
				// maxScroll, so the content starts at the right end.
				if (direction == ScrollBarDirection.Horizontal && RightToLeft == RightToLeft.Yes)
				{
					value = maxScroll - value;
				}

				sb.Value = value;
			}
			else if (CanOverscroll && IsActive)
			{
				// With no bar on this axis the content fits, so any offset counts as overscroll.
				// It is only damped and stored: a value of -64 is stored as 8. Refresh then
				// repaints at once.
				int positionValue = -value;

				int modulePositionValue = DampPosition(positionValue);

				SetScrollPositionForOverscroll(direction, positionValue > 0 ?
					modulePositionValue : -modulePositionValue);

				SetOverscrolled(direction);
				Refresh();
			}
		}

		/// <summary>
		/// Reads the offset back in the same negated form that SetScrollPosition takes. An axis
		/// without a bar reports its stored overscroll offset only when CanOverscroll is set, and 0
		/// otherwise.
		/// </summary>
		private int GetScrollPosition(ScrollBarDirection direction)
		{
			int value = 0;

			var sb = direction == ScrollBarDirection.Vertical ? (ScrollBar)_vscroll : _hscroll;
			var positionForOverscroll = GetScrollPositionForOverscroll(direction);
			if (sb != null)
			{
				if (positionForOverscroll < 0)
				{
					value = -positionForOverscroll;
				}
				else
				{
					value = -sb.Value;
				}

			}
			else if (CanOverscroll)
			{
				value = -positionForOverscroll;
			}

			// In right-to-left layout the result is rebuilt from the bar value alone. With
			// maxScroll 700, Value 700 gives 0 and Value 0 gives -700.
			if (direction == ScrollBarDirection.Horizontal && RightToLeft == RightToLeft.Yes && sb != null)
			{
				var maxScroll = Math.Max(0, sb.Maximum - sb.LargeChange);
				value = sb.Value - maxScroll;
			}

			return value;
		}

		private void SetOriginMaxScroll(ScrollBarDirection direction, int maxScroll)
		{
			if (direction == ScrollBarDirection.Vertical)
			{
				_originMaxVScroll = maxScroll;
			}
			else
			{
				_originMaxHScroll = maxScroll;
			}
		}

		private void SetOverscrolled(ScrollBarDirection direction)
		{
			if (direction == ScrollBarDirection.Vertical)
			{
				IsVOverscrolled = true;
			}
			else
			{
				IsHOverscrolled = true;
			}
		}

		private int GetOriginMaxScroll(ScrollBarDirection direction)
		{
			return direction == ScrollBarDirection.Vertical
				? _originMaxVScroll
				: _originMaxHScroll;
		}

		private int GetScrollPositionForOverscroll(ScrollBarDirection direction)
		{
			return direction == ScrollBarDirection.Vertical
				? _scrollPositionVForOverscroll
				: _scrollPositionHForOverscroll;
		}

		private void SetScrollPositionForOverscroll(ScrollBarDirection direction, int scrollPosition)
		{
			if (direction == ScrollBarDirection.Vertical)
			{
				_scrollPositionVForOverscroll = scrollPosition;
			}
			else
			{
				_scrollPositionHForOverscroll = scrollPosition;
			}
		}

		private bool IsOverscrolled(ScrollBarDirection direction)
		{
			return direction == ScrollBarDirection.Vertical ? IsVOverscrolled : IsHOverscrolled;
		}

		private void ResetOverscrolled(ScrollBarDirection direction)
		{
			if (direction == ScrollBarDirection.Vertical)
			{
				IsVOverscrolled = false;
			}
			else
			{
				IsHOverscrolled = false;
			}
		}

		/// <summary>
		/// Called only when the axis has a bar. Past the end, the bar's Maximum grows so that Value
		/// can hold the damped extra distance. Before the start, the damped distance is kept in the
		/// overscroll offset instead, because Value cannot go below 0.
		/// </summary>
		private void SetScrollPositionCanOverscroll(int value, ScrollBarDirection direction)
		{
			var sb = direction == ScrollBarDirection.Vertical ? (ScrollBar)_vscroll : _hscroll;
			var maxScroll = Math.Max(0, sb.Maximum - sb.LargeChange);
			// Undoes the right-to-left mirroring: with maxScroll 700, position 0 becomes bar value
			// 700, matching SetScrollPosition.
			if (direction == ScrollBarDirection.Horizontal && RightToLeft == RightToLeft.Yes)
			{
				value = -(maxScroll + value);
			}
			var positionValue = -value;

			// maxScroll is based on the current Maximum, which may already be enlarged by earlier
			// overscroll; the damping is always measured from the recorded origin maximum.
			if (positionValue > maxScroll)
			{
				if (!IsOverscrolled(direction))
				{
					SetOverscrolled(direction);
				}

				var originMaxScroll = GetOriginMaxScroll(direction);

				var modulePositionValue = 0;
				if (positionValue > originMaxScroll)
				{
					// Example: origin 700, LargeChange 300, request 800. The extra 100 damps to
					// 10, so Maximum becomes 1010 and Value becomes 710.
					modulePositionValue = DampPosition(positionValue - originMaxScroll);
				}
				sb.Maximum = modulePositionValue + originMaxScroll + sb.LargeChange;
				positionValue = originMaxScroll + modulePositionValue;
			}
			else if (positionValue < 0)
			{
				if (!IsOverscrolled(direction))
				{
					SetOverscrolled(direction);
				}

				// Example: a request of -100 damps to 10. The offset is stored as -10, Value stays
				// 0, and Maximum is widened by the same 10.
				positionValue = DampPosition(positionValue);
				sb.Maximum = positionValue + GetOriginMaxScroll(direction) + sb.LargeChange;

				SetScrollPositionForOverscroll(direction, -positionValue);

				positionValue = 0;
				Refresh();
			}
			else if (IsOverscrolled(direction))
			{
				// Back inside the range after overscrolling: Maximum is restored and the offset
				// and flag are cleared before Value is set.
				sb.Maximum = GetOriginMaxScroll(direction) + sb.LargeChange;
				SetScrollPositionForOverscroll(direction, 0);
				ResetOverscrolled(direction);
			}
			sb.Value = positionValue;
		}

		/// <summary>
		/// If either axis is overscrolled, the bars are recalculated so that Maximum is rebuilt
		/// from ScrollableArea. Both offsets and both flags are then cleared.
		/// </summary>
		public void ResetOverscrollCalc()
		{
			if (IsHOverscrolled || IsVOverscrolled)
			{
				RecalcScrollBars();
			}
			SetScrollPositionForOverscroll(ScrollBarDirection.Vertical, 0);
			SetScrollPositionForOverscroll(ScrollBarDirection.Horizontal, 0);
			ResetOverscrolled(ScrollBarDirection.Vertical);
			ResetOverscrolled(ScrollBarDirection.Horizontal);
		}
		#endregion

		#region TimerEvent

		/// <summary>
		/// Pixels that each bounce tick moves the view back toward its rest position.
		/// </summary>
		private const int BouncingStep = 5;
		private bool _disableAction;

		private Timer _timerVerticalBouncing;
		/// <summary>
		/// Created on first use, with its Tick handler attached once. It is a Windows Forms timer,
		/// so Bouncing runs on the UI thread.
		/// </summary>
		private Timer TimerVerticalBouncing
		{
			get
			{
				if (_timerVerticalBouncing == null)
				{
					_timerVerticalBouncing = new Timer
					{
						Interval = 1
					};
					_timerVerticalBouncing.Tick += TimerVerticalBouncing_Tick;
				}
				return _timerVerticalBouncing;
			}
		}

		private Timer _timerHorizontalBouncing;
		private Timer TimerHorizontalBouncing
		{
			get
			{
				if (_timerHorizontalBouncing == null)
				{
					_timerHorizontalBouncing = new Timer
					{
						Interval = 1
					}; 
					_timerHorizontalBouncing.Tick += TimerHorizontalBouncing_Tick;
				}
				return _timerHorizontalBouncing;
			}
		}

		/// <summary>
		/// Checks the backing field, so asking does not create the timer.
		/// </summary>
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
		/// Restarts the timer, so bouncing continues from the current overscroll state even if a
		/// bounce was already running.
		/// </summary>
		internal void VerticalBouncing()
		{
			if (TimerVerticalBouncing.Enabled)
			{
				TimerVerticalBouncing.Stop();
			}
			TimerVerticalBouncing.Start();
		}

		internal void HorizontalBouncing()
		{
			if (TimerHorizontalBouncing.Enabled)
			{
				TimerHorizontalBouncing.Stop();
			}
			TimerHorizontalBouncing.Start();
		}

		/// <summary>
		/// The timer stops itself once the axis is no longer overscrolled, whether Bouncing or
		/// another reset cleared the flag.
		/// </summary>
		private void TimerVerticalBouncing_Tick(object sender, EventArgs e)
		{
			if (!IsVOverscrolled)
			{
				_timerVerticalBouncing.Stop();
				return;
			}

			Bouncing(ScrollBarDirection.Vertical);
		}

		private void TimerHorizontalBouncing_Tick(object sender, EventArgs e)
		{
			if (!IsHOverscrolled)
			{
				_timerHorizontalBouncing.Stop();
				return;
			}
			Bouncing(ScrollBarDirection.Horizontal);
		}

		/// <summary>
		/// Each call moves one BouncingStep toward rest. A nonzero offset (pulled past the start,
		/// or no bar) shrinks toward zero: -12 becomes -7, then -2, then snaps to 0 and the flag is
		/// cleared. Otherwise the enlarged bar Maximum shrinks by 5 per tick, with Value kept at
		/// the end, until it is within 5 of its normal size.
		/// </summary>
		private void Bouncing(ScrollBarDirection direction)
		{
			var scrollPositionForOverscroll = GetScrollPositionForOverscroll(direction);
			var originMaxScroll = GetOriginMaxScroll(direction);
			var sb = direction == ScrollBarDirection.Vertical ? (ScrollBar)_vscroll : _hscroll;

			if (scrollPositionForOverscroll != 0)
			{
				if (Math.Abs(scrollPositionForOverscroll) <= BouncingStep)
				{
					SetScrollPositionForOverscroll(direction, 0);
					if (sb != null)
					{
						sb.Maximum = originMaxScroll + sb.LargeChange;
					}
					ResetOverscrolled(direction);
				}
				else
				{
					var step = scrollPositionForOverscroll > 0 ? -BouncingStep : BouncingStep;

					scrollPositionForOverscroll += step;
					SetScrollPositionForOverscroll(direction, scrollPositionForOverscroll);
					if (sb != null)
					{
						// Undoes the Maximum growth that SetScrollPositionCanOverscroll added for
						// a pull past the start.
						sb.Maximum -= BouncingStep;
					}
				}
				Refresh();
			}
			else if (sb != null)
			{
				if (Math.Abs(sb.Maximum - originMaxScroll - sb.LargeChange) <= BouncingStep)
				{
					sb.Maximum = originMaxScroll + sb.LargeChange;
					sb.Value = originMaxScroll;
					ResetOverscrolled(direction);
				}
				else
				{
					sb.Maximum -= BouncingStep;
					sb.Value = sb.Maximum - sb.LargeChange;
				}
			}
		}
		#endregion

		#endregion

		#region scroll-related
		/// <summary>
		/// Overrides base class property to calculate smaller visible area. 
		/// If no vertical scroll bar is present we need all of the client area for
		/// our displayed report of course. The client area reacts to the scroll bars
		/// here.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			// The area left for content once the bars are present. In right-to-left layout the
			// vertical bar sits on the left, so the area also shifts right.
			get
			{
				Rectangle rect = base.DisplayRectangle;

				if (_vscroll != null)
				{
					rect.Width -= _vscroll.Width;
					if (RightToLeft == RightToLeft.Yes)
					{
						rect.X += _vscroll.Width;
					}
				}
				if (_hscroll != null)
				{
					rect.Height -= _hscroll.Height;
				}

				return rect;
			}
		}

		#region InertiaHandling

		/// <summary>
		/// Flags indicates that action necessary should be disabled.
		/// Used when inertia stopped.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool DisableActionOnInertiaStopping
		{
			get { return _disableAction; }
			set { _disableAction = value; }
		}

		/// <summary>
		/// Virtual so that derived views can override the native touch check.
		/// </summary>
		internal virtual bool IsMouseEventFromTouch => NativeMethods.IsMouseEventFromTouch;

		#endregion

		#endregion

		#region layout

		/// <summary>
		/// True when the bar exists, even if it is hidden because _scrollsVisible is false.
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
		/// Reads true only when bars are allowed and both bars currently exist; setting it re-runs
		/// the layout.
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
		/// Page sizes of the existing bars, with 0 for an axis that has no bar.
		/// </summary>
		protected Size ScrollingChange
		{
			get
			{
				int horSteps = IsHorizontalScrollVisible ? _hscroll.LargeChange : 0;
				int verSteps = IsVerticalScrollVisible ? _vscroll.LargeChange : 0;
				return new Size(horSteps, verSteps);
			}
		}

		/// <summary>
		/// Content size in pixels. It decides which bars are needed and sets each bar's Maximum in
		/// non-paged mode.
		/// </summary>
		protected abstract Size ScrollableArea { get; }

		/// <summary>
		/// Overscroll is allowed only while this is true.
		/// </summary>
		protected abstract bool IsActive { get; }

		/// <summary>
		/// Runs in two passes. The first pass measures against the full client area and removes
		/// bars that are no longer needed. The second pass uses DisplayRectangle, which is reduced
		/// by the remaining bars, and can only add bars. This matters because one bar can make the
		/// other necessary: content 500 wide in a client 510 wide needs a horizontal bar once a
		/// 17-pixel vertical bar leaves 493.
		/// </summary>
		protected void RecalcScrollBars()
		{
			if (!_scrollsVisible)
			{
				if (_hscroll != null && _hscroll.Visible)
				{
					_hscroll.Visible = false;
				}
				if (_vscroll != null && _vscroll.Visible)
				{
					_vscroll.Visible = false;
				}
				InvalidateInternal();
				return;
			}

			// we have to find out which scroll bars we need, horizontal or vertical scrollbar, none, or both
			Size displayRectangle = base.DisplayRectangle.Size;
			if (displayRectangle.Height < ScrollableArea.Height)
			{
				InsertVScrollBar();
			}
			else if (_vscroll != null)
			{
				// we don't have to display it any more
				VScrollBarEx sb = _vscroll;
				_vscroll = null;
				// Handlers are detached before disposal so the discarded bar can no longer raise
				// Scroll or Click on this view.
				sb.ValueChanged -= OnVerticalScrollValueChanged;
				sb.LeftMouseClicked -= OnScrollLeftMouseClicked;
				Controls.Remove(sb);
				sb.Dispose();
			}

			if (displayRectangle.Width < ScrollableArea.Width)
			{
				InsertHScrollBar();
			}
			else if (_hscroll != null)
			{
				// we don't have to display it any more
				HScrollBarEx sb = _hscroll;
				_hscroll = null;
				sb.ValueChanged -= OnHorizontalScrollValueChanged;
				sb.LeftMouseClicked -= OnScrollLeftMouseClicked;
				Controls.Remove(sb);
				sb.Dispose();
			}

			// recalculate with the scroll bar(s) that we now have
			Size activeDisplayRectangle = DisplayRectangle.Size;
			if (activeDisplayRectangle.Height < ScrollableArea.Height)
			{
				InsertVScrollBar();
			}
			if (activeDisplayRectangle.Width < ScrollableArea.Width)
			{
				InsertHScrollBar();
			}
			// The vertical bar is laid out first because RecalcHScrollBar reads its width, while
			// RecalcVScrollBar needs only the horizontal bar's height.
			RecalcVScrollBar();
			RecalcHScrollBar();
			OnScrollChanged(EventArgs.Empty);
			InvalidateInternal();
		}

		/// <summary>
		/// BeginInvoke needs a window handle, so before the handle exists the method only
		/// invalidates. Otherwise the pad is placed in the corner between the bars and shown or
		/// hidden later through the message queue, after the current layout work, and brought in
		/// front of the bars.
		/// </summary>
		private void InvalidateInternal()
		{
			if (!IsHandleCreated)
			{
				Invalidate();
				return;
			}

			if (IsHorizontalScrollVisible && IsVerticalScrollVisible)
			{
				if (Visible)
				{
					_pad.Size = new Size(_vscroll.Width, _hscroll.Height);
					_pad.Location = new Point(_vscroll.Left, _hscroll.Top);
					BeginInvoke(new MethodInvoker(() =>
					{
						_pad.BringToFront();
						_pad.Visible = true;
					}));
				}
				else
				{
					BeginInvoke(new MethodInvoker(() =>
					{
						_pad.Visible = false;
					}));
				}
			}
			else
			{
				BeginInvoke(new MethodInvoker(() => { _pad.Visible = false; }));
			}

			Invalidate();
		}

		/// <summary>
		/// The bar runs along the bottom edge, excluding the vertical bar's width; in right-to-left
		/// layout it starts after that bar. With content 1200 wide and a visible width of 500,
		/// Maximum is 1200, LargeChange 500, SmallChange 100 and maxScroll 700.
		/// </summary>
		private void RecalcHScrollBar()
		{
			if (_hscroll == null)
			{
				return;
			}

			int left = 0;

			int width = ClientRectangle.Width;
			if (_vscroll != null)
			{
				if (RightToLeft == RightToLeft.Yes)
				{
					left += _vscroll.Width;
				}
				width -= _vscroll.Width; // vscroll already sized
			}

			int top = ClientRectangle.Height - _hscroll.Height;

			_hscroll.Location = new Point(left, top);
			_hscroll.Width = width;

			_hscroll.Minimum = 0;
			_hscroll.Maximum = Math.Max(0, ScrollableArea.Width);
			_hscroll.LargeChange = Math.Max(5, width);
			_hscroll.SmallChange = _hscroll.LargeChange / 5;

			int maxScroll = Math.Max(0, _hscroll.Maximum - _hscroll.LargeChange);
			// Clamps Value when the content shrinks or the view grows, then records maxScroll as
			// the origin that overscroll returns to.
			if (_hscroll.Value > maxScroll)
			{
				_hscroll.Value = maxScroll;
			}

			SetOriginMaxScroll(ScrollBarDirection.Horizontal, maxScroll);
			_hscroll.BringToFront();
		}

		/// <summary>
		/// Sizes the bar the same way as the horizontal one, but in paged mode one unit is one
		/// page. With 10 pages, Maximum is 9 and LargeChange is 1, so maxScroll is 8 and Value may
		/// still reach 9.
		/// </summary>
		private void RecalcVScrollBar()
		{
			if (_vscroll == null)
			{
				return;
			}

			int height = ClientRectangle.Height;
			if (_hscroll != null)
			{
				height -= _hscroll.Height;
			}

			int left = ClientRectangle.Width - _vscroll.Width;
			if(RightToLeft == RightToLeft.Yes)
			{
				left = 0;
			}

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
				_vscroll.Maximum = Math.Max(PagedScrollingTotalPages - 1, 0);
				_vscroll.LargeChange = 1;
				_vscroll.SmallChange = 1;
			}

			// In paged mode the value is kept up to Maximum, the last page index, as
			// SetScrollPosition allows; maxScroll stays the origin for overscroll.
			int maxScroll = Math.Max(0, _vscroll.Maximum - _vscroll.LargeChange);
			int limit = IsPagedScrolling ? _vscroll.Maximum : maxScroll;
			if (_vscroll.Value > limit)
			{
				_vscroll.Value = limit;
			}

			SetOriginMaxScroll(ScrollBarDirection.Vertical, maxScroll);
			_vscroll.BringToFront();
		}

		private enum ScrollBarDirection
		{
			Horizontal,
			Vertical
		}

		/// <summary>
		/// When true, vertical positions are page indexes rather than pixels.
		/// </summary>
		internal abstract bool IsPagedScrolling { get; }

		/// <summary>
		/// Used only in paged mode, and sets the vertical Maximum to the page count minus one.
		/// </summary>
		protected abstract int PagedScrollingTotalPages { get; }

		/// <summary>
		/// Does nothing if the bar already exists. A new bar is kept out of the tab order and gets
		/// its size and range later in RecalcHScrollBar.
		/// </summary>
		private void InsertHScrollBar()
		{
			if (_hscroll != null)
			{
				return;
			}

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
			{
				return;
			}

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

		/// <summary>
		/// A press on either bar raises the view's Click and moves focus to the view itself.
		/// </summary>
		protected virtual void OnScrollLeftMouseClicked(object sender, EventArgs e)
		{
			OnClick(EventArgs.Empty);
			Focus();
		}
		#endregion

		/// <summary>
		/// The wheel delta is first turned into a line count; the delta is also passed on for the
		/// pixel-based path.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			int linesToMove = ScrollableTools.CalculateNumberLineToMove(e.Delta);
			MoveScroll(linesToMove, e.Delta);
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Zero lines does nothing. In paged mode each wheel event moves exactly one page, whatever
		/// the count. Y holds the negated page index, so subtracting 1 moves to the next page.
		/// </summary>
		protected void MoveScroll(int numLines, int delta)
		{
			if (numLines == 0)
				return;

			if (IsPagedScrolling)
			{
				Point position = ScrollPosition;
				if (numLines < 0)
				{
					position.Y -= 1;
				}
				else if (numLines > 0)
				{
					position.Y += 1;
				}

				ScrollPosition = position;
			}
			else
			{
				SetScrollPosition(ScrollPosition, delta);
			}
		}

		/// <summary>
		/// Modifier keys pick the horizontal axis. ScrollableTools computes the new coordinate from
		/// the old one, the delta and the font, and only the chosen axis changes.
		/// </summary>
		private void SetScrollPosition(Point position, int delta)
		{
			if (ScrollableTools.IsHorizontalScrollableByKeys(ModifierKeys))
			{
				int xCoordinate = ScrollableTools.CalculateScrollCoordinate(position.X, delta, Font);
				ScrollPosition = new Point(xCoordinate, position.Y);
			}
			else
			{
				int yCoordinate = ScrollableTools.CalculateScrollCoordinate(position.Y, delta, Font);
				ScrollPosition = new Point(position.X, yCoordinate);
			}
		}

		/// <summary>
		/// Draws the dashed frame onto the caller's Graphics when a snapshot rectangle is set, and
		/// draws nothing when it is null.
		/// </summary>
		protected void UpdateSnapshotRectangle(Graphics g)
		{
			if (!SnapshotRectangle.HasValue)
			{
				return;
			}

			g.DrawRectangle(_bordersPen, SnapshotRectangle.Value);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Rectangle? SnapshotRectangle { get; set; } = null;


		/// <summary>
		/// Vertical bar that raises LeftMouseClicked on a left or right button press and blocks pan
		/// gestures on its own window.
		/// </summary>
		sealed class VScrollBarEx : VScrollBar
		{
			/// <summary>
			/// Occurs when the left mouse button was clicked.
			/// </summary>
			public event EventHandler LeftMouseClicked;

			protected override void WndProc(ref Message m)
			{
				const int WmLbuttondown = 0x0201;
				const int WmRbuttondown = 0x0204;
				// The event is raised before base processing, and the message always reaches base,
				// so the bar still scrolls normally.
				switch (m.Msg)
				{ 
					//If mouse button is pressed then raise LeftMouseClicked event.
					case WmLbuttondown:
					case WmRbuttondown:
						LeftMouseClicked?.Invoke(this, EventArgs.Empty);
						break;
				}

				base.WndProc(ref m);
			}

			/// <summary>
			/// If WM_TOUCH window messages are disabled then the ScrollBar doesn't 
			/// capture the mouse and pan gestures fire.
			/// If touch screen messages are enabled we switch this off.
			/// We need to do this for all scrollbars namely the ones from
			/// standard .net and the ones we make use of here.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnHandleCreated(EventArgs e)
			{
				if (NativeMethods.IsGestureSupported)
				{
					NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, Handle);
				}
				base.OnHandleCreated(e);
			}
		}

		/// <summary>
		/// Horizontal counterpart of VScrollBarEx, with the same click event and the same gesture
		/// blocking.
		/// </summary>
		sealed class HScrollBarEx : HScrollBar
		{
			/// <summary>
			/// Occurs when the left mouse button was clicked.
			/// </summary>
			public event EventHandler LeftMouseClicked;

			protected override void WndProc(ref Message m)
			{
				const int WmLbuttondown = 0x0201;
				const int WmRbuttondown = 0x0204;
				switch (m.Msg)
				{ 
					//If mouse button is pressed then raise LeftMouseClicked event.
					case WmLbuttondown:
					case WmRbuttondown:
						LeftMouseClicked?.Invoke(this, EventArgs.Empty);
						break;
				}
				base.WndProc(ref m);
			}

			/// <summary>
			/// If WM_TOUCH window messages are disabled then the ScrollBar doesn't 
			/// capture the mouse and pan gestures fire.
			/// If touch screen messages are enabled we switch this off.
			/// We need to do this for all scrollbars namely the ones from
			/// standard .net and the ones we make use of here.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnHandleCreated(EventArgs e)
			{
				if (NativeMethods.IsGestureSupported)
				{
					NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, Handle);
				}
				base.OnHandleCreated(e);
			}
		}
	}
}
