/*
 * Draws a button in one of two looks chosen by UITheme. In Modern mode it is a flat button with a
 * filled rounded rectangle whose colour follows Enabled. In any other mode it is a standard white
 * button with a one-pixel border.
 */
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common.Model;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class ModernUIButton : Button
    {
        UITheme _mode = UITheme.Modern;

        public ModernUIButton()
        {
            SetMode(_mode);
        }

        public void SetMode(UITheme mode)
        {
            _mode = mode;
            if (mode == UITheme.Modern)
            {
                BackColor = ModernColors.Main;
                FlatStyle = FlatStyle.Flat;
                ForeColor = Color.White;
                FlatAppearance.BorderSize = 0;
            }
            else
            {
                BackColor = Color.White;
                FlatStyle = FlatStyle.Standard;
                ForeColor = SystemColors.ControlText;
                FlatAppearance.BorderSize = 1;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_mode == UITheme.Modern)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // The clip area is painted white first, so the corners left outside the rounded
                // region show white. The clip is then narrowed to a rectangle inset 3 pixels on
                // each side, and the base paint fills only inside it.
                e.Graphics.FillRectangle(new SolidBrush(Color.White), e.ClipRectangle);
                Region r = new Region(CreateRoundedRect(new Rectangle(3, 3, Width - (2 * 3), Height - (2 * 3))));
                e.Graphics.Clip = r;
                if (Enabled)
                {
                    // Setting BackColor invalidates the control, so the inequality checks keep the
                    // colour from being reassigned on every paint.
                    if (BackColor != ModernColors.Main)
                    {
                        BackColor = ModernColors.Main;
                    }
                }
                else
                {
                    if (BackColor != ModernColors.Secondary)
                    {
                        BackColor = ModernColors.Secondary;
                    }
                }
                base.OnPaint(e);
            }
            else
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Traces four 90-degree corner arcs of diameter 6 clockwise from the top-left, and
        /// CloseFigure joins them with straight edges. Example: a 100 by 30 button gives rect
        /// (3,3,94,24), with arcs at (3,3), (91,3), (91,21) and (3,21).
        /// </summary>
        private static GraphicsPath CreateRoundedRect(Rectangle rect)
        {
            Rectangle roundedRect = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
            const int diameter = 3 * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(roundedRect.Location, size);
            GraphicsPath path = new GraphicsPath();
            path.AddArc(arc, 180, 90);
            arc.X = roundedRect.Right - diameter;
            path.AddArc(arc, 270, 90);

            arc.Y = roundedRect.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            arc.X = roundedRect.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
