/*
 * Draws a thin, self-hiding thumb that scrolls a ScrollableControl vertically by dragging or by
 * the mouse wheel. SetScrolledControl must be called first: it hooks mouse enter, leave and
 * visibility on the control and all its descendants, and computes the content height held in
 * _moMaximum. Entering any hooked control shows the thumb, and leaving starts a 200 ms timer that
 * collapses the width to zero unless another enter cancels it. The thumb position and the scroll
 * offset are mapped into each other in proportion to Height and _moMaximum.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using ScrollBarHost = GrapeCity.ActiveReports.Design.Win.Internal.WheelRedirectFilter;
    /// <summary>
    /// Design time scrollbar
    ///  Work logic:
    /// 1. Set the scrollablecontrol (for example a canvas)
    /// 2. Set the property Height and Location by parent logic
    /// 3. Keep the other things
    /// 4. Handle color for the Thumb
    ///
    /// Not-handled things:
    /// 1. Scroll logic used only with thumb and mouse wheel
    /// </summary>
    [System.ComponentModel.ToolboxItem( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    internal class VerticalScrollbar : UserControl
    {
        // Fields
        private ScrollableControl _scrolledControl;
        /// <summary>
        /// Content height in pixels from GetScrollableControlHeight; it is the divisor in every
        /// thumb-size and position mapping.
        /// </summary>
        private int _moMaximum = 100;

        /// <summary>
        /// Thumb top in this control's coordinates, kept between 0 and Height minus the thumb
        /// height by dragging and wheel code.
        /// </summary>
        private int _moThumbTop;
        /// <summary>
        /// Distance from the thumb top to the pressed point, so the grabbed spot stays under the
        /// cursor while dragging.
        /// </summary>
        private int _nClickPoint;
        /// <summary>
        /// Set by a press inside the thumb; the first move after it sets _moThumbDragging, and
        /// mouse up clears both.
        /// </summary>
        private bool _moThumbDown;
        private bool _moThumbDragging;
        /// <summary>
        /// While hidden the width is zero, OnPaint draws nothing and wheel input is ignored.
        /// </summary>
        private bool _hidden = true;
        /// <summary>
        /// Delays hiding, so a leave followed quickly by an enter on a neighbouring hooked control
        /// keeps the thumb visible.
        /// </summary>
        private readonly Timer _leavingTimer;

        // Properties
        /// <summary>
        /// Get or set the color of the Thumb
        /// </summary>
        public Color ThumbColor { get; set; } = Color.Red;

        /// <summary>
        /// Get or set the Width of the Thumb
        /// </summary>
        public int ThumbWidth { get; set; } = 6;

        // Constructors
        /// <summary>
        /// Create a new V-scrollbar control
        /// </summary>
        public VerticalScrollbar()
        {
            // Redraw on resize plus double buffering keeps the thumb repaint free of flicker
            // during drags.
            SetStyle( ControlStyles.ResizeRedraw, true );
            SetStyle( ControlStyles.AllPaintingInWmPaint, true );
            SetStyle( ControlStyles.DoubleBuffer, true );
            _leavingTimer = new Timer { Interval = 200 };
            _leavingTimer.Tick += LeavingTimerEventHandler;
            _leavingTimer.Enabled = false;
        }

        // Methods
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                _leavingTimer.Tick -= LeavingTimerEventHandler;
                _leavingTimer.Dispose();
                // Balances the Attach made in SetScrolledControl.
                ScrollBarHost.Detach( this );
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Get the actual height
        /// </summary>
        /// <returns>Get the actual height of the thumb</returns>
        private int GetThumbHeight()
        {
            // Guards the division below.
            if( _moMaximum == 0 )
            {
                return 0;
            }

            // The thumb is as tall as the visible share of the content, for example Height 200 and
            // maximum 800 give 50; the result is then held between 5 and Height.
            int thumbHeight = Height * Height / _moMaximum;
            if( thumbHeight > Height )
            {
                thumbHeight = Height;
            }

            if( thumbHeight < 5 )
            {
                thumbHeight = 5;
            }
            return thumbHeight;
        }

        private int GetScrollableControlHeight()
        {
            var height = 0;
            // Only visible direct children are summed, as if stacked one below another, plus a 5
            // pixel margin; nested children add nothing of their own.
            foreach( Control ctrl in _scrolledControl.Controls )
            {
                if( ctrl.Visible )
                {
                    height += ctrl.Height;
                }
            }
            return height + 5;
        }

        /// <summary>
        /// Set scrolled control for vertical scrolling
        /// </summary>
        /// <param name="scrolledControl">ScrollableControl object</param>
        public void SetScrolledControl( ScrollableControl scrolledControl )
        {
            _scrolledControl = scrolledControl;
            Height = _scrolledControl.Height;
            // The scrolled control and every descendant it has now get the hover and visibility
            // handlers, so hovering anywhere over the content shows the thumb.
            HandleEvents( _scrolledControl );
            // Added or removed children change the content height, so the maximum is recomputed
            // and their handlers are attached or detached.
            _scrolledControl.ControlAdded += ( sender, e ) =>
            {
                HandleEvents( e.Control );
                _moMaximum = GetScrollableControlHeight();
            };
            _scrolledControl.ControlRemoved += ( sender, e ) =>
            {
                UnHandleEvents( e.Control );
                _moMaximum = GetScrollableControlHeight();
            };
            // Resize is what recalculates the thumb position and keeps the scroll offset inside
            // the content.
            _scrolledControl.Resize += Control_Resize;

            MouseDown += OnThumbMouseDown;
            MouseMove += OnThumbMouseMove;
            MouseUp += OnThumbMouseUp;

            _moMaximum = GetScrollableControlHeight();

            MouseWheel += ScrollByMouseWheel;
            // Registers with the wheel filter; Dispose detaches it.
            ScrollBarHost.Attach( this );
        }

        private void HandleEvents( Control c )
        {
            c.MouseEnter += OnMouseEnter;
            c.MouseLeave += OnMouseLeave;
            c.VisibleChanged += Control_VisibleChanged;
            foreach( Control o in c.Controls )
            {
                HandleEvents( o );
            }
        }
        private void UnHandleEvents( Control c )
        {
            c.MouseEnter -= OnMouseEnter;
            c.MouseLeave -= OnMouseLeave;
            c.VisibleChanged -= Control_VisibleChanged;
            foreach( Control o in c.Controls )
            {
                UnHandleEvents( o );
            }
        }

        private void Control_Resize( object sender, EventArgs e )
        {
            // Same size rule as GetThumbHeight but against the scrolled control's height and
            // without the 5 pixel minimum.
            var thumbHeight = _scrolledControl.Height * _scrolledControl.Height / _moMaximum;
            if( thumbHeight > _scrolledControl.Height )
            {
                thumbHeight = _scrolledControl.Height;
            }

            // Content that fits, for example height 200 and maximum 150, hides the bar and scrolls
            // back to the top.
            if( _scrolledControl.Height <= thumbHeight || _moMaximum <= _scrolledControl.Height )
            {
                Width = 0;
                _hidden = true;
                _moThumbTop = 0;
                _scrolledControl.AutoScrollPosition = new Point( _scrolledControl.AutoScrollPosition.X, 0 );
            }
            else
            {
                // AutoScrollPosition reads back negative and is set with a positive value. For
                // example maximum 800, height 300 and Y -600 leave only 200 pixels below, so the
                // thumb (112 high) goes to 188 and the offset to 500.
                if( _moMaximum - Math.Abs( _scrolledControl.AutoScrollPosition.Y ) < _scrolledControl.Height )
                {
                    _moThumbTop = _scrolledControl.Height - thumbHeight;
                    _scrolledControl.AutoScrollPosition = new Point( _scrolledControl.AutoScrollPosition.X, _moMaximum - _scrolledControl.Height );
                }
                else
                {
                    // Proportional placement, for example Y -200, height 200 and maximum 800 give
                    // a thumb top of 50.
                    _moThumbTop = Math.Abs( _scrolledControl.AutoScrollPosition.Y ) * _scrolledControl.Height / _moMaximum;
                }
            }
        }

        private void Control_VisibleChanged( object sender, EventArgs e )
        {
            // Showing or hiding a child changes the summed height.
            _moMaximum = GetScrollableControlHeight();
        }

        private void OnMouseLeave( object sender, EventArgs e )
        {
            // A leave from one child while the cursor is still inside the scrolled control's
            // client area does not start hiding.
            if( !_scrolledControl.ClientRectangle.Contains( _scrolledControl.PointToClient( MousePosition ) ) )
            {
                HideScrollbar();
                ScrollBarHost.Active = false;
            }
            base.OnMouseEnter( e );
        }

        private void OnMouseEnter( object sender, EventArgs e )
        {
            _leavingTimer.Enabled = false;
            ShowScrollbar();
            ScrollBarHost.Active = true;
            base.OnMouseEnter( e );
        }

        private void LeavingTimerEventHandler( object sender, EventArgs e )
        {
            // Makes the timer fire once per HideScrollbar call.
            if( _leavingTimer.Enabled )
            {
                _leavingTimer.Enabled = false;
            }

            if( !_hidden )
            {
                Width = 0;
                _hidden = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Event capture
        /// </summary>
        /// <param name="e">EventArgs object</param>
        protected override void OnMouseEnter( EventArgs e )
        {
            _leavingTimer.Enabled = false;
            ShowScrollbar();
            ScrollBarHost.Active = true;
            base.OnMouseEnter( e );
        }

        /// <summary>
        /// Event capture
        /// </summary>
        /// <param name="e">EventArgs object</param>

        protected override void OnMouseLeave( EventArgs e )
        {
            HideScrollbar();
            ScrollBarHost.Active = false;
            base.OnMouseEnter( e );
        }

        /// <summary>
        /// Show scrollbar with thumb
        /// </summary>
        private void ShowScrollbar()
        {
            if( _leavingTimer.Enabled )
            {
                _leavingTimer.Enabled = false;
            }

            // Shown only when the thumb is shorter than the bar, that is when there is room to
            // scroll.
            if( _hidden && Height > GetThumbHeight() )
            {
                Width = ThumbWidth;
                _hidden = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Repaint
        /// </summary>
        /// <param name="e">PaintEventArgs</param>
        protected override void OnPaint( PaintEventArgs e )
        {
            if( _hidden )
            {
                return;
            }

            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            using( SolidBrush brush = new SolidBrush( ThumbColor ) )
            {
                // The thumb spans ThumbWidth at _moThumbTop; a zero height draws nothing.
                int height = GetThumbHeight();
                if( height > 0 )
                {
                    e.Graphics.FillRectangle( brush, new Rectangle( 0, _moThumbTop, ThumbWidth, height ) );
                }
            }
        }

        // thumb event
        /// <summary>
        /// Mouse Down handler for the thumb
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Mouse event args</param>
        private void OnThumbMouseDown( object sender, MouseEventArgs e )
        {
            Point ptMouse = PointToClient( Cursor.Position );
            Rectangle trThumb = new Rectangle( new Point( 0, _moThumbTop ), new Size( Width, GetThumbHeight() ) );
            // A press on the empty track does nothing; only a press on the thumb starts a drag.
            if( trThumb.Contains( ptMouse ) )
            {
                _nClickPoint = ptMouse.Y - _moThumbTop;
                _moThumbDown = true;
            }
        }

        /// <summary>
        /// Mouse up event handler for the thumb
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Mouse event args</param>
        private void OnThumbMouseUp( object sender, MouseEventArgs e )
        {
            _moThumbDown = false;
            _moThumbDragging = false;
        }

        /// <summary>
        /// Move thumb function
        /// </summary>
        /// <param name="y">Moved height</param>
        private void MoveThumb( int y )
        {
            int localClickPosition = _nClickPoint;
            // Travel available to the thumb top.
            int scrollHeight = Height - GetThumbHeight();
            if( _moThumbDown && _moMaximum > 0 && scrollHeight > 0 )
            {
                // For example a grab offset of 10 and a mouse Y of 60 give a top of 50; results
                // below 0 or past the travel are clamped, and scrollHeightTo is clamped too so the
                // bottom test below sees it.
                int scrollHeightTo = y - localClickPosition;
                if( scrollHeightTo < 0 )
                {
                    _moThumbTop = scrollHeightTo = 0;
                }
                else if( scrollHeightTo > scrollHeight )
                {
                    _moThumbTop = scrollHeightTo = scrollHeight;
                }
                else
                {
                    _moThumbTop = y - localClickPosition;
                }

                // The reverse of the mapping in Control_Resize. For example, thumb top 75 with
                // maximum 800 and height 200 gives offset 300. The view only moves while it stays
                // inside the content or the thumb is at the bottom.
                var yPos = _moThumbTop * _moMaximum / Height;
                if( yPos + _scrolledControl.Height < _moMaximum || scrollHeightTo == scrollHeight )
                {
                    _scrolledControl.AutoScrollPosition = new Point( _scrolledControl.AutoScrollPosition.X, yPos );
                }

                // Processes pending messages so the scrolled control repaints before the thumb is
                // invalidated.
                Application.DoEvents();
                Invalidate();
            }
        }

        /// <summary>
        /// Mouse move event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Mouse event args</param>
        private void OnThumbMouseMove( object sender, MouseEventArgs e )
        {
            // Every move while the button is held drags the thumb; e.Y is in this control's
            // coordinates.
            if( _moThumbDown )
            {
                _moThumbDragging = true;
            }
            if( _moThumbDragging )
            {
                MoveThumb( e.Y );
            }
        }

        private void HideScrollbar()
        {
            // Hiding is deferred to the timer; a hidden bar is left as it is.
            if( !_hidden )
            {
                if( !_leavingTimer.Enabled )
                {
                    _leavingTimer.Enabled = true;
                }
            }
        }

        private void ScrollByMouseWheel( object sender, MouseEventArgs e )
        {
            if( _hidden )
            {
                return;
            }

            // A negative delta moves the thumb down 10 pixels per event, whatever the size of the
            // delta.
            var deltaDirection = e.Delta < 0 ? 10 : -10;
            var thumbHeight = GetThumbHeight();
            // The step is cut to the room left, for example Height 200, thumb 50 and top 145 leave
            // 5 pixels, so the thumb moves down by 5.
            var deltaPossibleValue = Math.Min( Math.Abs( deltaDirection ), Math.Abs( e.Delta < 0 ? Height - _moThumbTop - thumbHeight : _moThumbTop ) ) * ( e.Delta < 0 ? 1 : -1 );
            if( _moThumbTop + deltaPossibleValue + thumbHeight <= Height )
            {
                _moThumbTop += deltaPossibleValue;
                // Same mapping as dragging, for example top 50, maximum 800 and Height 200 scroll
                // to 200.
                _scrolledControl.AutoScrollPosition = new Point( _scrolledControl.AutoScrollPosition.X, _moThumbTop * _moMaximum / Height );
                Application.DoEvents();
                Invalidate();
            }
        }
    }
}
