/*
 * Draws a button itself as a vertical gradient fill (a rectangle, or an ellipse when RoundStyle is
 * set) with a border, an optional image and centred text. Theme colours come in through
 * GetElements, whose callbacks fill nullable override fields. The private colour properties fall
 * back to the designer-set Normal, Checked and Border colours when no override is stored. OnPaint
 * picks the fill, border and text colours from the enabled, checked, pressed and hover state,
 * which the focus and mouse overrides track and repaint. When LongClickInterval is positive,
 * holding the mouse button repeats Click from a timer instead of raising one click on release.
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
    internal sealed class FlatButton : Button, IColorableControl
    {
        private Color _borderColor;
        private Color _hotEndColor;
        private Color _hotStartColor;
        private Color _normalEndColor;
        private Color _normalStartColor;
        /// <summary>
        /// Theme overrides; null means the matching private property (DisabledColors,
        /// PressedBorderColor and so on) computes a fallback from the public colours.
        /// </summary>
        private Color? _disabledBorderColor;
        private Color? _pressedBorderColor;
        private GradientColors? _enabledColors;
        private GradientColors? _disabledColors;
        private GradientColors? _pressedColors;
        private GradientColors? _checkedColors;
        private bool _checked;
        private bool _hotTrack;
        private bool _isHovering;
        private bool _isPressed;
        private bool _roundStyle;
        private Color _textDisabledColor = ControlPaint.LightLight(SystemColors.ControlText);
        private Color _textColor = SystemColors.ControlText;
        private Point _textOffset;
        private Timer _timer;
        private ToolTip _toolTip;
        private string _toolTipText;

        public FlatButton()
        {
            // UserPaint with AllPaintingInWmPaint makes OnPaint draw the whole control, double
            // buffering avoids flicker, and ResizeRedraw repaints on every size change.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            CheckedBorderColor = ProfessionalColors.MenuItemBorder;
            CheckedStartColor = ProfessionalColors.ButtonSelectedGradientBegin;
            CheckedEndColor = ProfessionalColors.ButtonSelectedGradientEnd;
        }

        /// <summary>
        /// Each background callback stores one colour as a flat gradient (start equals end). Only
        /// the Button border goes through BorderColor, which invalidates; the other callbacks just
        /// store the value, so it shows on the next repaint.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() => new ColorableElement[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Button,
                    ElementType = ElementType.Background,
                    ApplyColor = c => _enabledColors = new GradientColors(c)
                },
                new ColorableElement
                {
                    ControlType = ControlType.Button,
                    ElementType = ElementType.Text,
                    ApplyColor = c => _textColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.Button,
                    ElementType = ElementType.Border,
                    ApplyColor = c => BorderColor = c
                },

                new ColorableElement
                {
                    ControlType = ControlType.ButtonDisabled,
                    ElementType = ElementType.Background,
                    ApplyColor = c => _disabledColors = new GradientColors(c)
                },
                new ColorableElement
                {
                    ControlType = ControlType.ButtonDisabled,
                    ElementType = ElementType.Text,
                    ApplyColor = c => _textDisabledColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.ButtonDisabled,
                    ElementType = ElementType.Border,
                    ApplyColor = c => _disabledBorderColor = c
                },

                new ColorableElement
                {
                    ControlType = ControlType.ButtonChecked,
                    ElementType = ElementType.Background,
                    ApplyColor = c => _checkedColors = new GradientColors(c)
                },
                new ColorableElement
                {
                    ControlType = ControlType.ButtonChecked,
                    ElementType = ElementType.Border,
                    ApplyColor = c => CheckedBorderColor = c
                },

                new ColorableElement
                {
                    ControlType = ControlType.ButtonPressed,
                    ElementType = ElementType.Background,
                    ApplyColor = c => _pressedColors = new GradientColors(c)
                },
                new ColorableElement
                {
                    ControlType = ControlType.ButtonPressed,
                    ElementType = ElementType.Border,
                    ApplyColor = c => _pressedBorderColor = c
                },
            };

        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        public Action<IColorableControl> ReApplyColors { get; set; }
        public bool CheckBoxBehavior { get; set; } = false;

        public bool Checked
        {
            get => _checked;
            set
            {
                // For a plain button the value is ignored, so the toggle in OnClick has no effect
                // unless CheckBoxBehavior is set.
                if (!CheckBoxBehavior)
                {
                    return;
                }

                _checked = value;
                Invalidate();
            }
        }

        public Color CheckedStartColor { get; set; }

        public Color CheckedEndColor { get; set; }

        public Color CheckedBorderColor { get; set; }

        public Color BorderColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        public Color NormalStartColor
        {
            get => _normalStartColor;
            set
            {
                _normalStartColor = value;
                Invalidate();
            }
        }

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

        public string ToolTipText
        {
            get => _toolTipText;
            set
            {
                _toolTipText = value;
                if (string.IsNullOrEmpty(_toolTipText))
                {
                    DisposeToolTip();
                }
                else
                {
                    // The tooltip is created on the first non-empty text and reused afterwards;
                    // setting null or empty disposes it.
                    _toolTip ??= new ToolTip();
                    _toolTip.SetToolTip(this, _toolTipText);
                }
            }
        }

        /// <summary>
        /// A value above zero turns on repeat-click mode and is used as the timer interval in
        /// milliseconds; zero or less gives normal click behaviour.
        /// </summary>
        public int LongClickInterval { get; set; }

        private GradientColors EnabledColors => _enabledColors ?? new GradientColors(NormalStartColor, NormalEndColor);
        private GradientColors DisabledColors => _disabledColors ?? new GradientColors(NormalStartColor);
        private GradientColors CheckedColors => _checkedColors ?? new GradientColors(CheckedStartColor, CheckedEndColor);
        /// <summary>
        /// With no theme override, the pressed gradient swaps the normal start and end colours, so
        /// a white-to-grey button becomes grey-to-white while held.
        /// </summary>
        private GradientColors PressedColors => _pressedColors ?? new GradientColors(NormalEndColor, NormalStartColor);
        private Color DisabledBorderColor => _disabledBorderColor ?? ControlPaint.LightLight(BorderColor);
        private Color PressedBorderColor => _pressedBorderColor ?? ControlPaint.Light(BorderColor);

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
            {
                return;
            }

            var buttonRect = new Rectangle(Point.Empty, Size);
            // The outline rectangle is one pixel smaller because a one-pixel pen draws a w-wide
            // rectangle across w+1 pixels; on an 80x24 button, 79x23 keeps the right and bottom
            // edges at x=79 and y=23, inside the control.
            var shadowRect = buttonRect;
            shadowRect.Width -= 1;
            shadowRect.Height -= 1;
            Point imageLocation;

            // Clearing to BackColor first makes the corners outside the ellipse show the back
            // colour in RoundStyle.
            using (Brush brush = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(brush, buttonRect);
            }

            DrawBackground(e.Graphics, GetGradientColors(), shadowRect);

            using (Pen pen = new Pen(GetBorderColor()))
            {
                if (RoundStyle)
                {
                    // Anti-aliasing is switched on only for the ellipse; saving and restoring the
                    // graphics state leaves the rest of the drawing unaffected.
                    GraphicsState state = e.Graphics.Save();
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.DrawEllipse(pen, shadowRect);
                    e.Graphics.Restore(state);
                }
                else
                {
                    e.Graphics.DrawRectangle(pen, shadowRect);
                }
            }

            imageLocation = Point.Empty;
            if (Image != null)
            {
                // Without text the image is centred. With text it sits at the left, using its
                // vertical margin on both axes: Height 24 and a 16-pixel image give (4, 4).
                imageLocation = string.IsNullOrEmpty(Text)
                    ? new Point((int)Math.Floor((double)(Width / 2f - Image.Width / 2f)), 
                                (int)Math.Floor((double)(Height / 2f - Image.Height / 2f)))
                    : new Point((int)Math.Floor((double)(Height / 2f - Image.Height / 2f)), 
                                (int)Math.Floor((double)(Height / 2f - Image.Height / 2f)));

                e.Graphics.DrawImage(Image, imageLocation);
            }

            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            using (Brush brush = new SolidBrush(GetTextColor()))
            {
                // Show renders an & mnemonic as an underline, and EllipsisWord trims text that
                // does not fit at a word boundary with an ellipsis.
                var format = new StringFormat
                {
                    HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show,
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisWord
                };

                Rectangle layoutRect;
                if (Image != null)
                {
                    // The text area starts after the image plus the same margin again on its
                    // right, e.g. 4*2+16 = 24, and the text is centred in the remaining width.
                    int leftHalfOfControl = imageLocation.X * 2 + Image.Width;
                    layoutRect = new Rectangle(leftHalfOfControl, 
                                               buttonRect.Y, 
                                               buttonRect.Width - leftHalfOfControl, 
                                               buttonRect.Height);
                }
                else
                {
                    layoutRect = buttonRect;
                }

                e.Graphics.DrawString(Text, Font, brush, layoutRect, format);
            }
        }

        /// <summary>
        /// Precedence is disabled, then checked, then pressed, then normal; hovering never changes
        /// the fill.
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
            // Hover counts only while unchecked. An enabled, unchecked, hovered button that is not
            // pressed fails the test below and gets DisabledBorderColor; pressing it brings back
            // PressedBorderColor.
            var isHovering = _isHovering && !Checked;

            if (Enabled && (!isHovering || _isPressed))
            {
                if (Checked)
                {
                    return CheckedBorderColor;
                }

                return _isPressed ? PressedBorderColor : BorderColor;
            }

            return DisabledBorderColor;
        }

        private Color GetTextColor()
        {
            return !Enabled ? _textDisabledColor : _textColor;
        }

        private void DrawBackground(Graphics g, GradientColors colors, Rectangle layoutRect)
        {
            // A LinearGradientBrush cannot be built from an empty rectangle, which a control
            // smaller than 1x1 would produce here.
            if (layoutRect.Width <= 0 || layoutRect.Height <= 0)
            {
                return;
            }

            using (var brush = new LinearGradientBrush(layoutRect, colors.Start, colors.End, LinearGradientMode.Vertical))
            {
                // A focus of 0.90 makes the gradient reach End about 90% of the way down and shift
                // back toward Start below that.
                brush.SetSigmaBellShape(0.90f);
                if (RoundStyle)
                {
                    g.FillEllipse(brush, layoutRect);
                }
                else
                {
                    g.FillRectangle(brush, layoutRect);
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

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);
            // Only the first move after entering repaints; later moves keep the flag and skip the
            // redraw.
            if (_isHovering)
            {
                return;
            }

            _isHovering = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!_isHovering)
            {
                return;
            }

            _isHovering = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);

            if (LongClickEnabled)
            {
                // Any running timer is released first, so a second mouse-down before mouse-up
                // leaves only one timer repeating.
                DisposeTimer();
                _timer = new Timer { Interval = LongClickInterval };
                _timer.Tick += OnLongClickTimerTick;
                // Calling the tick handler directly raises the first click at once instead of
                // after one interval.
                OnLongClickTimerTick(this, mevent);
                _timer.Start();
            }

            if (_isPressed)
            {
                return;
            }

            _isPressed = true;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // Stopping the timer on release ends the repeated clicks before the pressed state is
            // cleared.
            DisposeTimer();
            base.OnMouseUp(mevent);
            if (!_isPressed)
            {
                return;
            }

            _isPressed = false;
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            // In repeat mode the timer has already raised the clicks, so the click on release is
            // suppressed and Checked is not toggled.
            if (LongClickEnabled)
            {
                return;
            }

            // Toggling before base.OnClick lets Click handlers read the new Checked value.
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

        private void OnLongClickTimerTick(object sender, EventArgs e)
        {
            // This calls the base OnClick directly because the override above returns early
            // whenever repeat mode is on.
            base.OnClick(e);
        }

        private bool LongClickEnabled => LongClickInterval > 0;

        private void DisposeToolTip()
        {
            if (_toolTip == null)
            {
                return;
            }

            _toolTip.Dispose();
            _toolTip = null;
        }

        private void DisposeTimer()
        {
            if (_timer == null)
            {
                return;
            }

            _timer.Stop();
            // The handler is unhooked before disposal, so the released timer keeps no reference to
            // this button.
            _timer.Tick -= OnLongClickTimerTick;
            _timer.Dispose();
            _timer = null;
        }

        /// <summary>
        /// An immutable pair of gradient end colours; the single-colour constructor gives a flat
        /// fill.
        /// </summary>
        private struct GradientColors
        {
            public readonly Color Start;
            public readonly Color End;

            public GradientColors(Color start, Color end)
            {
                Start = start;
                End = end;
            }

            public GradientColors(Color single) : this(single, single)
            {
            }
        }
    }
}
