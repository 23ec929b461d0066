/*
 * A radio button that paints itself entirely while FlatStyle is Flat. It draws the background, a
 * gradient-filled circle, a dark dot when checked, a focus rectangle and the text, and places the
 * circle on the right for right-to-left layout. Sizes come from RadioButtonInfo (circle radius and
 * text padding, converted from inches) and from small offsets scaled to the current DPI. Mouse
 * enter and leave set a hover flag and, like focus changes, invalidate so that OnPaint redraws the
 * outline color. Any other FlatStyle hands painting and sizing back to the base RadioButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    public sealed class RadioButtonEx : RadioButton, ILayoutControl, ILayoutIndentable
    {
        private bool _isMouseOver;
        private readonly ControlRendering _controlRendering;
        private readonly RadioButtonInfo _controlInfo;
        private int _indentions;
        /// <summary>
        /// These are 2- and 4-pixel offsets scaled to the current DPI and fixed at construction.
        /// They are used by the ellipse fill, the checked dot and the focus rectangle.
        /// </summary>
        private readonly int _w2;
        private readonly int _w4;
        private readonly int _h2;
        private readonly int _h4;
        public RadioButtonEx(IServiceProvider serviceProvider)
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, false);
            SetStyle(ControlStyles.Opaque, false);
            // Flat is the setting that makes OnPaint and GetPreferredSize take the custom path.
            FlatStyle = FlatStyle.Flat;
            _controlRendering = new ControlRendering(serviceProvider, null);
            // Requires ControlInfo to return a RadioButtonInfo for this type; otherwise the cast
            // gives null and setting Font on the next line throws.
            _controlInfo = _controlRendering.ControlInfo(typeof(RadioButtonEx)) as RadioButtonInfo;
            Font = _controlInfo.Font;
            _w2 = _controlRendering.ScaleToCurrentDpiX(2);
            _w4 = _controlRendering.ScaleToCurrentDpiX(4);
            _h2 = _controlRendering.ScaleToCurrentDpiY(2);
            _h4 = _controlRendering.ScaleToCurrentDpiY(4);
            Height = _controlRendering.ScaleToCurrentDpiY(Height);
        }
        public ControlInfo ControlInfo => _controlInfo;
        /// <summary>
        /// Indent level stored for layout through ILayoutIndentable; nothing in the painting here
        /// reads it.
        /// </summary>
        public int Indentions
        {
            get
            {
                return _indentions;
            }

            set
            {
                _indentions = value;
            }
        }

        private RadioButtonInfo RadioButtonInfo => _controlInfo;
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _isMouseOver = true;
            Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseOver = false;
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (FlatStyle == FlatStyle.Flat)
            {
                var g = e.Graphics;
                var rect = new Rectangle(0, 0, Width, Height);
                DrawRadioButton(g, rect, Text, Font, ForeColor, BackColor, RightToLeft, Enabled, _isMouseOver, Focused, Checked, Appearance);
            }
            else
                base.OnPaint(e);
        }
        /// <summary>
        /// In Flat style this widens the base size but never narrows it. The width becomes the
        /// measured text width plus TextPadingLeft plus the circle diameter, rounded. For example,
        /// text width 40.3, padding 6 and radius 6 give 58. The height stays as the base computed
        /// it. The variable fontHeight actually holds the size of the whole text.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferredSize = base.GetPreferredSize(proposedSize);
            if (FlatStyle != FlatStyle.Flat)
                return preferredSize;
            using (Graphics graphics = CreateGraphics())
            {
                SizeF fontHeight = graphics.MeasureString(Text, Font);
                int preferredWidth = Convert.ToInt32(fontHeight.Width + ControlInfo.TextPadingLeft + RadioButtonInfo.CircleRadius * 2);
                preferredSize.Width = Math.Max(preferredSize.Width, preferredWidth);
                return preferredSize;
            }
        }
        /// <summary>
        /// Draws the text vertically centered and trimmed with an ellipsis, with ampersand hotkey
        /// prefixes shown and right-to-left direction when requested. While disabled,
        /// ControlPaint.DrawStringDisabled draws it against backColor instead of using the brush.
        /// </summary>
        private static void DrawString(Graphics g, string text,
                                        Font font, Color foreColor, Color backColor, RightToLeft rtl,
                                        bool enabled, Rectangle tr)
        {
            using (StringFormat stringFormat = new StringFormat())
            {
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
                if (rtl == RightToLeft.Yes)
                    stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

                using (Brush textBrush = new SolidBrush(foreColor))
                {
                    if (enabled)
                        g.DrawString(text, font, textBrush, tr, stringFormat);
                    else
                        System.Windows.Forms.ControlPaint.DrawStringDisabled(g, text, font, backColor, tr, stringFormat);
                }
            }
        }

        /// <summary>
        /// Sizes the focus rectangle to the measured text, wrapped at the text area's width. Its
        /// height is the text height plus _h2, and it is centered vertically. Y must be computed
        /// from the original height before Height is overwritten: with height 20, text height 15
        /// and _h2 of 2, the rectangle is 17 high at Y = 1. Y is measured from 0, not from
        /// textRect.Y. For right-to-left, the rectangle is aligned to the text area's right edge.
        /// </summary>
        private void DrawFocus(Graphics g, string text, Font font, RightToLeft rtl, Rectangle textRect)
        {
            Rectangle focusRect = textRect;
            SizeF textSize = g.MeasureString(text, font, textRect.Width);
            focusRect.Width = (int)textSize.Width;
            focusRect.Y = (focusRect.Height - ((int)(textSize.Height) + _h2)) / 2;
            focusRect.Height = (int)(textSize.Height) + _h2;

            if (rtl == RightToLeft.Yes)
                focusRect.X = textRect.Right - focusRect.Width;

            System.Windows.Forms.ControlPaint.DrawFocusRectangle(g, focusRect);
        }

        /// <summary>
        /// Picks the outline color first. Enabled and hovered or focused uses the selected-text
        /// pen; disabled uses the control background darkened by 30; otherwise ControlDark is used.
        /// The inside is then filled one pixel in, with a 45 degree gradient when enabled or the
        /// plain background brush when not. The original smoothing mode is restored at the end.
        /// </summary>
        private void DrawRadioEllipse(Graphics g, bool enabled, bool mouseOver, bool focus, bool check, Rectangle bounds)
        {
            SmoothingMode smoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            if (enabled && (mouseOver || focus))
            {
                g.DrawEllipse(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
            else
            {
                if (!enabled)
                {
                    using (Pen blackPen = new Pen(ControlColors.Dark(_controlRendering.Colors.ControlBackground, 30)))
                        g.DrawEllipse(blackPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
                else
                {
                    g.DrawEllipse(_controlRendering.Pens.ControlDark, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }

            }

            if (enabled)
                using (Brush fillBrush = new LinearGradientBrush(bounds, _controlRendering.Colors.ContentDark,
                       _controlRendering.Colors.ControlLightLight, 45))
                    g.FillEllipse(fillBrush, bounds.X + 1, bounds.Y + 1, bounds.Width - _w2, bounds.Width - _w2);
            else
                g.FillEllipse(_controlRendering.Brushes.ControlBackground, bounds.X + 1, bounds.Y + 1, bounds.Width - _w2, bounds.Width - _w2);

            // The checked mark is two fills sharing the top-left corner at bounds plus (_w4, _h4).
            // The first is a dark gray one CircleRadius across. The second is smaller by _w2 and
            // _h2, black when enabled and dim gray when disabled.
            if (check)
            {
                if (enabled)
                {
                    g.FillEllipse(Brushes.DarkGray, bounds.X + _w4, bounds.Y + _h4, RadioButtonInfo.CircleRadius, RadioButtonInfo.CircleRadius);
                    g.FillEllipse(Brushes.Black, bounds.X + _w4, bounds.Y + _h4, RadioButtonInfo.CircleRadius - _w2, RadioButtonInfo.CircleRadius - _h2);
                }
                else
                {
                    g.FillEllipse(Brushes.DarkGray, bounds.X + _w4, bounds.Y + _h4, RadioButtonInfo.CircleRadius, RadioButtonInfo.CircleRadius);
                    g.FillEllipse(Brushes.DimGray, bounds.X + _w4, bounds.Y + _h4, RadioButtonInfo.CircleRadius - _w2, RadioButtonInfo.CircleRadius - _h2);
                }
            }

            g.SmoothingMode = smoothingMode;
        }

        /// <summary>
        /// Fills the whole rectangle with backColor, then lays out the circle and the text. Example
        /// with bounds (0, 0, 120, 20), TextPadingLeft 6 and radius 6: indent is 4 and diameter is
        /// 12. The circle sits at (0, 3, 12, 12) because (20 - 12) / 2 - 1 = 3, and the text moves
        /// from X 4 to X 16 with width 104. With Appearance.Button only the background is filled.
        /// </summary>
        private void DrawRadioButton(Graphics graphics, Rectangle bounds, string text, Font font, Color foreColor,
                                    Color backColor, RightToLeft rightToLeft, bool enabled, bool mouseOver, bool focus,
                                    bool check, Appearance appearance)
        {
            using (Brush bkBrush = new SolidBrush(backColor))
                graphics.FillRectangle(bkBrush, bounds);

            int indent = ControlInfo.TextPadingLeft - 2;

            Rectangle textBounds = new Rectangle(bounds.X + indent, bounds.Y, bounds.Width - indent, bounds.Height);
            int diameter = RadioButtonInfo.CircleRadius * 2;

            Rectangle circleBounds;

            // Left-to-right puts the circle at the left edge, while right-to-left puts it 15
            // pixels in from the right edge. In both cases it is centered vertically and raised by
            // one pixel.
            if (rightToLeft == RightToLeft.No)
                circleBounds = new Rectangle(bounds.X, bounds.Y + (bounds.Height - diameter) / 2 - 1,
                                             diameter, diameter);
            else
                circleBounds = new Rectangle(bounds.Right - 15, bounds.Y + (bounds.Height - diameter) / 2 - 1,
                                             diameter, diameter);

            if (appearance == Appearance.Normal)
            {
                if (rightToLeft == RightToLeft.No)
                {
                    textBounds.X += diameter;
                    textBounds.Width -= diameter;
                }
                else
                {
                    // For right-to-left the text keeps its X but loses the diameter plus one
                    // radius of width. With the example numbers it ends at 102, before the circle
                    // at 105.
                    textBounds.Width -= diameter + RadioButtonInfo.CircleRadius;
                }

                DrawRadioEllipse(graphics, enabled, mouseOver, focus, check, circleBounds);

                if (focus)
                    DrawFocus(graphics, text, font, rightToLeft, textBounds);
            }

            if (appearance == Appearance.Normal)
                DrawString(graphics, text, font, foreColor, backColor, rightToLeft, enabled, textBounds);
        }

    }

}
