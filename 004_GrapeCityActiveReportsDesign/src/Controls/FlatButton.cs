/*
 * Draws a button entirely by hand: it fills BackColor, then a vertical gradient chosen from the
 * current state, then a state-dependent border, then an optional image and centred text. Theme
 * colors arrive through GetElements, whose setters fill nullable override fields; the private
 * color properties fall back to the Normal*, Checked* and BorderColor values while no override has
 * been applied. Mouse handlers keep hover and pressed flags and repaint only when they change.
 * Checked toggles on click only when CheckBoxBehavior is set, and when LongClickInterval is
 * positive, Click is raised from a timer tick instead of by the base button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed partial class FlatButton : Button, IColorableControl
    {
        private partial struct GradientColors
        {
            /// <summary>
            /// With LinearGradientMode.Vertical, Start is the color at the top edge and End the
            /// color toward the bottom.
            /// </summary>
            public GradientColors(Color start, Color end)
            {
                Start = start;
                End = end;
            }

            /// <summary>
            /// Using the same color for both ends gives a flat fill; every theme background setter
            /// in GetElements uses this form.
            /// </summary>
            public GradientColors(Color baseColor)
                : this(baseColor, baseColor) {}
        }

        /// <summary>
        /// UserPaint hands all drawing to OnPaint; DoubleBuffer with AllPaintingInWmPaint paints
        /// off-screen in one pass, and ResizeRedraw repaints the whole control after a size change.
        /// </summary>
        public FlatButton()
        {
            _textDisabledColor = ControlPaint.LightLight(SystemColors.ControlText);
            _textColor = SystemColors.ControlText;
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            CheckedBorderColor = ProfessionalColors.MenuItemBorder;
            CheckedStartColor = ProfessionalColors.ButtonSelectedGradientBegin;
            CheckedEndColor = ProfessionalColors.ButtonSelectedGradientEnd;
        }

        /// <summary>
        /// Each element pairs a state and a part with a setter. Background overrides take
        /// precedence over NormalStartColor/NormalEndColor and the Checked* gradient colors. No
        /// text element exists for the Checked or Pressed states, so those states paint text in the
        /// standard color.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new ColorableElement[]
            {
                new ColorableElement()
                {
                    ControlType = ControlType.Standard, ElementType = ElementType.Background,
                    ApplyColor = c => _enabledColors = new GradientColors(c)
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Standard, ElementType = ElementType.TextColor,
                    ApplyColor = c => _textColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Standard, ElementType = ElementType.Border, ApplyColor = c =>
                        BorderColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Disabled, ElementType = ElementType.Background,
                    ApplyColor = c => _disabledColors = new GradientColors(c)
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Disabled, ElementType = ElementType.TextColor,
                    ApplyColor = c => _textDisabledColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Disabled, ElementType = ElementType.Border,
                    ApplyColor = c => _disabledBorderColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Checked, ElementType = ElementType.Background,
                    ApplyColor = c => _checkedColors = new GradientColors(c)
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Checked, ElementType = ElementType.Border,
                    ApplyColor = c =>
                        CheckedBorderColor = c
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Pressed, ElementType = ElementType.Background,
                    ApplyColor = c => _pressedColors = new GradientColors(c)
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Pressed, ElementType = ElementType.Border,
                    ApplyColor = c => _pressedBorderColor = c
                },
            };
        }

        /// <summary>
        /// The button has no themable children, so theming stops here.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Checked
        {
            get => _checked;
            set
            {
                // Plain buttons ignore the value, so Checked keeps its current value and the
                // toggle in OnClick has no effect.
                if (!CheckBoxBehavior)
                    return;

                _checked = value;
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color CheckedStartColor { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color CheckedEndColor { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color CheckedBorderColor { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color NormalStartColor
        {
            get => _normalStartColor;
            set
            {
                _normalStartColor = value;
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color NormalEndColor
        {
            get => _normalEndColor;
            set
            {
                _normalEndColor = value;
                Invalidate();
            }
        }

        [DefaultValue(false)]
        public bool RoundStyle
        {
            get => _roundStyle;
            set
            {
                _roundStyle = value;
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ToolTipText
        {
            get => _toolTipText;
            set
            {
                _toolTipText = value;
                // A null or empty text releases the tooltip; otherwise one ToolTip is created on
                // first use and reused.
                if (string.IsNullOrEmpty(_toolTipText))
                {
                    DisposeToolTip();
                    return;
                }

                if (_toolTip is null)
                    _toolTip = new ToolTip();

                _toolTip.SetToolTip(this, _toolTipText);
            }
        }

        /// <summary>
        /// Each fallback applies only while its theme override field is null.
        /// </summary>
        private GradientColors EnabledColors => _enabledColors ?? new GradientColors(NormalStartColor, NormalEndColor);

        private GradientColors DisabledColors => _disabledColors ?? new GradientColors(NormalStartColor);

        private GradientColors CheckedColors => _checkedColors ?? new GradientColors(CheckedStartColor, CheckedEndColor);

        /// <summary>
        /// Swapping the normal start and end colors makes a pressed button look inverted.
        /// </summary>
        private GradientColors PressedColors => _pressedColors ?? new GradientColors(NormalEndColor, NormalStartColor);

        /// <summary>
        /// A disabled border is a much lighter version of BorderColor; a pressed border is slightly
        /// lighter.
        /// </summary>
        private Color DisabledBorderColor => _disabledBorderColor ?? ControlPaint.LightLight(BorderColor);

        private Color PressedBorderColor => _pressedBorderColor ?? ControlPaint.Light(BorderColor);

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (!Visible)
                return;

            // The border rectangle is one pixel smaller because a 1-pixel pen draws the right and
            // bottom edges at X+Width and Y+Height. For a 100x28 button the edges land at x=99 and
            // y=27, inside the client area.
            var rect = new Rectangle(Point.Empty, Size);
            var border = rect;
            border.Width--;
            border.Height--;

            Point point;
            // BackColor goes down first so the corners outside the ellipse in RoundStyle are
            // repainted.
            using (var brush = new SolidBrush(BackColor))
            {
                pevent.Graphics.FillRectangle(brush, rect);
            }

            DrawBackground(pevent.Graphics, GetGradientColors(), border);

            using (var pen = new Pen(GetBorderColor()))
            {
                if (RoundStyle)
                {
                    // Saving and restoring the graphics state keeps anti-aliasing limited to the
                    // ellipse.
                    var save = pevent.Graphics.Save();
                    pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    pevent.Graphics.DrawEllipse(pen, border);
                    pevent.Graphics.Restore(save);
                }
                else
                {
                    pevent.Graphics.DrawRectangle(pen, border);
                }
            }

            point = Point.Empty;
            if (Image != null)
            {
                // Without text the image is centred: 100x28 with a 16x16 image gives (42,6). With
                // text the horizontal offset equals the vertical one, so the same image sits at
                // (6,6) near the left edge.
                var newPoint = string.IsNullOrEmpty(Text) ?
                    new Point((int) Math.Floor((Width / 2F) - (Image.Width / 2F)), (int) Math.Floor((Height / 2F) - (Image.Height / 2F))) :
                    new Point((int) Math.Floor((Height / 2F) - (Image.Height / 2F)), (int) Math.Floor((Height / 2F) - (Image.Height / 2F)));
                point = newPoint;
                pevent.Graphics.DrawImage(Image, point);
            }

            if (string.IsNullOrEmpty(Text))
                return;

            using (var brush = new SolidBrush(GetTextColor()))
            {
                // HotkeyPrefix.Show turns an '&' mnemonic into an underline, and EllipsisWord
                // trims overflowing text at a word boundary.
                var stringConfig = new StringFormat
                {
                    HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show,
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisWord
                };

                var textRect = rect;
                if (Image != null)
                {
                    // The text area starts after the image plus a right gap equal to its left gap.
                    // With the image at x=6 and 16 wide, text fills x=28 onward, which is 72
                    // pixels of a 100-pixel width.
                    var imageWidth = (point.X * 2) + Image.Width;
                    textRect = new Rectangle(imageWidth, rect.Y, rect.Width - imageWidth, rect.Height);
                }

                pevent.Graphics.DrawString(Text, Font, brush, textRect, stringConfig);
            }
        }

        /// <summary>
        /// Precedence is disabled, then checked, then pressed, then normal.
        /// </summary>
        private GradientColors GetGradientColors()
        {
            if (!Enabled)
            {
                return DisabledColors;
            }

            if (Checked)
            {
                return CheckedColors;
            }

            return _isPressed ? PressedColors : EnabledColors;
        }

        private Color GetBorderColor()
        {
            // Hovering counts only while the button is not checked. An enabled, unchecked button
            // that is hovered but not pressed falls through to DisabledBorderColor, so hovering
            // shows the lightened border.
            var isFocusedOrHovering = _isHovering && !Checked;
            if (Enabled && (!isFocusedOrHovering || _isPressed))
            {
                if (!Checked)
                {
                    return _isPressed ? PressedBorderColor : BorderColor;
                }
                return CheckedBorderColor;
            }

            return DisabledBorderColor;
        }

        private Color GetTextColor()
        {
            if (!Enabled)
            {
                return _textDisabledColor;
            }

            return _textColor;
        }

        private void DrawBackground(Graphics graphics, GradientColors colors, Rectangle area)
        {
            // A 1x1 button yields a 0x0 border area, and building a LinearGradientBrush from an
            // empty rectangle throws.
            if (area.Width <= 0 || area.Height <= 0)
                return;

            using (var brush = new LinearGradientBrush(area, colors.Start, colors.End, LinearGradientMode.Vertical))
            {
                // The bell-shaped blend reaches pure End at 90% of the height and fades back
                // toward Start near the bottom edge.
                brush.SetSigmaBellShape(0.9F);
                if (RoundStyle)
                {
                    graphics.FillEllipse(brush, area);
                }
                else
                {
                    graphics.FillRectangle(brush, area);
                }
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Hover is set once on the first move, so later moves do not trigger a repaint on
            // every event.
            if (_isHovering)
                return;

            _isHovering = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!_isHovering)
                return;

            _isHovering = false;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The timer is released before anything else, so releasing the mouse stops further
            // long-click ticks.
            DisposeTimer();
            base.OnMouseUp(e);
            if (!_isPressed)
                return;

            _isPressed = false;
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            // With long-click enabled, the base button's Click is swallowed here and raised only
            // by the timer tick.
            if (LongClickEnabled)
                return;

            // The toggle happens before Click is raised, so handlers see the new Checked value.
            Checked = !Checked;
            base.OnClick(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeToolTip();
                DisposeTimer();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Calling base.OnClick directly skips the override, so the LongClickEnabled guard does not
        /// swallow this Click and Checked is not toggled.
        /// </summary>
        private void OnLongClickTimerTick(object sender, EventArgs e)
        {
            base.OnClick(e);
        }

        /// <summary>
        /// Zero or negative intervals disable long-click.
        /// </summary>
        private bool LongClickEnabled => LongClickInterval > 0;

        private void DisposeToolTip()
        {
            if (_toolTip is null)
                return;

            _toolTip.Dispose();
            _toolTip = null;
        }

        /// <summary>
        /// Stopping and unsubscribing before disposing means no tick fires afterwards, and the null
        /// reset makes a repeated call return at once.
        /// </summary>
        private void DisposeTimer()
        {
            if (_timer is null)
                return;

            _timer.Stop();
            _timer.Tick -= OnLongClickTimerTick;
            _timer.Dispose();
            _timer = null;
        }
    }
}
