/*
 * Owner-draws a checkbox whenever FlatStyle is Flat, and hands every other style back to the stock
 * CheckBox painting. OnPaint passes the control state to DrawCheckBox. DrawCheckBox fills the
 * background, paints the box at the cached CheckBoxArea, draws the check mark, and lays out
 * trimmed text beside the box with an optional focus rectangle. Hover is tracked in a field that
 * the mouse enter and leave handlers update, and they invalidate only the box. Height follows the
 * text: GetPreferredSize and SetBoundsCore both measure wrapped text through
 * SizeControlBasedOffOfText, so a narrower control grows taller. Two sealed classes turn inch
 * constants into pixel indents and spacings for checkbox layout.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Windows.Forms;

    /// <summary>
    /// A custom checkbox control.
    /// </summary>
    [ToolboxItem(false)]
    public class CheckBoxEx : CheckBox, ILayoutControl, ILayoutIndentable
    {
        /// <summary>
        /// Set only in flat mode; it selects the highlighted border color of the box.
        /// </summary>
        bool _isMouseOver;
        readonly ControlRendering _controlRendering;
        /// <summary>
        /// Lazily computed box rectangle; Empty means stale, and OnResize and OnRightToLeftChanged
        /// reset it to Empty.
        /// </summary>
        Rectangle _checkBoxArea = Rectangle.Empty;
        /// <summary>
        /// Computed once with the DPI in effect at construction. In left-to-right layout the text
        /// is shifted right by this amount, and in right-to-left layout the other offset is only
        /// taken off the width.
        /// </summary>
        readonly int _leftToRightTextRectOffset;
        readonly int _rightToLeftTextRectOffset;

        /// <summary>
        /// Creates an instance of CheckBoEx.
        /// </summary>
        public CheckBoxEx(IServiceProvider serviceProvider)
        {
            // ResizeRedraw repaints the whole control on resize, which the centered box and
            // wrapped text need.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, false);
            SetStyle(ControlStyles.Opaque, false);
            _controlRendering = new ControlRendering(serviceProvider, null);
            // The font, box size, text padding and minimum height all come from this info object.
            CheckBoxInfo = _controlRendering.ControlInfo(typeof (CheckBoxEx)) as CheckBoxInfo;
            Font = CheckBoxInfo.Font;
            // Flat is what routes painting and hover handling through the custom code below.
            FlatStyle = FlatStyle.Flat;

            _leftToRightTextRectOffset = _controlRendering.ScaleToCurrentDpiX(10);
            _rightToLeftTextRectOffset = _controlRendering.ScaleToCurrentDpiX(16);
        }

        /// <inheritdoc />
        public ControlInfo ControlInfo
        {
            // Returns the same object as CheckBoxInfo, typed as the base ControlInfo for the
            // layout interface.
            get { return CheckBoxInfo; }
        }

        /// <inheritdoc />
        public int Indentions { get; set; }

        /// <summary>
        /// Get-only, assigned once in the constructor.
        /// </summary>
        CheckBoxInfo CheckBoxInfo { get; }

        Rectangle CheckBoxArea
        {
            get
            {
                // Recomputed only after a reset. The box is vertically centered and then raised 1
                // px; for example, a height of 20 with a 13 px box gives Y = (20 - 13) / 2 - 1 = 2
                // under integer division.
                if (_checkBoxArea.IsEmpty)
                {
                    var bounds = new Rectangle(0, 0, Width, Height);
                    if (RightToLeft == RightToLeft.No)
                    {
                        _checkBoxArea = new Rectangle(bounds.X, bounds.Y + (bounds.Height - CheckBoxInfo.BoxSize.Height) / 2 - 1,
                            CheckBoxInfo.BoxSize.Width, CheckBoxInfo.BoxSize.Height);
                    }
                    else
                    {
                        // In right-to-left layout the box starts a fixed 15 px in from the right
                        // edge rather than at X = 0.
                        _checkBoxArea = new Rectangle(bounds.Right - 15, bounds.Y + (bounds.Height - CheckBoxInfo.BoxSize.Height) / 2 - 1,
                            CheckBoxInfo.BoxSize.Width, CheckBoxInfo.BoxSize.Height);
                    }
                }
                return _checkBoxArea;
            }
        }

        /// <summary>
        /// Paints in three stages: the background, then the box and check (only for Normal
        /// appearance and only when the box lies in the clip), then the text with its focus
        /// rectangle.
        /// </summary>
        void DrawCheckBox(Graphics graphics, Rectangle bounds, string text, Font font, Color fgColor, Color bgColor,
            RightToLeft rightToLeft, bool enabled, bool mouseOver, bool hasFocus, bool fChecked, CheckState checkState, Appearance appearance)
        {
            // Fills only the visible clip when there is one, so partial invalidations such as the
            // hover repaint don't refill the whole control.
            using (var bgBrush = new SolidBrush(bgColor))
                graphics.FillRectangle(bgBrush, !graphics.IsVisibleClipEmpty ? graphics.VisibleClipBounds : bounds);

            var checkBounds = CheckBoxArea;

            // True when the clip is empty or when the box intersects it, so the box is skipped
            // only when a clip exists and misses it.
            if (!(!graphics.IsVisibleClipEmpty && !graphics.IsVisible(checkBounds)))
            {
                // draw the checkbox/button itself
                if (appearance == Appearance.Normal)
                {
                    if (enabled)
                    {
                        // Enabled boxes get a 45-degree gradient; disabled ones get a flat
                        // control-background fill.
                        using (Brush b = new LinearGradientBrush(checkBounds,
                            _controlRendering.Colors.ContentDark,
                            _controlRendering.Colors.ControlLightLight,
                            45))
                        {
                            graphics.FillRectangle(b, checkBounds);
                        }
                    }
                    else
                    {
                        graphics.FillRectangle(_controlRendering.Brushes.ControlBackground, checkBounds);
                    }

                    // The highlighted border appears only when the control is enabled and also
                    // hovered or focused.
                    if (enabled && (mouseOver || hasFocus))
                    {
                        graphics.DrawRectangle(_controlRendering.Pens.SelectedText, checkBounds);
                    }
                    else
                    {
                        graphics.DrawRectangle(_controlRendering.Pens.ControlDark, checkBounds);
                    }

                    // Half the box height is added to both X and Y, so the mark sits at the box
                    // center only for a square box. With a 13 px box, midX is 6.
                    var midX = CheckBoxInfo.BoxSize.Height/2;

                    // The check is drawn for Indeterminate too, and then veiled by the overlay
                    // below.
                    if (fChecked || checkState == CheckState.Indeterminate)
                    {
                        DrawCheck(graphics, checkBounds.X + midX, checkBounds.Y + midX, enabled);
                    }

                    if (checkState == CheckState.Indeterminate)
                    {
                        // A 200-alpha wash of the background color, inset 1 px to keep the border,
                        // fades the check to signal the indeterminate state.
                        using (var b = new SolidBrush(Color.FromArgb(200, _controlRendering.Colors.ControlBackground)))
                            graphics.FillRectangle(b, checkBounds.X + 1, checkBounds.Y + 1, checkBounds.Width - 2, checkBounds.Height - 2);
                    }
                }
            }

            // Button appearance gets only the background; no box and no text are drawn for it.
            if (appearance == Appearance.Normal)
            {
                int textLeft = ControlInfo.TextPadingLeft + 1;
                var textBounds = new Rectangle(bounds.X + textLeft, bounds.Y, bounds.Width - textLeft, bounds.Height);

                // Left-to-right moves the text start past the box; right-to-left keeps the start
                // and trims the width, leaving room on the right side for the box.
                if (rightToLeft == RightToLeft.No)
                {
                    textBounds.X += _leftToRightTextRectOffset;
                    textBounds.Width -= _leftToRightTextRectOffset;
                }
                else
                {
                    textBounds.Width -= _rightToLeftTextRectOffset;
                }

                // An empty clip is treated as everything visible.
                if (graphics.IsVisibleClipEmpty || graphics.IsVisible(textBounds))
                {
                    using (StringFormat format = new StringFormat())
                    {
                        using (var textBrush = new SolidBrush(fgColor))
                        {
                            format.LineAlignment = StringAlignment.Center;
                            format.Trimming = StringTrimming.EllipsisCharacter;
                            // An ampersand in the text underlines the next character instead of
                            // being shown.
                            format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

                            if (rightToLeft == RightToLeft.Yes)
                            {
                                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                            }

                            // Draw the string
                            if (enabled)
                            {
                                graphics.DrawString(text, font, textBrush, textBounds, format);
                            }
                            else
                            {
                                // Disabled text is drawn embossed against the background color.
                                ControlPaint.DrawStringDisabled(graphics, text, font, bgColor, textBounds, format);
                            }
                        }

                        if (hasFocus)
                        {
                            // The focus rectangle fits the measured text rather than the whole
                            // text area and is centered vertically with 2 px of slack. For
                            // example, a height of 20 with 13 px of text gives Y = (20 - 15) / 2 =
                            // 2 and a height of 15.
                            var stringBounds = textBounds;
                            var stringSize = graphics.MeasureString(text, font, stringBounds.Width, format);
                            stringBounds.Width = (int) stringSize.Width;
                            stringBounds.Y = (stringBounds.Height - ((int) stringSize.Height + 2))/2;
                            stringBounds.Height = (int) stringSize.Height + 2;
                            if (rightToLeft == RightToLeft.Yes)
                            {
                                // In right-to-left layout the rectangle hugs the right edge of the
                                // text area.
                                stringBounds.X = textBounds.Right - stringBounds.Width;
                            }
                            ControlPaint.DrawFocusRectangle(graphics, stringBounds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves 3 px up and left from the given center and draws a two-segment tick from (x, y+2)
        /// through (x+2, y+4) to (x+6, y). The tick is drawn three times, each one pixel lower,
        /// giving a stroke 3 px thick.
        /// </summary>
        void DrawCheck(Graphics graphic, int x, int y, bool enabled)
        { 
            x = x - 3;
            y = y - 3;
            var startPoint = new Point(x, y + 2);
            var middlePoint = new Point(x + 2, y + 4);
            var endPoint = new Point(x + 6, y);

            var checkColor = Color.Black;
            // Disabled controls get a dimmed check color in place of black.
            if (!enabled)
            {
                checkColor = _controlRendering.Colors.ControlDark;
            }

            using (var penBrush = new Pen(checkColor))
            {
                // fat check mark
                graphic.DrawLine(penBrush, startPoint, middlePoint);
                graphic.DrawLine(penBrush, middlePoint, endPoint);
                startPoint.Y++;
                middlePoint.Y++;
                endPoint.Y++;
                graphic.DrawLine(penBrush, startPoint, middlePoint);
                graphic.DrawLine(penBrush, middlePoint, endPoint);
                startPoint.Y++;
                middlePoint.Y++;
                endPoint.Y++;
                graphic.DrawLine(penBrush, startPoint, middlePoint);
                graphic.DrawLine(penBrush, middlePoint, endPoint);
            }
        }

        /// <inheritdoc />
        protected override void OnMouseEnter(EventArgs e)
        {
            // In flat mode the base handler is not called, so the MouseEnter event is not raised
            // to subscribers.
            if (FlatStyle != FlatStyle.Flat)
            {
                base.OnMouseEnter(e);
                return;
            }
            _isMouseOver = true;
            // Inflated by 1 px because DrawRectangle draws the border one pixel past the box's
            // width and height.
            Invalidate(Rectangle.Inflate(CheckBoxArea, 1, 1));
        }

        /// <inheritdoc />
        protected override void OnMouseLeave(EventArgs e)
        {
            if (FlatStyle != FlatStyle.Flat)
            {
                base.OnMouseLeave(e);
                return;
            }
            _isMouseOver = false;
            Invalidate(Rectangle.Inflate(CheckBoxArea, 1, 1));
        }

        /// <inheritdoc />
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The whole control is repainted because the focus rectangle surrounds the text, not
            // only the box.
            Invalidate();
        }

        /// <inheritdoc />
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <inheritdoc />
        protected override void OnPaint(PaintEventArgs e)
        {
            if (FlatStyle != FlatStyle.Flat)
            {
                base.OnPaint(e);
                return;
            }

            Graphics graphics = e.Graphics;
            var clientArea = new Rectangle(0, 0, Width, Height);

            // Bounds always start at (0, 0), which the focus rectangle's Y calculation in
            // DrawCheckBox relies on.
            DrawCheckBox(graphics, clientArea, Text, Font, ForeColor, BackColor, RightToLeft, Enabled, _isMouseOver, Focused,
                Checked, CheckState, Appearance);
        }

        /// <inheritdoc />
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Keeps the base width and replaces the height with the height that the text needs at
            // that width.
            var size = base.GetPreferredSize(proposedSize);
            var height = SizeControlBasedOffOfText(size.Height, size.Width);
            size.Height = height;
            return size;
        }

        /// <inheritdoc />
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Height is recomputed only when the width changes. Adding Height to specified makes
            // the base apply the adjusted height even if the caller set only the width.
            if (Width != width)
            {
                specified |= BoundsSpecified.Height;
                height = SizeControlBasedOffOfText(height, width);
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <inheritdoc />
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Clears the cache so the next CheckBoxArea read re-centers the box for the new size.
            _checkBoxArea = Rectangle.Empty;
        }

        /// <inheritdoc />
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            _checkBoxArea = Rectangle.Empty;
        }

        /// <summary>
        /// Measures on a 1×1 bitmap's Graphics so it works before the control has a handle. The
        /// available width mirrors DrawCheckBox; for example, if TextPadingLeft were 4 and the
        /// left-to-right offset 10, a 200 px wide control gives 200 - 5 - 10 = 185 px. Empty text
        /// returns the given height unchanged.
        /// </summary>
        int SizeControlBasedOffOfText(int height, int clientSizeWidth)
        {
            if (Text.Length == 0)
            {
                return height;
            }
            using (StringFormat format = new StringFormat())
            {
                using (var bitmap = new Bitmap(1, 1))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        format.LineAlignment = StringAlignment.Center;
                        format.Trimming = StringTrimming.EllipsisCharacter;
                        format.HotkeyPrefix = HotkeyPrefix.Show;

                        if (RightToLeft == RightToLeft.Yes)
                        {
                            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        }

                        // Compute how much room the text has to work with.
                        var textLeft = ControlInfo.TextPadingLeft + 1;
                        var textWidth = clientSizeWidth - textLeft;
                        if (RightToLeft == RightToLeft.No)
                        {
                            textWidth -= _leftToRightTextRectOffset;
                        }
                        else
                        {
                            textWidth -= _rightToLeftTextRectOffset;
                        }
                        // Convert.ToInt32 rounds the measured height to the nearest integer, then
                        // 1 px is added, and the result never goes below ControlInfo.Height.
                        height = Math.Max(Convert.ToInt32(graphics.MeasureString(Text, Font, textWidth, format).Height) + 1, ControlInfo.Height);
                    }
                }
            }
            return height;
        }
    }

    /// <summary>
    /// Horizontal indent of one sixth of an inch and zero vertical spacing, both converted to
    /// pixels on every read.
    /// </summary>
    sealed class CheckBoxAssociatedControlsInfo : AssociatedControlsInfo
    {
        private const float _controlIndent = 0.16667f; // 1/6 of an inch
        private const float _controlSpacing = 0.0f;

        public CheckBoxAssociatedControlsInfo(IServiceProvider a, IControlRendering b)
            : base(a, b)
        { }

        public override int ControlIndent
        {
            get { return ControlRendering.InchesToPixelsX(_controlIndent); }
        }

        public override int ControlSpacing
        {
            get { return ControlRendering.InchesToPixelsY(_controlSpacing); }
        }
    }

    /// <summary>
    /// Vertical gaps between checkbox layout elements, stored in inches and converted to pixels on
    /// every read; the gap between standard controls is zero.
    /// </summary>
    sealed class CheckBoxControlSpacingInfo : ControlSpacingInfo
    {
        private const float _betweenHeaderLabel = 0.083333f; // 1/12 of an inch
        private const float _betweenStandardControls = 0.0f;
        private const float _betweenAssociatedControls = 0.0625f; //1/16 of an inch

        public CheckBoxControlSpacingInfo(IServiceProvider a, IControlRendering b)
            : base(a, b)
        { }

        public override int BetweenHeaderLabel
        {
            get { return ControlRendering.InchesToPixelsY(_betweenHeaderLabel); }
        }

        public override int BetweenAssociatedControlGroups
        {
            get { return ControlRendering.InchesToPixelsY(_betweenAssociatedControls); }
        }

        public override int BetweenStandardControls
        {
            get { return ControlRendering.InchesToPixelsY(_betweenStandardControls); }
        }
    }
}
