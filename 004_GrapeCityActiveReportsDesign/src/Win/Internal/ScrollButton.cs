using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Keeps the control out of the Forms designer toolbox.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    internal class ScrollButton : Control
    {
        //----------------------------------------
        // ScrollDirection Property
        private ScrollDirection direction = ScrollDirection.Bottom;
        //----------------------------------------
        // Pressed Property
        private bool pressed;

        private Container components;
        private Timer scrollTimer;
        private ScrollButtonCapture buttonCapture;

        public event EventHandler ButtonClick;

        /// <summary>
        /// Not selectable, so pressing it does not take focus. InitializeComponent must run before
        /// the capture control is created, because its constructor subscribes to ScrollTimer.Tick.
        /// </summary>
        public ScrollButton(ScrollDirection theDirection)
            : base()
        {
            // Set double buffered style!
            this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.Selectable, false);

            // Required for Windows Form Designer support!
            InitializeComponent();
            // Create the mouse capture control!
            buttonCapture = new ScrollButtonCapture(this);
            // Set the direction!
            direction = theDirection;
        }

        /// <summary>
        /// Called once on press and again on every timer tick, which gives auto-repeat while held.
        /// </summary>
        internal void RaiseButton()
        {
            ButtonClick?.Invoke(this, EventArgs.Empty);
        }

        //////////////////////////////////////////////////////
        //        GET / SET

        //----------------------------------------
        // ScrollDirection Property
        public ScrollDirection ScrollDirection
        {
            get
            {
                return direction;
            }
            set
            {
                if (direction != value)
                {
                    // Store new value!
                    direction = value;
                    // Rapaint the button!
                    this.Invalidate();
                }
            }
        }

        //----------------------------------------
        // Pressed Property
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
                    // Store new value!
                    pressed = value;
                    // Rapaint the button!
                    this.Invalidate();
                }
            }
        }

        //////////////////////////////////////////////////////
        //        CHANGE

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Stops the repeat when the button is hidden or disabled while held.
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
        protected override System.Drawing.Size DefaultSize
        {
            get
            {
                return ButtonRenderer.ScrollButton.ToSize();
            }
        }

        //////////////////////////////////////////////////////
        //        DESTRUCTOR

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns scrollTimer, so disposing it also disposes the timer.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //////////////////////////////////////////////////////
        //      ON DRAW

        internal Timer ScrollTimer
        {
            get
            {
                return scrollTimer;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Pressed = true;
                // Only the left button scrolls. The capture control tracks the button's own client
                // area.
                buttonCapture.Show(ClientRectangle);
            }
        }

        //----------------------------------------
        // Paint
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle rect = ClientRectangle;
            ButtonRenderer.DrawScrollButton(e.Graphics, rect, direction, pressed);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            scrollTimer = new System.Windows.Forms.Timer(components);
        }
    }


    // Provides Save / Load method for Font class

}
