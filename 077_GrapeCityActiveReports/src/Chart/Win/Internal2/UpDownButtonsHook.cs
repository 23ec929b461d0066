/*
 * Takes over the native window of an up/down control's button pair and repaints its two buttons
 * with gradient fills and arrows, highlighting the one under the mouse. The constructor attaches
 * to the buttons' handle and splits their client area into an upper and a lower rectangle,
 * recomputed whenever the buttons resize. WndProc lets the default handling run first and then
 * paints over it on WM_PAINT. It also turns mouse move and leave messages into a hover state; a
 * change of hover state invalidates the buttons, which leads to the next paint. The owner's
 * Enabled flag and the buttons' mouse capture pick the colours.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D; 
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	using Graphics = System.Drawing.Graphics;
    internal class UpDownButtonsHook : NativeWindow
	{
		#region declarations 
        private const int WM_PAINT = 0x000F;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSELEAVE = 0x02A3;

        private UpDownHoverState upDownButtonsHoverState = UpDownHoverState.None;
        /// <summary>
        /// Index 0 is the upper button, index 1 the lower.
        /// </summary>
        private Rectangle[] upDownButtonsRect = new Rectangle[2]; // 0 - up button, 1 - down button
        private IntPtr upDownButtonsHWND = IntPtr.Zero;
        private bool _isCaptured;
        private UpDownBase _owner;
        private Control _upDownButtons;

        private enum UpDownHoverState { None, Up, Down };
		#endregion
		
		#region construction
		public UpDownButtonsHook(Control upDownButtons, UpDownBase owner)
		{
            _owner = owner;
            _upDownButtons = upDownButtons;
            upDownButtonsHWND = upDownButtons.Handle;
            // Reading Handle creates it if needed; from here on, this object's WndProc receives
            // the buttons' messages.
            this.AssignHandle(upDownButtonsHWND);
            _upDownButtons.SizeChanged += new EventHandler(_upDownButtons_SizeChanged);
            EvaluateRects();
		}

		private void EvaluateRects()
		{
            Rectangle rect = new Rectangle(Point.Empty, _upDownButtons.ClientSize);
            // With a client height of 21, the upper rectangle covers rows 0–9 and the lower one
            // starts at row 11, so row 10 belongs to neither.
            int middle = rect.Height;
            rect.Height /= 2;
            upDownButtonsRect[0] = rect;
            rect.Offset(0, middle - rect.Height);
            upDownButtonsRect[1] = rect;
		}
		#endregion

		#region native window overrides
		protected override void WndProc(ref Message m)
        {
            // called for all messages we receive
            base.WndProc(ref m);
            // Custom painting follows the default painting so that it lands on top.
            switch (m.Msg)
            {
                case WM_PAINT:
                    using (Graphics graphics = Graphics.FromHwnd(m.HWnd))
                        this.OnPaint(graphics);
                    break;
                case WM_MOUSEMOVE:
                    // The low and high words of LParam are the client x and y; the short casts
                    // keep negative coordinates negative.
                    this.OnMouseMove(unchecked((short)(m.LParam.ToInt64() & 0xFFFF)), unchecked((short)((m.LParam.ToInt64() >> 0x10) & 0xFFFF)));
                    break;
                case WM_MOUSELEAVE:
                    this.OnMouseLeave();
                    break;
            }
        }

        protected virtual void OnMouseMove(int x, int y)
        {
            UpDownHoverState hoverState = UpDownHoverState.None;
            if (upDownButtonsRect[0].Contains(x, y))
            {
                hoverState = UpDownHoverState.Up;
            }
            else if (upDownButtonsRect[1].Contains(x, y))
            {
                hoverState = UpDownHoverState.Down;
            }

            // Only a change of hover state causes a repaint, not every mouse move.
            if (upDownButtonsHoverState != hoverState)
            {
                upDownButtonsHoverState = hoverState;
                // repaint the control
                _upDownButtons.Invalidate();
            }
        }

        private void OnMouseLeave()
        {
            this.upDownButtonsHoverState = UpDownHoverState.None;
            _upDownButtons.Invalidate();
        }


        protected virtual void OnPaint(Graphics graphics)
        {
            // Capture is treated as the pressed state; the pressed colours show only on the
            // hovered button.
            _isCaptured = _upDownButtons.Capture;

            DrawButton_Gradient(graphics, GetButtonColors(_owner.Enabled, this.upDownButtonsHoverState == UpDownHoverState.Up, _isCaptured), this.upDownButtonsRect[0]);
            DrawButton_Gradient(graphics, GetButtonColors(_owner.Enabled, this.upDownButtonsHoverState == UpDownHoverState.Down, _isCaptured), this.upDownButtonsRect[1]);
            // false draws a triangle pointing up and true draws one pointing down, so the upper
            // button passes false.
            DrawArrow(graphics, this.upDownButtonsRect[0], _owner.Enabled, false);
            DrawArrow(graphics, this.upDownButtonsRect[1], _owner.Enabled, true);
        }

        #region drawing stuff

        /// <summary>
        /// Disabled overrides everything; after that, pressed-and-hovered, hovered and normal are
        /// checked in that order.
        /// </summary>
        private GradientTypes.GradientColors2 GetButtonColors(bool enabled, bool hover, bool pressed)
        {
            if (!enabled)
            {
                return new GradientTypes.GradientColors2(SystemColors.ControlLight);
            }
            else if (pressed && hover)
            {
                return new GradientTypes.GradientColors2(FlatColors.HotSelectedStartColor, FlatColors.HotSelectedEndColor);
            }
            else if (hover)
            {
                return new GradientTypes.GradientColors2(FlatColors.HotStartColor, FlatColors.HotEndColor);
            }
            else
            {
                return new GradientTypes.GradientColors2(FlatColors.NormalStartColor, FlatColors.NormalEndColor);
            }

        }

        private static void DrawButton_Gradient(Graphics graphics, GradientTypes.GradientColors2 color, Rectangle rectangle)
        {
            // Empty rectangles are skipped because a LinearGradientBrush cannot be built from one.
            if (rectangle.Width <= 0 || rectangle.Height <= 0)
                return;

            // Equal start and end colours use a plain solid brush instead of a gradient.
            using (Brush brush = (color.Start == color.End) ? (Brush)new SolidBrush(color.Start) : new LinearGradientBrush(rectangle, color.Start, color.End, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, rectangle);
        }

        private static void DrawArrow(Graphics graphics, Rectangle rectangle, bool enabled, bool up)
        {
            // paint in the arrows 
            int arrowSize = rectangle.Width - 8;
            // An odd width keeps the tip centred: a 15-pixel-wide button gives 7, while a 16-pixel
            // one gives 8, raised to 9.
            if (arrowSize % 2 == 0) arrowSize++;

            Point arrowPoint = new Point(rectangle.X + 4, rectangle.Y + rectangle.Height / 2 - 2);
            int halfHeight = (arrowSize + 1) / 2;

            using (Brush brush = new SolidBrush(enabled ? SystemColors.ControlText : SystemColors.ControlDark))
                if (up)
                {
                    // The downward triangle is two pixels narrower and one shorter, e.g. width 7
                    // becomes 5 with height 3 and its tip at x+2.
                    arrowSize -= 2;
                    halfHeight--;
                    arrowPoint.X++;
                    graphics.FillPolygon(brush, new Point[] { arrowPoint, 
                        new Point(arrowPoint.X + arrowSize, arrowPoint.Y), 
                        new Point(arrowPoint.X + (arrowSize - 1) / 2, arrowPoint.Y + halfHeight)});
                }
                else
                {
                    // The base is moved down so the upward tip sits above it, e.g. width 7 gives a
                    // base 7 wide with the tip 4 pixels higher at x+3.
                    arrowPoint.Y += halfHeight - 1;
                    graphics.FillPolygon(brush, new Point[] { arrowPoint,
                        new Point(arrowPoint.X + (arrowSize - 1) / 2, arrowPoint.Y - halfHeight), 
                        new Point(arrowPoint.X + arrowSize, arrowPoint.Y)});
                }
        }
        #endregion

        #endregion

        private void _upDownButtons_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the hover rectangles in step with the buttons' new size.
            EvaluateRects();
        }
	}
}
