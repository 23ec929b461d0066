/*
 * Provides a Windows Forms control base that creates, lays out and removes its own horizontal and
 * vertical scroll bars by comparing the abstract ScrollableArea with the client size. It reports
 * the result as a negated ScrollPosition. RecalcScrollBars runs on every resize. It inserts or
 * disposes bars, positions them, shows the corner pad, records each axis's original largest scroll
 * value and raises Scroll. When CanOverscroll and IsActive are both set, position requests past
 * either end enlarge the bar Maximum or store a square-root damped offset. The bouncing timers
 * then step these back by 5 per tick until the recorded maximum is restored. Vertical scrolling
 * can also run by pages, where the bar value is a page index.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Runtime.CompilerServices;
  using System.Windows.Forms;
  using GrapeCity.ActiveReports.Viewer.Common.Tools;
  using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
  using GrapeCity.ActiveReports.Viewer.Win.Views;

  /// <summary>
  /// Subclasses supply the content size, the active state and the paging mode; this base turns them
  /// into scroll bar ranges and positions.
  /// </summary>
  internal abstract class ScrollableView : Control
  {
    private const int BorderWidth = 0;
    /// <summary>
    /// Null while the content fits in this direction; RecalcScrollBars creates and disposes the
    /// bars, so code reading these fields must allow for null.
    /// </summary>
    private ScrollableView.HScrollBarEx _hscroll;
    private ScrollableView.VScrollBarEx _vscroll;
    /// <summary>
    /// Fills the square where the two bars meet; InvalidateInternal sizes it, places it and shows
    /// it only while both bars exist.
    /// </summary>
    private readonly Control _pad;
    /// <summary>Occurs when the user scrolls through the control.</summary>
    private EventHandler _scrollHandler;

    /// <summary>
    /// Gets a value indicating whether the view is active.
    /// </summary>
    protected abstract bool IsActive { get; }

    /// <summary>
    /// Gets the size of the scrollable content.
    /// </summary>
    protected abstract Size ScrollableArea { get; }

    /// <summary>
    /// Gets a value indicating whether vertical scrolling is done page by page.
    /// </summary>
    internal abstract bool IsPagedScrolling { get; }

    /// <summary>
    /// Gets the total count of pages for paged scrolling.
    /// </summary>
    protected abstract int PagedScrollingTotalPages { get; }

    /// <summary>
    /// Forwards to the corner pad, which exists from construction on, so this property works before
    /// any scroll bar is created.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color PadBackColor
    {
      get => this._pad.BackColor;
      set => this._pad.BackColor = value;
    }

    private const double DampFactor = 0.5;
    /// <summary>
    /// Signed offset drawn beyond an edge while overscrolled. It is negative before the start as
    /// set by SetScrollPositionCanOverscroll, and 0 when at rest.
    /// </summary>
    private int _scrollPositionVForOverscroll;
    /// <summary>
    /// Largest vertical bar value for the real content, recorded as Maximum minus LargeChange at
    /// the last recalculation; overscroll enlarges Maximum and bouncing shrinks it back to this
    /// value plus LargeChange.
    /// </summary>
    private int _originMaxVScroll;
    private int _scrollPositionHForOverscroll;
    private int _originMaxHScroll;
    /// <summary>
    /// Created on first use through the TimerVerticalBouncing and TimerHorizontalBouncing
    /// properties, so these stay null until a bounce is requested.
    /// </summary>
    private Timer _timerVerticalBouncing;
    private Timer _timerHorizontalBouncing;
    /// <summary>
    /// Distance moved per bounce tick; Bouncing applies the same amount as a literal 5.
    /// </summary>
    private const int BouncingStep = 5;
    private bool _disableAction;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Rectangle? SnapshotRectangle { get; set; }

    /// <summary>
    /// Dashed pen in the selection frame colour, shared by every snapshot frame this control draws.
    /// </summary>
    private readonly Pen _bordersPen = new Pen(HighlightView.SelectionFrameColor, 1.5f)
    {
      DashStyle = DashStyle.Dash
    };

    /// <summary>
    /// When false, RecalcScrollBars hides existing bars instead of laying them out, and newly
    /// inserted bars start hidden.
    /// </summary>
    private bool _scrollsVisible = true;

    /// <summary>
    /// Initializes a new instance of the ScrollableView class.
    /// </summary>
    protected ScrollableView()
    {
      this.SetStyle(ControlStyles.UserMouse, true);
      // The control paints everything itself inside WM_PAINT, and double buffering renders off
      // screen first, so frequent Invalidate calls while scrolling do not flicker.
      this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
      this.SetStyle(ControlStyles.DoubleBuffer, true);
      // The pad starts hidden and only appears once both bars exist.
      this._pad = (Control) new Panel()
      {
        BackColor = SystemColors.Control,
        Cursor = Cursors.Default,
        Visible = false
      };
      if (this.Controls == null)
        return;
      this.Controls.Add(this._pad);
    }

    /// <summary>
    /// Releases the unmanaged resources and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">Value <b>true</b> for dispose managed resources.</param>
    protected override void Dispose(bool disposing)
    {
      // The bars and the pad are released only on an explicit dispose; a finalizer call stops
      // after the base.
      base.Dispose(disposing);
      if (!disposing)
        return;
      if (this._hscroll != null)
        this._hscroll.Dispose();
      if (this._vscroll != null)
        this._vscroll.Dispose();
      if (this._pad == null)
        return;
      this._pad.Dispose();
    }

    /// <summary>
    /// Invalidate control and raise <see cref="E:GrapeCity.ActiveReports.Viewer.Win.Controls.ScrollableView.Scroll"></see> event.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Event arguments.</param>
    private void OnVerticalScrollValueChanged(object sender, EventArgs e)
    {
      // Listeners are told first and the repaint is queued afterwards, so both see the new bar
      // value.
      this.OnScrollChanged(System.EventArgs.Empty);
      this.Invalidate();
    }

    /// <summary>
    /// Invalidate control and raise <see cref="E:GrapeCity.ActiveReports.Viewer.Win.Controls.ScrollableView.Scroll"></see> event.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Event arguments.</param>
    private void OnHorizontalScrollValueChanged(object sender, EventArgs e)
    {
      this.OnScrollChanged(System.EventArgs.Empty);
      this.Invalidate();
    }

    /// <summary>
    /// Raises the <see cref="E:GrapeCity.ActiveReports.Viewer.Win.Controls.ScrollableView.Scroll"></see> event.
    /// </summary>
    /// <param name="args">The <see cref="T:System.EventArgs">EventArgs</see> that contains the event data.</param>
    protected virtual void OnScrollChanged(EventArgs args)
    {
      // Returns quietly when nobody subscribed.
      if (this._scrollHandler == null)
        return;
      this._scrollHandler((object) this, args);
    }

    /// <summary>
    /// Overrides <see cref="E:System.Windows.Forms.Control.SizeChanged"></see>.
    /// </summary>
    /// <param name="e">The <see cref="T:System.EventArgs">EventArgs</see> that contains the event data.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // A new size can make a bar necessary or unnecessary, so the bars are rebuilt on every size
      // change.
      this.RecalcScrollBars();
    }

    /// <summary>
    /// Gets or sets the cursor that is displayed when the mouse pointer is over the control.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override Cursor Cursor
    {
      get => base.Cursor;
      set
      {
        // The bars keep the default arrow, so a special cursor set on the view does not show over
        // them.
        base.Cursor = value;
        if (this._hscroll != null)
          this._hscroll.Cursor = Cursors.Default;
        if (this._vscroll == null)
          return;
        this._vscroll.Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// Occurs when the user scrolls through the control.
    /// </summary>
    public event EventHandler Scroll
    {
      // Synchronized locks the instance while the delegate is combined, so concurrent
      // subscriptions are not lost.
      [MethodImpl(MethodImplOptions.Synchronized)] add => this._scrollHandler += value;
      [MethodImpl(MethodImplOptions.Synchronized)] remove => this._scrollHandler -= value;
    }

    /// <summary>
    /// Gets or sets position of container scroll.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Point ScrollPosition
    {
      // Values are negated bar values, so a vertical bar value of 120 reads as Y = -120, the
      // offset applied to the content.
      get
      {
        int x = this.GetScrollPosition(ScrollableView.ScrollBarDirection.Horizontal);
        int y = this.GetScrollPosition(ScrollableView.ScrollBarDirection.Vertical);
        return new Point(x, y);
      }
      set
      {
        // Horizontal is applied before vertical; each call may raise Scroll and repaint on its
        // own.
        this.SetScrollPosition(ScrollableView.ScrollBarDirection.Horizontal, value.X);
        this.SetScrollPosition(ScrollableView.ScrollBarDirection.Vertical, value.Y);
      }
    }

    /// <summary>
    /// Overscroll takes effect only while IsActive is also true.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal bool CanOverscroll { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal bool IsVOverscrolled { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal bool IsHOverscrolled { get; set; }

    /// <summary>
    /// Value as a square root.
    /// Square root operation will move the value over the edge and compensate the overscroll effect.
    /// </summary>
    /// <param name="value">Value.</param>
    /// <returns>Square root of the absolute value.</returns>
    private static int DampPosition(int value) => (int) Math.Pow((double) Math.Abs(value), 0.5);

    /// <summary>
    /// Converts a content offset, normally zero or negative, into a bar value. With overscroll off,
    /// the value is clamped; in paged mode the limit is Maximum itself, because the value is a page
    /// index. Without a bar but with overscroll active, the whole request becomes a damped offset.
    /// For example, a value of -100 gives distance 100 and a stored offset of 10.
    /// </summary>
    private void SetScrollPosition(ScrollableView.ScrollBarDirection scrollbarDirection, int value)
    {
      ScrollBar scrollBar = (ScrollBar) (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical ? (ScrollBar) this._vscroll : (ScrollBar) this._hscroll);
      if (scrollBar != null)
      {
        if (this.CanOverscroll && this.IsActive)
        {
          this.SetScrollPositionCanOverscroll(value, scrollbarDirection);
        }
        else
        {
          int maxValue = this.IsPagedScrolling ? scrollBar.Maximum : Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange);
          // Clamps the negated value to the range [0, maxValue]. For example, with maxValue = 600, -700
          // becomes 600 and 50 becomes 0.
          value = Math.Max(0, Math.Min(-value, maxValue));
          // In right-to-left layout the value is measured from the far end: with maxValue 600, a
          // request of -100 clamps to 100 and the bar is set to 500.
          if (scrollbarDirection == ScrollableView.ScrollBarDirection.Horizontal && this.RightToLeft == RightToLeft.Yes)
            value = maxValue - value;
          // Setting Value raises ValueChanged only when it changes; this in turn raises Scroll and
          // queues a repaint.
          scrollBar.Value = value;
        }
      }
      else
      {
        // With no bar in this direction, the request is ignored unless overscroll is active.
        if (!this.CanOverscroll || !this.IsActive)
          return;
        int distance = -value;
        int position = ScrollableView.DampPosition(distance);
        this.SetScrollPositionForOverscroll(scrollbarDirection, distance > 0 ? position : -position);
        this.SetOverscrolled(scrollbarDirection);
        this.Refresh();
      }
    }

    /// <summary>
    /// Inverse of SetScrollPosition. It returns the negated bar value, except while the stored
    /// offset is negative. Then the bar sits at 0 and the positive distance is returned instead, so
    /// an offset of -8 reads as 8 and the content is drawn shifted past its start.
    /// </summary>
    private int GetScrollPosition(ScrollableView.ScrollBarDirection scrollbarDirection)
    {
      int position = 0;
      ScrollBar scrollBar = (ScrollBar) (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical ? (ScrollBar) this._vscroll : (ScrollBar) this._hscroll);
      int overscrollOffset = this.GetScrollPositionForOverscroll(scrollbarDirection);
      if (scrollBar != null)
      {
        if (overscrollOffset < 0)
          position = -overscrollOffset;
        else
          position = -scrollBar.Value;
      }
      else if (this.CanOverscroll)
        position = -overscrollOffset;
      // Right-to-left mirrors the setter and replaces any overscroll result: with maxValue 600 and
      // Value 500, the position is -100.
      if (scrollbarDirection == ScrollableView.ScrollBarDirection.Horizontal && this.RightToLeft == RightToLeft.Yes && scrollBar != null)
      {
        int maxValue = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange);
        position = scrollBar.Value - maxValue;
      }
      return position;
    }

    /// <summary>
    /// This setter and the direction-keyed helpers after it pick the vertical or horizontal field,
    /// so the overscroll and bounce logic is written once for both axes.
    /// </summary>
    private void SetOriginMaxScroll(ScrollableView.ScrollBarDirection scrollbarDirection, int maxScroll)
    {
      if (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical)
        this._originMaxVScroll = maxScroll;
      else
        this._originMaxHScroll = maxScroll;
    }

    private void SetOverscrolled(ScrollableView.ScrollBarDirection scrollbarDirection)
    {
      if (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical)
        this.IsVOverscrolled = true;
      else
        this.IsHOverscrolled = true;
    }

    private int GetOriginMaxScroll(ScrollableView.ScrollBarDirection scrollbarDirection) => scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical ? this._originMaxVScroll : this._originMaxHScroll;

    private int GetScrollPositionForOverscroll(ScrollableView.ScrollBarDirection scrollbarDirection) => scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical ? this._scrollPositionVForOverscroll : this._scrollPositionHForOverscroll;

    private void SetScrollPositionForOverscroll(ScrollableView.ScrollBarDirection scrollbarDirection, int scrollPosition)
    {
      if (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical)
        this._scrollPositionVForOverscroll = scrollPosition;
      else
        this._scrollPositionHForOverscroll = scrollPosition;
    }

    private bool IsOverscrolled(ScrollableView.ScrollBarDirection scrollbarDirection) => scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical ? this.IsVOverscrolled : this.IsHOverscrolled;

    private void ResetOverscrolled(ScrollableView.ScrollBarDirection scrollbarDirection)
    {
      if (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical)
        this.IsVOverscrolled = false;
      else
        this.IsHOverscrolled = false;
    }

    /// <summary>
    /// Overscroll-aware setter, called only when the bar exists. Past the end, Maximum grows so the
    /// bar can go beyond its normal limit, and the excess over the recorded maximum is damped. For
    /// example, with a recorded maximum of 600, a LargeChange of 400 and a request of -700, the
    /// excess of 100 damps to 10, Maximum becomes 1010 and Value becomes 610.
    /// </summary>
    private void SetScrollPositionCanOverscroll(int value, ScrollableView.ScrollBarDirection scrollbarDirection)
    {
      ScrollBar scrollBar = (ScrollBar) (scrollbarDirection == ScrollableView.ScrollBarDirection.Vertical ? (ScrollBar) this._vscroll : (ScrollBar) this._hscroll);
      int maxValue = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange);
      // Mirrors right-to-left input into the left-to-right form: with maxValue 600, a value of
      // -100 becomes -500, so newValue is 500.
      if (scrollbarDirection == ScrollableView.ScrollBarDirection.Horizontal && this.RightToLeft == RightToLeft.Yes)
        value = -(maxValue + value);
      int newValue = -value;
      // maxValue comes from the current Maximum, which may already be enlarged by an earlier
      // overscroll. The damping below is measured from the origin max instead.
      if (newValue > maxValue)
      {
        // The flag lets a later in-range request, or the bounce timer, know that Maximum and the
        // offset must be restored.
        if (!this.IsOverscrolled(scrollbarDirection))
          this.SetOverscrolled(scrollbarDirection);
        int originMaxScroll = this.GetOriginMaxScroll(scrollbarDirection);
        int damped = 0;
        if (newValue > originMaxScroll)
          damped = ScrollableView.DampPosition(newValue - originMaxScroll);
        scrollBar.Maximum = damped + originMaxScroll + scrollBar.LargeChange;
        newValue = originMaxScroll + damped;
      }
      else if (newValue < 0)
      {
        if (!this.IsOverscrolled(scrollbarDirection))
          this.SetOverscrolled(scrollbarDirection);
        // Example: a request of 64 before the start gives newValue = -64, which damps to 8. The offset
        // is stored as -8 while the scroll bar value stays at 0.
        int damped = ScrollableView.DampPosition(newValue);
        scrollBar.Maximum = damped + this.GetOriginMaxScroll(scrollbarDirection) + scrollBar.LargeChange;
        this.SetScrollPositionForOverscroll(scrollbarDirection, -damped);
        newValue = 0;
        this.Refresh();
      }
      else
      {
        // Back inside the normal range: Maximum returns to the recorded size and the offset and
        // flag are cleared, ending any overscroll left from before.
        if (this.IsOverscrolled(scrollbarDirection))
        {
          scrollBar.Maximum = this.GetOriginMaxScroll(scrollbarDirection) + scrollBar.LargeChange;
          this.SetScrollPositionForOverscroll(scrollbarDirection, 0);
          this.ResetOverscrolled(scrollbarDirection);
        }
      }
      // In the before-start case the bar stays at 0, and the stored offset alone carries the
      // visual shift.
      scrollBar.Value = newValue;
    }

    /// <summary>
    /// Reset property state after overscrolling.
    /// </summary>
    public void ResetOverscrollCalc()
    {
      // Recalculating rebuilds Maximum from the content size, which drops any overscroll
      // enlargement; this happens only when a flag shows that one may exist.
      if (this.IsHOverscrolled || this.IsVOverscrolled)
        this.RecalcScrollBars();
      this.SetScrollPositionForOverscroll(ScrollableView.ScrollBarDirection.Vertical, 0);
      this.SetScrollPositionForOverscroll(ScrollableView.ScrollBarDirection.Horizontal, 0);
      this.ResetOverscrolled(ScrollableView.ScrollBarDirection.Vertical);
      this.ResetOverscrolled(ScrollableView.ScrollBarDirection.Horizontal);
    }

    /// <summary>
    /// Created with a 1 ms interval; a Windows Forms timer ticks on the UI thread, so the handlers
    /// can change the bars directly, and the real rate is limited by the system timer resolution.
    /// </summary>
    private Timer TimerVerticalBouncing
    {
      get
      {
        if (this._timerVerticalBouncing == null)
        {
          this._timerVerticalBouncing = new Timer()
          {
            Interval = 1
          };
          this._timerVerticalBouncing.Tick += new EventHandler(this.TimerVerticalBouncing_Tick);
        }
        return this._timerVerticalBouncing;
      }
    }

    private Timer TimerHorizontalBouncing
    {
      get
      {
        if (this._timerHorizontalBouncing == null)
        {
          this._timerHorizontalBouncing = new Timer()
          {
            Interval = 1
          };
          this._timerHorizontalBouncing.Tick += new EventHandler(this.TimerHorizontalBouncing_Tick);
        }
        return this._timerHorizontalBouncing;
      }
    }

    /// <summary>
    /// False before the first bounce, because the timer has not been created yet.
    /// </summary>
    internal bool HorizontalBouncingTimerEnabled => this._timerHorizontalBouncing != null && this._timerHorizontalBouncing.Enabled;

    internal bool VerticalBouncingTimerEnabled => this._timerVerticalBouncing != null && this._timerVerticalBouncing.Enabled;

    /// <summary>
    /// Null while no horizontal bar is shown; the same holds for VScrollbar.
    /// </summary>
    internal ScrollBar HScrollbar => (ScrollBar) this._hscroll;

    internal ScrollBar VScrollbar => (ScrollBar) this._vscroll;

    /// <summary>Execute vertical bouncing.</summary>
    internal void VerticalBouncing()
    {
      // Stopping and starting again restarts the tick countdown, so repeated requests do not
      // stack.
      if (this.TimerVerticalBouncing.Enabled)
        this.TimerVerticalBouncing.Stop();
      this.TimerVerticalBouncing.Start();
    }

    /// <summary>Execute horizontal bouncing.</summary>
    internal void HorizontalBouncing()
    {
      if (this.TimerHorizontalBouncing.Enabled)
        this.TimerHorizontalBouncing.Stop();
      this.TimerHorizontalBouncing.Start();
    }

    private void TimerVerticalBouncing_Tick(object sender, EventArgs e)
    {
      // The timer stops itself once the flag is cleared, whether by Bouncing reaching rest, by an
      // in-range scroll or by ResetOverscrollCalc.
      if (!this.IsVOverscrolled)
        this._timerVerticalBouncing.Stop();
      else
        this.Bouncing(ScrollableView.ScrollBarDirection.Vertical);
    }

    private void TimerHorizontalBouncing_Tick(object sender, EventArgs e)
    {
      if (!this.IsHOverscrolled)
        this._timerHorizontalBouncing.Stop();
      else
        this.Bouncing(ScrollableView.ScrollBarDirection.Horizontal);
    }

    /// <summary>
    /// Moves one step toward rest. With a stored offset, it moves the offset 5 toward 0 and lowers
    /// Maximum by 5; once the offset is within 5 it snaps to 0, restores Maximum and clears the
    /// flag. For example, -8 steps to -3 and then snaps to 0. Without an offset, the overscroll
    /// lives in the enlarged Maximum and is drained from there.
    /// </summary>
    private void Bouncing(ScrollableView.ScrollBarDirection scrollBarDirection)
    {
      int positionForOverscroll = this.GetScrollPositionForOverscroll(scrollBarDirection);
      int originMaxScroll = this.GetOriginMaxScroll(scrollBarDirection);
      ScrollBar scrollBar = (ScrollBar) (scrollBarDirection == ScrollableView.ScrollBarDirection.Vertical ? (ScrollBar) this._vscroll : (ScrollBar) this._hscroll);
      if (positionForOverscroll != 0)
      {
        if (Math.Abs(positionForOverscroll) <= 5)
        {
          this.SetScrollPositionForOverscroll(scrollBarDirection, 0);
          if (scrollBar != null)
            scrollBar.Maximum = originMaxScroll + scrollBar.LargeChange;
          this.ResetOverscrolled(scrollBarDirection);
        }
        else
        {
          int step = positionForOverscroll > 0 ? -5 : 5;
          int position = positionForOverscroll + step;
          this.SetScrollPositionForOverscroll(scrollBarDirection, position);
          if (scrollBar != null)
            scrollBar.Maximum -= 5;
        }
        this.Refresh();
      }
      else
      {
        if (scrollBar == null)
          return;
        // Example: with a recorded maximum of 600, a LargeChange of 400 and a Maximum of 1010, the
        // excess of 10 first drops Maximum to 1005 and Value to 605. The next tick sees an excess
        // of 5, sets Maximum to 1000 and Value to 600, and clears the flag.
        if (Math.Abs(scrollBar.Maximum - originMaxScroll - scrollBar.LargeChange) <= 5)
        {
          scrollBar.Maximum = originMaxScroll + scrollBar.LargeChange;
          scrollBar.Value = originMaxScroll;
          this.ResetOverscrolled(scrollBarDirection);
        }
        else
        {
          scrollBar.Maximum -= 5;
          // Keeps the view pinned to the end while the excess drains, so the content slides back
          // instead of jumping.
          scrollBar.Value = scrollBar.Maximum - scrollBar.LargeChange;
        }
      }
    }

    /// <summary>
    /// Gets the display rectangle. This rectangle represents the portion
    /// of the container that is currently visible to the user. If no
    /// scrolling is taking place, then this is equal to ClientRectangle.
    /// </summary>
    /// <returns>A Rectangle </returns>
    public override Rectangle DisplayRectangle
    {
      // Removes the area taken by visible bars; in right-to-left layout the vertical bar sits on
      // the left, so the origin also moves right by its width.
      get
      {
        Rectangle displayRectangle = base.DisplayRectangle;
        if (this._vscroll != null)
        {
          displayRectangle.Width -= this._vscroll.Width;
          if (this.RightToLeft == RightToLeft.Yes)
            displayRectangle.X += this._vscroll.Width;
        }
        if (this._hscroll != null)
          displayRectangle.Height -= this._hscroll.Height;
        return displayRectangle;
      }
    }

    /// <summary>
    /// Sets the resetting effect inertia for cases, when animation should not be applied afterward.
    /// Resets when animation has stopping.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal bool DisableActionOnInertiaStopping
    {
      get => this._disableAction;
      set => this._disableAction = value;
    }

    /// <summary>
    /// Virtual so that subclasses can replace the native touch check.
    /// </summary>
    internal virtual bool IsMouseEventFromTouch => NativeMethods.IsMouseEventFromTouch;

    /// <summary>Horizontal scroll bar visibility.</summary>
    public bool IsHorizontalScrollVisible => this._hscroll != null;

    /// <summary>Vertical scroll bar visibility.</summary>
    public bool IsVerticalScrollVisible => this._vscroll != null;

    /// <summary>Visiblity of scroll bars. Default value is true.</summary>
    protected bool ScrollsVisible
    {
      // True only when the flag is set and both bars currently exist.
      get => this._scrollsVisible && this.IsHorizontalScrollVisible && this.IsVerticalScrollVisible;
      set
      {
        // Applying the change immediately hides or shows the bars through a full recalculation.
        this._scrollsVisible = value;
        this.RecalcScrollBars();
      }
    }

    /// <summary>
    /// Page size per axis, taken from each bar's LargeChange and 0 for a missing bar; in paged
    /// vertical mode the height is 1.
    /// </summary>
    protected Size ScrollingChange
    {
      get
      {
        int width = this.IsHorizontalScrollVisible ? this._hscroll.LargeChange : 0;
        int height = this.IsVerticalScrollVisible ? this._vscroll.LargeChange : 0;
        return new Size(width, height);
      }
    }

    /// <summary>
    /// Recalculates scroll bars parameters.
    /// </summary>
    protected void RecalcScrollBars()
    {
      // Hidden mode keeps the bar objects but hides them, and InvalidateInternal then hides the
      // pad because the bars are not both present.
      if (!this._scrollsVisible)
      {
        if (this._hscroll != null && this._hscroll.Visible)
          this._hscroll.Visible = false;
        if (this._vscroll != null && this._vscroll.Visible)
          this._vscroll.Visible = false;
        this.InvalidateInternal();
      }
      else
      {
        // Two passes are needed because one bar shrinks the space left for the other. For example,
        // with a client of 500 by 500 and content of 495 by 800, the first pass adds only the
        // vertical bar. The remaining width, 500 minus the bar width, is then below 495, so the
        // second pass adds the horizontal bar too.
        Size size1 = base.DisplayRectangle.Size;
        if (size1.Height < this.ScrollableArea.Height)
          this.InsertVScrollBar();
        else if (this._vscroll != null)
        {
          // The field is cleared and the handlers are unhooked before removal, so later code
          // treats the bar as absent and its events no longer reach this view.
          ScrollableView.VScrollBarEx vscroll = this._vscroll;
          this._vscroll = (ScrollableView.VScrollBarEx) null;
          ((ScrollBar) vscroll).ValueChanged -= new EventHandler(this.OnVerticalScrollValueChanged);
          vscroll.LeftMouseClicked -= new EventHandler(this.OnScrollLeftMouseClicked);
          this.Controls.Remove((Control) vscroll);
          vscroll.Dispose();
        }
        if (size1.Width < this.ScrollableArea.Width)
          this.InsertHScrollBar();
        else if (this._hscroll != null)
        {
          ScrollableView.HScrollBarEx hscroll = this._hscroll;
          this._hscroll = (ScrollableView.HScrollBarEx) null;
          ((ScrollBar) hscroll).ValueChanged -= new EventHandler(this.OnHorizontalScrollValueChanged);
          hscroll.LeftMouseClicked -= new EventHandler(this.OnScrollLeftMouseClicked);
          this.Controls.Remove((Control) hscroll);
          hscroll.Dispose();
        }
        // This pass measures with the bars the first pass kept, and it only ever adds bars.
        Size size2 = this.DisplayRectangle.Size;
        if (size2.Height < this.ScrollableArea.Height)
          this.InsertVScrollBar();
        if (size2.Width < this.ScrollableArea.Width)
          this.InsertHScrollBar();
        if (this._vscroll != null && !this._vscroll.Visible)
          this._vscroll.Visible = true;
        if (this._hscroll != null && !this._hscroll.Visible)
          this._hscroll.Visible = true;
        this.RecalcVScrollBar();
        this.RecalcHScrollBar();
        // Scroll is raised even when no value changed, so listeners re-read positions after every
        // layout change.
        this.OnScrollChanged(System.EventArgs.Empty);
        this.InvalidateInternal();
      }
    }

    /// <summary>
    /// Before the window handle exists, BeginInvoke cannot be used, so only Invalidate runs.
    /// </summary>
    private void InvalidateInternal()
    {
      if (!this.IsHandleCreated)
      {
        this.Invalidate();
      }
      else
      {
        if (this.IsHorizontalScrollVisible && this.IsVerticalScrollVisible && this.Visible)
        {
          // The pad covers the corner square at the vertical bar's left edge and the horizontal
          // bar's top, which also fits the right-to-left layout.
          this._pad.Size = new Size(this._vscroll.Width, this._hscroll.Height);
          this._pad.Location = new Point(this._vscroll.Left, this._hscroll.Top);
          // Deferred with BeginInvoke so that the pad is brought to the front after the bars,
          // which call BringToFront during their own recalculation.
          this.BeginInvoke((Delegate) new MethodInvoker(() =>
          {
            this._pad.BringToFront();
            this._pad.Visible = true;
          }));
        }
        else
          this.BeginInvoke((Delegate) new MethodInvoker(() => this._pad.Visible = false));
        this.Invalidate();
      }
    }

    /// <summary>
    /// Lays the bar along the bottom edge, to the right of the vertical bar in right-to-left
    /// layout. Maximum is the content width and LargeChange is the visible width, at least 5, so
    /// the largest value is their difference. For example, content 1000 wide in a 400-wide bar
    /// gives values 0 to 600, with a SmallChange of 80.
    /// </summary>
    private void RecalcHScrollBar()
    {
      if (this._hscroll == null)
        return;
      int x = 0;
      int width = this.ClientRectangle.Width;
      if (this._vscroll != null)
      {
        if (this.RightToLeft == RightToLeft.Yes)
          x += this._vscroll.Width;
        width -= this._vscroll.Width;
      }
      int y = this.ClientRectangle.Height - this._hscroll.Height;
      this._hscroll.Location = new Point(x, y);
      this._hscroll.Width = width;
      this._hscroll.Minimum = 0;
      this._hscroll.Maximum = Math.Max(0, this.ScrollableArea.Width);
      this._hscroll.LargeChange = Math.Max(5, width);
      this._hscroll.SmallChange = this._hscroll.LargeChange / 5;
      int maxValue = Math.Max(0, this._hscroll.Maximum - this._hscroll.LargeChange);
      // After a shrink or resize, an out-of-range value is pulled back so the content is not left
      // scrolled beyond its end.
      if (this._hscroll.Value > maxValue)
        this._hscroll.Value = maxValue;
      // Recording here, together with the fresh Maximum above, discards any overscroll enlargement
      // from before.
      this.SetOriginMaxScroll(ScrollableView.ScrollBarDirection.Horizontal, maxValue);
      this._hscroll.BringToFront();
    }

    /// <summary>
    /// Lays the bar along the right edge, or the left in right-to-left layout, leaving room for the
    /// horizontal bar. Pixel mode works like RecalcHScrollBar. In paged mode the value is a page
    /// index: with 10 pages, Maximum is 9 and LargeChange is 1, so values run from 0 to 9, while
    /// the recorded maximum is 8.
    /// </summary>
    private void RecalcVScrollBar()
    {
      if (this._vscroll == null)
        return;
      int height = this.ClientRectangle.Height;
      if (this._hscroll != null)
        height -= this._hscroll.Height;
      int x = this.ClientRectangle.Width - this._vscroll.Width;
      if (this.RightToLeft == RightToLeft.Yes)
        x = 0;
      this._vscroll.Location = new Point(x, 0);
      this._vscroll.Height = height;
      this._vscroll.Minimum = 0;
      if (!this.IsPagedScrolling)
      {
        this._vscroll.Maximum = Math.Max(0, this.ScrollableArea.Height);
        this._vscroll.LargeChange = Math.Max(5, height);
        this._vscroll.SmallChange = this._vscroll.LargeChange / 5;
      }
      else
      {
        this._vscroll.Maximum = Math.Max(this.PagedScrollingTotalPages - 1, 0);
        this._vscroll.LargeChange = 1;
        this._vscroll.SmallChange = 1;
      }
      int maxValue = Math.Max(0, this._vscroll.Maximum - this._vscroll.LargeChange);
      // Paged values may reach Maximum itself, because each value is a page rather than a scroll
      // offset.
      int limit = this.IsPagedScrolling ? this._vscroll.Maximum : maxValue;
      if (this._vscroll.Value > limit)
        this._vscroll.Value = limit;
      this.SetOriginMaxScroll(ScrollableView.ScrollBarDirection.Vertical, maxValue);
      this._vscroll.BringToFront();
    }

    /// <summary>
    /// Does nothing when the bar already exists. Location and range are set later by
    /// RecalcHScrollBar. TabStop off keeps keyboard focus from landing on the bar.
    /// </summary>
    private void InsertHScrollBar()
    {
      if (this._hscroll != null)
        return;
      this._hscroll = new ScrollableView.HScrollBarEx()
      {
        TabStop = false
      };
      ((ScrollBar) this._hscroll).ValueChanged += new EventHandler(this.OnHorizontalScrollValueChanged);
      this._hscroll.LeftMouseClicked += new EventHandler(this.OnScrollLeftMouseClicked);
      this._hscroll.Visible = this._scrollsVisible;
      this._hscroll.AccessibleName = "HorizontalScroll";
      this.Controls.Add((Control) this._hscroll);
    }

    /// <summary>
    /// Same as InsertHScrollBar for the vertical bar; its layout and range come from
    /// RecalcVScrollBar.
    /// </summary>
    private void InsertVScrollBar()
    {
      if (this._vscroll != null)
        return;
      this._vscroll = new ScrollableView.VScrollBarEx()
      {
        TabStop = false
      };
      ((ScrollBar) this._vscroll).ValueChanged += new EventHandler(this.OnVerticalScrollValueChanged);
      this._vscroll.LeftMouseClicked += new EventHandler(this.OnScrollLeftMouseClicked);
      this._vscroll.Visible = this._scrollsVisible;
      this._vscroll.AccessibleName = "VerticalScroll";
      this.Controls.Add((Control) this._vscroll);
    }

    /// <summary>
    /// A press on a bar counts as a click on the view and moves focus to it, because the bars
    /// themselves are not tab stops.
    /// </summary>
    protected virtual void OnScrollLeftMouseClicked(object sender, EventArgs e)
    {
      this.OnClick(System.EventArgs.Empty);
      this.Focus();
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      // ScrollableTools turns the wheel delta into a line count; base.OnMouseWheel runs afterwards
      // so MouseWheel subscribers still get the event.
      int numberOfLinesToMove = ScrollableTools.CalculateNumberLineToMove(e.Delta);
      this.MoveScroll(numberOfLinesToMove, e.Delta);
      base.OnMouseWheel(e);
    }

    /// <summary>
    /// Handles vertical scrolling for paged view.
    /// </summary>
    protected void MoveScroll(int numberOfLinesToMove, int delta)
    {
      if (numberOfLinesToMove == 0)
        return;
      // Paged mode moves exactly one page per call, whatever the line count. For example, a
      // negative count lowers Y from -3 to -4, which the setter negates into page index 4.
      if (this.IsPagedScrolling)
      {
        Point scrollPosition = this.ScrollPosition;
        if (numberOfLinesToMove < 0)
          --scrollPosition.Y;
        else if (numberOfLinesToMove > 0)
          ++scrollPosition.Y;
        this.ScrollPosition = scrollPosition;
      }
      else
        this.SetScrollPosition(this.ScrollPosition, delta);
    }

    /// <summary>
    /// The current modifier keys choose the axis; ScrollableTools computes the new coordinate from
    /// the delta and the control font, and the other axis is kept.
    /// </summary>
    private void SetScrollPosition(Point sourcePoint, int delta)
    {
      if (ScrollableTools.IsHorizontalScrollableByKeys(Control.ModifierKeys))
      {
        int newCoordinate = ScrollableTools.CalculateScrollCoordinate(sourcePoint.X, delta, this.Font);
        this.ScrollPosition = new Point(newCoordinate, sourcePoint.Y);
      }
      else
      {
        int newCoordinate = ScrollableTools.CalculateScrollCoordinate(sourcePoint.Y, delta, this.Font);
        this.ScrollPosition = new Point(sourcePoint.X, newCoordinate);
      }
    }

    /// <summary>
    /// Drawn in the coordinate space of the supplied Graphics; a subclass calls this from its paint
    /// code.
    /// </summary>
    protected void UpdateSnapshotRectangle(Graphics g)
    {
      if (!this.SnapshotRectangle.HasValue)
        return;
      g.DrawRectangle(this._bordersPen, this.SnapshotRectangle.Value);
    }

    /// <summary>
    /// Defines direction of scrollbar.
    /// </summary>
    private enum ScrollBarDirection
    {
      /// <summary>
      /// Defines horizontal direction.
      /// </summary>
      Horizontal,
      /// <summary>
      /// Defines vertical direction.
      /// </summary>
      Vertical,
    }

    /// <summary>
    /// Class to intercept left mouse click on vscroll bar
    /// </summary>
    private sealed class VScrollBarEx : VScrollBar
    {
      /// <summary>
      /// Occurs when left mouse button is clicked.
      /// </summary>
      private EventHandler _leftMouseClicked;

      /// <summary>
      /// Occurs when left mouse button is clicked.
      /// </summary>
      public event EventHandler LeftMouseClicked
      {
        [MethodImpl(MethodImplOptions.Synchronized)] add => this._leftMouseClicked += value;
        [MethodImpl(MethodImplOptions.Synchronized)] remove => this._leftMouseClicked -= value;
      }

      protected override void WndProc(ref Message m)
      {
        // For the two message codes tested, the handler runs before the bar's own handling of the
        // message, so the view reacts first.
        if (m.Msg == 513 || m.Msg == 516)
        {
          // The local copy keeps the delegate stable if a handler is removed between the null
          // check and the call.
          EventHandler handler = this._leftMouseClicked;
          if (handler != null)
            handler((object) this, System.EventArgs.Empty);
        }
        base.WndProc(ref m);
      }

      /// <summary>
      /// Disable hwnd touch info for touch emulation.
      /// This configuration disables panning scroll bar by touch emulation.
      /// </summary>
      /// <param name="e">The <see cref="T:EventArgs" /> that contains the event data.</param>
      protected override void OnHandleCreated(System.EventArgs e)
      {
        // Touch panning is blocked on this bar's handle, where gestures are supported, so a touch
        // drag over the bar does not pan it.
        if (NativeMethods.IsGestureSupported)
          NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, this.Handle);
        base.OnHandleCreated(e);
      }
    }

    /// <summary>
    /// Class to intercept left mouse click on hscroll bar
    /// </summary>
    private sealed class HScrollBarEx : HScrollBar
    {
      /// <summary>
      /// Occurs when mouse button is clicked.
      /// </summary>
      private EventHandler _leftMouseClicked;

      /// <summary>
      /// Occurs when mouse button is clicked.
      /// </summary>
      public event EventHandler LeftMouseClicked
      {
        [MethodImpl(MethodImplOptions.Synchronized)] add => this._leftMouseClicked += value;
        [MethodImpl(MethodImplOptions.Synchronized)] remove => this._leftMouseClicked -= value;
      }

      protected override void WndProc(ref Message m)
      {
        // Same interception as in VScrollBarEx, for the horizontal bar.
        if (m.Msg == 513 || m.Msg == 516)
        {
          EventHandler handler = this._leftMouseClicked;
          if (handler != null)
            handler((object) this, System.EventArgs.Empty);
        }
        base.WndProc(ref m);
      }

      /// <summary>
      /// Disable hwnd touch info for touch emulation.
      /// This configuration disables panning scroll bar by touch emulation.
      /// </summary>
      /// <param name="e">The <see cref="T:EventArgs" /> that contains the event data.</param>
      protected override void OnHandleCreated(System.EventArgs e)
      {
        // Same touch configuration as in VScrollBarEx, applied to the horizontal bar's handle.
        if (NativeMethods.IsGestureSupported)
          NativeMethods.SetHWndTouchInfo(NativeMethods.GestureConfigBlockPan, this.Handle);
        base.OnHandleCreated(e);
      }
    }
  }
}
