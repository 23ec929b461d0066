/*
 * Wraps a borderless TextBox in a Panel and paints the frame itself. OnPaintBackground fills a
 * rounded area with BackColor. OnPaint then adds a fill in _disabledColor while disabled, and a
 * rounded or square border in BorderColor. The inner box is docked inside the padding, so the
 * painted frame stays visible around it. Changing BorderColor or Font repaints, and Font is also
 * copied to the inner box.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    // The rounded-shape and twips helpers are Win.Internal's GraphicsDrawingExtensions.
    using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
    internal class CustomTextBox : Panel
    {
        private Color _disabledColor;
        private Color _borderColor;
        public CustomTextBox()
        {
            InitializeComponents();
        }
        private void InitializeComponents()
        {
            // Left, top, right and bottom insets of 4, 8, 4 and 4. Because the inner box fills
            // whatever remains, these keep the text clear of the painted border.
            Padding = new Padding(4, 8, 4, 4);
            InnerTextBox = new TextBox
            {
                BorderStyle = BorderStyle.None,
                Dock = DockStyle.Fill,
                AutoSize = false
            };
            Controls.Add(InnerTextBox);

            CornerRadius = 4;
            _borderColor = Color.Black;
            _disabledColor = "#F0F0F0".ToColor();
        }
        internal int CornerRadius { get; set; }
        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                Invalidate();

            }

        }
        /// <summary>
        /// Hides Panel.Font and copies each new value to the inner box, so the panel and the box
        /// use the same font.
        /// </summary>
        public new Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                base.Font = value;
                InnerTextBox.Font = value;
                Invalidate();
            }

        }
        public TextBox InnerTextBox { get; private set; }
        protected override void OnPaint(PaintEventArgs a)
        {
            base.OnPaint(a);
            // Inset by one pixel on every side, so a 100 x 24 panel gives (1, 1, 98, 22) and the
            // antialiased edge stays inside the client area.
            Rectangle bounds = new Rectangle(1, 1, Width - 2, Height - 2);
            var before = a.Graphics.SmoothingMode;
            a.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (!Enabled)
            {
                using (SolidBrush backgroundBrush = new SolidBrush(_disabledColor))
                {
                    GraphicsUnitConverter.FillRound(a.Graphics, bounds, backgroundBrush, CornerRadius, CornerRadius, CornerRadius, CornerRadius);
                }
            }

            using (Pen borderPen = new Pen(BorderColor))
            {
                // A CornerRadius of zero falls back to a plain rectangle.
                if (CornerRadius != 0)
                {
                    GraphicsUnitConverter.DrawRoundedRectangle(a.Graphics, borderPen, 1, 1, Width - 2, Height - 2, CornerRadius);
                }
                else
                {
                    a.Graphics.DrawRectangle(borderPen, bounds);
                }
            }
            // Restores the caller's smoothing mode so that later painting on this Graphics is
            // unaffected.
            a.Graphics.SmoothingMode = before;
        }
        protected override void OnPaintBackground(PaintEventArgs a)
        {
            // With CornerRadius zero this override fills nothing, and the base background painting
            // is not called either.
            using (var backgroundBrush = new SolidBrush(BackColor))
                if (CornerRadius != 0)
                {
                    var before = a.Graphics.SmoothingMode;
                    a.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    GraphicsUnitConverter.FillRoundedRectangle(a.Graphics, backgroundBrush, 0, 0, Width, Height, CornerRadius);
                    a.Graphics.SmoothingMode = before;
                }
        }
    }
}
