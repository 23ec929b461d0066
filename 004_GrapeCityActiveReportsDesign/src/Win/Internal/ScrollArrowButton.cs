/*
 * A non-selectable, double-buffered control that paints a scroll arrow through BorderRenderer and
 * reports clicks through ButtonClick. A left-button press sets Pressed and passes the client
 * rectangle to a ScrollButtonCapture. That capture control raises ButtonClick at once, enables
 * ScrollTimer and calls RaiseButton again on each timer tick, so holding the button down keeps
 * scrolling. The timer is switched off when the button is hidden or disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    [ToolboxItem(false)]
    internal partial class ScrollArrowButton : Control
    {
        public event EventHandler ButtonClick;

        public ScrollArrowButton(ScrollDirection direction)
        {
            // direction holds a default until the timer and capture helper exist; it is then
            // replaced with the argument.
            this.direction = ScrollDirection.Bottom;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);

            InitializeComponent();
            buttonCapture = new ScrollButtonCapture(this);
            this.direction = direction;
        }

        /// <summary>
        /// ScrollButtonCapture calls this once on press and again on each timer tick; with no
        /// subscribers nothing happens.
        /// </summary>
        internal void RaiseButton()
        {
            if (ButtonClick != null)
            {
                ButtonClick(this, EventArgs.Empty);
            }
        }

        public ScrollDirection ScrollDirection
        {
            get
            {
                return direction;
            }
            set
            {
                // Repaints only on a real change, so setting the same value repeatedly costs
                // nothing.
                if (direction != value)
                {
                    direction = value;
                    Invalidate();
                }
            }
        }

        public bool Pressed
        {
            get
            {
                return pressed;
            }
            set
            {
                if (pressed != value)
                {
                    pressed = value;
                    Invalidate();
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Stops repeat clicks from continuing while the button cannot be seen.
            if (!Visible)
            {
                scrollTimer.Enabled = false;
            }
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (!Enabled)
            {
                scrollTimer.Enabled = false;
            }
        }

        protected override Size DefaultSize
        {
            get
            {
                // The default size comes from the renderer, so it matches the arrow artwork.
                return BorderRenderer.ScrollButton.ToSize();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        internal Timer ScrollTimer
        {
            get { return scrollTimer; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button starts a press; other buttons are ignored.
            if (e.Button == MouseButtons.Left)
            {
                Pressed = true;
                buttonCapture.Show(ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            BorderRenderer.DrawScrollButton(e.Graphics, r, direction, pressed);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            scrollTimer = new Timer(components);
        }
    }
}
