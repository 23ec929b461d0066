namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    using System;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Viewer.Win.Theming;
    using System.Drawing;

    /// <summary>
    /// Represents a base class for partially owner-drawn <see cref="EditBaseEx"/> derivatives.
    /// </summary>
    internal abstract class ButtonEditBaseEx : EditBaseEx
    {
        bool _isPressed;
        ButtonAlign _buttonAlign;
        /// <summary>
        /// Stored in 96-DPI units. ButtonWidth scales it on every read, so the stored value is
        /// never changed after a DPI change.
        /// </summary>
        int _buttonWidthAt96Dpi = 16;

        /// <summary>
        /// Creates an instance of <see cref="ButtonEditBaseEx"/> derivative.
        /// </summary>
        /// <param name="serviceProvider">A service provider to access design-time services.</param>
        /// <param name="themeManager">The theme manager to use for skinning the control's visual appearance.</param>
        protected ButtonEditBaseEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
            : base(serviceProvider, themeManager)
        {
            // New instances put the button on the right until ButtonAlign is set.
            _buttonAlign = ButtonAlign.Right;
        }

        /// <summary>
        /// Retrieves the bounding area of the dropdown button.
        /// </summary>
        /// <param name="bounds">The area to inspect for the dropdown button.</param>
        /// <returns>A bounding rectangle of the button.</returns>
        public Rectangle GetButtonRect(Rectangle bounds)
        {
            return ControlRendering.GetButtonRect(bounds, Flat, ButtonWidth, ButtonAlign);
        }

        /// <summary>
        /// Gets the area of the client rectangle to paint.
        /// </summary>
        /// <returns>The paint rectangle.</returns>
        protected Rectangle GetPaintRect()
        {
            // One pixel narrower and shorter so that an outline drawn over it ends on the last
            // visible pixel. For example, a 100x20 client area gives 0,0,99,19.
            return new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
        }

        /// <summary>
        /// Overrides the method to exclude button area.
        /// </summary>
        /// <returns>The text area bounding rectangle.</returns>
        protected override Rectangle GetContentRect()
        {
            return ControlRendering.GetContentRect(GetPaintRect(), Flat, ButtonWidth, ButtonAlign);
        }

        /// <summary>
        /// Gets a value indicating whether the mouse is over dropdown button.
        /// </summary>
        protected bool IsMouseOverButton
        {
            // Cursor.Position is in screen coordinates, so it is converted before testing it
            // against the client-space button rectangle. It is read live, so it is valid outside
            // mouse events too.
            get { return GetButtonRect(ClientRectangle).Contains(PointToClient(Cursor.Position)); }
        }

        /// <summary>
        /// Gets or sets a value indicating the alignment of the button. 
        /// </summary>
        public virtual ButtonAlign ButtonAlign
        {
            set
            {
                _buttonAlign = value;
                // Moving the button to the other side changes the room left for the text box, so
                // the text box is repositioned before repainting.
                SetPosTextBox();
                Invalidate();
            }
            get { return _buttonAlign; }
        }

        /// <summary>
        /// Gets the width of the button area.
        /// </summary>
        public virtual int ButtonWidth
        {
            get { return ControlRendering.ScaleToCurrentDpiX(_buttonWidthAt96Dpi); }
        }

        /// <summary>
        /// Paints the control.
        /// </summary>
        /// <param name="p">A paint event argument.</param>
        protected override void OnPaint(PaintEventArgs p)
        {
            base.OnPaint(p);

            Graphics g = p.Graphics;
            Rectangle buttonRect = GetButtonRect(ClientRectangle);
            // Drawn after the base paint so the button stays on top of whatever the base class
            // painted.
            ControlRendering.DrawButton(g, buttonRect, null, _isPressed, Focused || IsMouseOver, IsMouseOverButton, Enabled, Flat, ControlRendering.Colors);
        }

        /// <summary>
        /// Overrides mouse down to capture button state.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if ((e.Button & MouseButtons.Left) > 0)
            {
                // The button counts as pressed only when the press starts over it. A press
                // elsewhere clears the state but still takes focus.
                _isPressed = IsMouseOverButton;
                Focus();
                Invalidate();
            }
        }

        /// <summary>
        /// Overrides mouse up to capture button state.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if ((e.Button & MouseButtons.Left) > 0)
            {
                // Releasing the button clears the pressed state wherever the mouse is.
                _isPressed = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Overrides mouse move to highlight button area.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Only the flat style repaints on every move, so that hover over the button is
            // tracked. Other styles do not repaint here.
            if (Flat)
            {
                Invalidate();
            }
        }
    }
}
