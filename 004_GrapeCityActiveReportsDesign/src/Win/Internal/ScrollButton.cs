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
                return UXTheme.ScrollButton.ToSize();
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
            UXTheme.DrawScrollButton(e.Graphics, rect, direction, pressed);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            scrollTimer = new System.Windows.Forms.Timer(components);
        }
    }

    internal class ScrollButtonCapture : Control
    {
        ScrollButton m_theButton;
        RectangleF m_rcButton;

        public ScrollButtonCapture(ScrollButton theButton)
            : base()
        {
            m_theButton = theButton;
            // Allow a transparent background!
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            // Subscribed once for the button's lifetime; every tick fires another click.
            m_theButton.ScrollTimer.Tick += new EventHandler(this.TimerEventProcessor);
            this.CreateControl();
        }
        /// <summary>
        /// The first click fires on press, not release, and repeats follow on each tick. Repeats
        /// continue while the pointer is outside the button; only the pressed look follows the
        /// pointer.
        /// </summary>
        public void Show(RectangleF rcButton)
        {
            // Cache the button bounds for quicker hit detection!
            m_rcButton = rcButton;
            // Show the capture control!
            Show();
            // Capture the mouse!
            Capture = true;
            // Fire the click!
            m_theButton.RaiseButton();
            // Start the timer!
            m_theButton.ScrollTimer.Enabled = true;
        }
        // OnMouseMove and OnMouseUp process the point (e.X, e.Y).
        // The hit detection is performed relative to the client coordinates of the button,
        // so the point is converted through screen coordinates into those client coordinates
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Get the position!
            Point p = new Point(e.X, e.Y);
            // Convert the position to button client position!
            p = this.PointToScreen(p);
            p = m_theButton.PointToClient(p);

            if (m_theButton != null)
            {
                if (m_rcButton.Contains(p))
                {
                    if (!m_theButton.Pressed)
                    {
                        m_theButton.Pressed = true;
                    }
                }
                else
                {
                    if (m_theButton.Pressed == true)
                    {
                        m_theButton.Pressed = false;
                    }
                }
            }
        }
        /// <summary>
        /// Release stops the repeat and fires no click, since the click already fired on press.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Get the position!
            Point p = new Point(e.X, e.Y);
            // Convert the position to button client position!
            p = m_theButton.PointToClient(this.PointToScreen(p));

            // Turn off the pressed state!
            m_theButton.Pressed = false;
            // Turn off the timer!
            Capture = false;
            m_theButton.ScrollTimer.Enabled = false;
            // Hide the capture control!
            this.Hide();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData != Keys.Escape)
                return;

            // Hide the capture control!
            Capture = false;
            this.Hide();
        }

        private void TimerEventProcessor(object sender, EventArgs e)
        {
            m_theButton.RaiseButton();
        }
    }

    // Provides Save / Load method for Font class

    internal static class FontSerializer
    {
        /// <summary>
        /// Load must read the fields in exactly this order and type: length-prefixed name, bold,
        /// charset byte, vertical, float size, italic, underline, strikeout, unit as Int32. The
        /// stream carries no version marker.
        /// </summary>
        internal static void Save(System.IO.BinaryWriter writer, Font font)
        {
            writer.Write(font.Name);
            writer.Write(font.Bold);
            writer.Write(font.GdiCharSet);
            writer.Write(font.GdiVerticalFont);
            writer.Write(font.Size);
            writer.Write(font.Italic);
            writer.Write(font.Underline);
            writer.Write(font.Strikeout);
            writer.Write((int)font.Unit);
        }

        internal static Font Load(System.IO.BinaryReader reader)
        {
            string name = reader.ReadString();
            bool bold = reader.ReadBoolean();
            byte charSet = reader.ReadByte();
            bool vertical = reader.ReadBoolean();
            float size = reader.ReadSingle();
            bool italic = reader.ReadBoolean();
            bool underline = reader.ReadBoolean();
            bool strikeout = reader.ReadBoolean();
            // The stored integer is cast back without a range check.
            GraphicsUnit unit = (GraphicsUnit)reader.ReadInt32();

            // Rebuilds the style flags from the four booleans; bold plus italic gives Bold |
            // Italic.
            FontStyle style = FontStyle.Regular;

            if (bold)
            {
                style |= FontStyle.Bold;
            }
            if (italic)
            {
                style |= FontStyle.Italic;
            }
            if (underline)
            {
                style |= FontStyle.Underline;
            }
            if (strikeout)
            {
                style |= FontStyle.Strikeout;
            }

            // Passes the GDI charset and vertical flag back so they survive the round trip.
            return new Font(name, size, style, unit, charSet, vertical);
        }
    }
}
