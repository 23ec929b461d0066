/*
 * A toolbox button that lays out and paints an icon with optional text, placed by the image
 * alignment. CalcSize measures the text, stores image and text rectangles in _imageBounds and
 * _textBounds, and sets the button's Size. Draw later reads those stored rectangles, shifts them
 * by the tool's on-screen location, fills the background by state and paints the icon and text.
 * Draw therefore shows the layout from the most recent CalcSize. WndProc intercepts one
 * accessibility window message and answers it with a provider object; every other message goes to
 * the base handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    [Serializable]
    internal partial class HoverToolButton : Button
    {
        /// <summary>
        /// Win32 message 0x003D, sent by accessibility clients to ask a window for an object;
        /// handled in WndProc below.
        /// </summary>
        private const int WM_GETOBJECT = 0x003D;

        /// <summary>
        /// The text flag feeds both passes: CalcSize measures text only when it is true, and Draw
        /// returns right after the icon when it is false.
        /// </summary>
        public bool IsTextShown
        {
            get { return _isTextShown; }
            set
            {
                // Unchanged values return early, so repeated assignments (such as FlatToolbox
                // toggling every button) cause no repaint.
                if (_isTextShown == value)
                    return;
                _isTextShown = value;
                // Invalidate only requests a repaint; the stored layout is not recalculated here.
                Invalidate();
            }
        }

        /// <summary>
        /// Draw fills the tool with HoverColor when hovered but neither checked nor pressed, and
        /// with PressColor when checked or pressed.
        /// </summary>
        public Color HoverColor { get; set; }
        public Color PressColor { get; set; }

        /// <summary>
        /// Width starts at zero and grows per alignment, while height keeps the current
        /// Size.Height, so only the width is computed here.
        /// </summary>
        internal override SizeF CalcSize(Graphics g, RectangleF clientRect)
        {
            float w = 0;
            SizeF size = new SizeF(w, Size.Height);

            // Both rectangles are reset on every call so offsets from an earlier layout do not
            // accumulate.
            _imageBounds = RectangleF.Empty;
            _textBounds = RectangleF.Empty;

            // Only the size is taken from the image; its position is set per alignment below, and
            // with no image the rectangle stays empty.
            if (Image != null)
                _imageBounds.Size = Image.Size;

            SizeF textSize = new SizeF(0, 0);
            if (IsTextShown)
            {
                // The cloned format is configured with the stored alignments and disposed after
                // measuring.
                using (StringFormat sf = (StringFormat)StringFormat.GenericDefault.Clone())
                {
                    sf.LineAlignment = _textLineAlignment;
                    sf.Alignment = _textAlignment;
                    sf.FormatFlags = 0;

                    // An empty client rectangle means no width limit, so the text is measured on
                    // one unconstrained line.
                    if (Rectangle.Empty == clientRect)
                    {
                        textSize = g.MeasureString(Text, Font);
                    }
                    else if (_imageAlignment == ImageAlignment.Bottom || _imageAlignment == ImageAlignment.Top)
                    {
                        // With the icon above or below, the text may use the full client width,
                        // less the scroll bar width when the scroll button is visible.
                        textSize = g.MeasureString(Text, Font, (int)clientRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0), sf);
                    }
                    else
                    {
                        // Side-by-side layouts leave the text what remains after the icon, its
                        // padding and both outer paddings. Example: icon 16 wide, padding 15 gives
                        // 31 + 30 = 61, so a 220-wide client leaves 159 for the text.
                        int imageWidth = (Image == null ? 0 : (Image.Width + HorizontalPadding));
                        int width = imageWidth + 2 * HorizontalPadding;
                        textSize = g.MeasureString(Text, Font,
                            (int)clientRect.Width - (width + (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0)),
                            sf);
                    }
                }
            }

            _textBounds.Size = textSize;

            //fix layout
            switch (_imageAlignment)
            {
                // Icon first, then text: icon width plus padding, text width and one trailing
                // padding, but never narrower than the client. Example: 31 + 100 + 15 = 146,
                // widened to 220.
                case ImageAlignment.Left:
                    {
                        size.Width = (Image == null ? 0 : (Image.Width + HorizontalPadding)) + _textBounds.Width + HorizontalPadding;
                        size.Width = Math.Max(size.Width, clientRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));

                        // The icon sits at the left padding and the text starts exactly at the
                        // icon's right edge.
                        _imageBounds.Offset(HorizontalPadding, VerticalPadding);
                        _textBounds.Offset(_imageBounds.Right, VerticalPadding);
                        // Text height is raised to at least the icon height so both share one row
                        // height.
                        _textBounds.Height = Math.Max(_textBounds.Height, _imageBounds.Height);

                        switch (_textAlignment)
                        {
                            case StringAlignment.Near:
                                SizeHitTest = new SizeF(textSize.Width + _imageBounds.Width + HorizontalPadding, _textBounds.Height);
                                break;
                            case StringAlignment.Center:
                                {
                                    // Right edge of centered text: half the unused width plus the
                                    // text width. Example: width 100, text 60 gives 20 + 60 = 80.
                                    float textWidth = ((_textBounds.Width - textSize.Width) / 2f) + textSize.Width;
                                    SizeHitTest = new SizeF(textWidth + _imageBounds.Width + HorizontalPadding, _textBounds.Height);
                                    break;
                                }
                            case StringAlignment.Far:
                                SizeHitTest = size;
                                break;
                        }
                    }
                    break;

                // Icon above text: the width fits whichever of the two is wider, and the icon is
                // centered horizontally.
                case ImageAlignment.Top:
                    {
                        size.Width = Math.Max(Image == null ? 0 : (Image.Width + HorizontalPadding), _textBounds.Width + 2 * HorizontalPadding);
                        size.Width = Math.Max(size.Width, clientRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));

                        _imageBounds.X = (size.Width - _imageBounds.Width) / 2f;
                        _imageBounds.Y = VerticalPadding;
                        _textBounds.Width = size.Width;

                        // Y was zero after the reset, so the text starts below the icon with a gap
                        // of two vertical paddings.
                        _textBounds.Y += _imageBounds.Height + 2 * VerticalPadding;

                        // The horizontal hit span starts as the icon's span and is widened below
                        // toward where the aligned text lies.
                        var pointHitTest = _imageBounds.X;
                        var widthHitTest = _imageBounds.Width;
                        var heightHitTest = size.Height;

                        switch (_textAlignment)
                        {
                            case StringAlignment.Near:
                                pointHitTest = HorizontalPadding;
                                if ((pointHitTest + textSize.Width) > _imageBounds.Right)
                                    widthHitTest = textSize.Width;
                                else
                                    widthHitTest = _imageBounds.Right - pointHitTest;
                                break;
                            case StringAlignment.Center:
                            {
                                // Centered text wider than the icon takes over the span. Example:
                                // width 220, text 60 gives 80, left of a 16-wide icon at 102, so
                                // the span becomes 80 to 140.
                                float pointHitTestCenter = (size.Width - textSize.Width) / 2f;
                                if (pointHitTestCenter < pointHitTest)
                                {
                                    pointHitTest = pointHitTestCenter;
                                    widthHitTest = textSize.Width;
                                }
                                break;
                            }
                            case StringAlignment.Far:
                                // Far text ends one padding before the right edge, and the span
                                // then runs to the full width.
                                float pointHitTestFar = size.Width - HorizontalPadding - textSize.Width;
                                if (pointHitTestFar < pointHitTest)
                                    pointHitTest = pointHitTestFar;
                                widthHitTest = size.Width - pointHitTest;
                                break;
                        }

                        SizeHitTest = new SizeF(widthHitTest, heightHitTest);
                    }
                    break;

                case ImageAlignment.Right:
                    {
                        // Text first, icon on the right: icon width plus padding, text width and
                        // two outer paddings, never narrower than the client.
                        size.Width = (Image == null ? 0 : (Image.Width + HorizontalPadding)) + _textBounds.Width + 2 * HorizontalPadding;
                        size.Width = Math.Max(size.Width, clientRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));

                        // The icon is anchored to the button's right edge, pulled in by the
                        // padding, its own width and one extra pixel.
                        _imageBounds.X = size.Width;
                        _imageBounds.Offset(-(HorizontalPadding + _imageBounds.Width + 1), VerticalPadding);

                        // The text starts at the left padding and its rectangle spans the whole
                        // width, at least as tall as the icon.
                        _textBounds.X = HorizontalPadding;
                        _textBounds.Y = VerticalPadding;
                        _textBounds.Height = Math.Max(_textBounds.Height, _imageBounds.Height);
                        _textBounds.Width = size.Width;

                        switch (_textAlignment)
                        {
                            case StringAlignment.Near:
                                SizeHitTest = size;
                                break;
                            case StringAlignment.Center:
                                var widthHitTest = ((_textBounds.Width - textSize.Width) / 2f) + textSize.Width + _imageBounds.Width + HorizontalPadding;
                                var heightHitTest = _textBounds.Height;
                                SizeHitTest = new SizeF(widthHitTest, heightHitTest);
                                break;
                            case StringAlignment.Far:
                                widthHitTest = textSize.Width + _imageBounds.Width + HorizontalPadding;
                                SizeHitTest = new SizeF(widthHitTest, _textBounds.Height);
                                break;
                        }
                    }
                    break;

                // Mirror of the Top case: the text sits at the top padding and the icon goes below
                // it, two vertical paddings lower.
                case ImageAlignment.Bottom:
                    {
                        size.Width = Math.Max(Image == null ? 0 : (Image.Width + HorizontalPadding), _textBounds.Width + 2 * HorizontalPadding);
                        size.Width = Math.Max(size.Width, clientRect.Width - (ScrollButtonVisible ? SystemInformation.VerticalScrollBarWidth : 0));

                        _imageBounds.X = (size.Width - _imageBounds.Width) / 2f;
                        _imageBounds.Y = _textBounds.Height + 2 * VerticalPadding;
                        _textBounds.Width = size.Width;

                        _textBounds.Y = VerticalPadding;

                        var pointHitTest = _imageBounds.X;
                        var widthHitTest = _imageBounds.Width;
                        var heightHitTest = size.Height;

                        switch (_textAlignment)
                        {
                            case StringAlignment.Near:
                                pointHitTest = HorizontalPadding;
                                if ((pointHitTest + textSize.Width) > _imageBounds.Right)
                                    widthHitTest = textSize.Width;
                                else
                                    widthHitTest = _imageBounds.Right - pointHitTest;
                                break;
                            case StringAlignment.Center:
                                {
                                    float pointHitTestCenter = (size.Width - textSize.Width) / 2f;
                                    if (pointHitTestCenter < pointHitTest)
                                    {
                                        pointHitTest = pointHitTestCenter;
                                        widthHitTest = textSize.Width;
                                    }
                                    break;
                                }
                            case StringAlignment.Far:
                                float pointHitTestFar = size.Width - HorizontalPadding - textSize.Width;
                                if (pointHitTestFar < pointHitTest)
                                    pointHitTest = pointHitTestFar;
                                widthHitTest = size.Width - pointHitTest;
                                break;
                        }

                        SizeHitTest = new SizeF(widthHitTest, heightHitTest);
                    }
                    break;
            }

            // Whatever the alignment switches set, the hit-test area ends up as the whole computed
            // size anchored at the origin.
            PointHitTest = new PointF(0, 0);

            // The stored size is also the return value.
            Size = size;
            SizeHitTest = size;
            return Size;
        }

        internal override void Draw(Graphics g, PointF parentLocation)
        {
            // The tool rectangle is moved into the parent's coordinates, and drawing is skipped
            // when it lies outside the visible clip.
            RectangleF toolBounds = ToolBounds;
            toolBounds.Offset(parentLocation);

            if (!g.IsVisible(toolBounds))
                return;

            RectangleF iconBounds = _imageBounds;
            RectangleF textBounds = _textBounds;
            textBounds.Height = toolBounds.Height - 2; // to decrease textBounds for the selection border
            // The stored rectangles are relative to the tool, so they are shifted by the same
            // location.
            iconBounds.Offset(toolBounds.Location);
            textBounds.Offset(toolBounds.Location);

            // draw background
            if (Checked || Pressed)
            {
                // Checked or pressed takes precedence over hover; with none of these states the
                // background is left unpainted.
                using (var brush = new SolidBrush(PressColor))
                {
                    g.FillRectangle(brush, Rectangle.Round(toolBounds));
                }
            }
            else if (Hover)
            {
                using (var brush = new SolidBrush(HoverColor))
                {
                    g.FillRectangle(brush, Rectangle.Round(toolBounds));
                }
            }

            // draw icon
            if (Image != null)
            {
                // The icon is recentered vertically in the tool, overriding the Y from CalcSize.
                // Integer halving of the image height: tool at 0, height 40, icon 16 gives 20 - 8
                // = 12.
                iconBounds.Y = toolBounds.Y + toolBounds.Height / 2f - Image.Height / 2;
                Point ptIcon = new Point((int)Math.Round(iconBounds.Left), (int)Math.Round(iconBounds.Top));
                // A disabled button draws the icon grayed through ControlPaint instead of in
                // color.
                if (Enabled)
                    g.DrawImage(Image, new Rectangle(ptIcon, Image.Size));
                else
                    ControlPaint.DrawImageDisabled(g, Image, ptIcon.X, ptIcon.Y, Color.Transparent);
            }

            if (!IsTextShown)
                return;

            // Text is always drawn on one line, vertically centered and left-aligned, whatever
            // alignment was used for measuring.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            using (StringFormat sf = (StringFormat)StringFormat.GenericDefault.Clone())
            {
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Near;
                sf.FormatFlags = StringFormatFlags.NoWrap;

                // The text rectangle is stretched to the tool's right edge. Example: tool at 0,
                // width 220, text at 46 gives 174.
                textBounds.Width = toolBounds.Width + toolBounds.X - textBounds.X;
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    g.DrawString(Text, Font, brush, textBounds, sf);
                }
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_GETOBJECT)
            {
                // Only this message with an LParam of -25 gets the provider result; other values
                // fall through to the base handler.
                if (m.LParam.ToInt64() == -25)
                {
                    m.Result = AccessibilityProviderHost.Instance.GetProviderResult(m.WParam, m.LParam, "UIAutomationProviders.HoverToolButtonProvider", this);
                    return;
                }
            }
            base.WndProc(ref m);
        }
    }
}
