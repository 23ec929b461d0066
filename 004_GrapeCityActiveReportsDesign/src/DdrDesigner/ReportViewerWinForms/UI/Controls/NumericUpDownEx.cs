/*
 * An integer spin editor built on ButtonEditBaseEx. The inner TextBox holds the text, and Value
 * parses it and clamps it to Minimum..Maximum on every read and write. Up and down buttons are
 * painted in the button area. Pressing one steps once and starts a timer that keeps stepping,
 * faster the longer the button is held; the arrow keys also step. Keystrokes are limited to
 * digits, minus and backspace. The TextBox's Validating and TextChanged events are re-raised as
 * this control's own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NumericUpDownEx : ButtonEditBaseEx, ILayoutControl, ILayoutIndentable
    {
        /// <summary>
        /// The whole string must be an optional minus followed by digits; anything else, such as
        /// "12a" or "-", reads as Minimum.
        /// </summary>
        private static readonly Regex MatchValidValue = new Regex("^[-]?[0-9]+$",
            RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Checks one character at a time, so a minus can be typed anywhere. A result like "5-3"
        /// then fails MatchValidValue and reads as Minimum.
        /// </summary>
        private static readonly Regex MatchValidKey = new Regex("[0-9-]",
            RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Copies made from the resources, owned by this control and disposed in Dispose.
        /// </summary>
        private readonly Image _buttonUpBitmap;
        private readonly Image _buttonDownBitmap;
        private readonly Timer _timer = new Timer();
        private NumericDirection _direction;
        private int _tickCount;
        /// <summary>
        /// Set from the pointer position on a left mouse down and cleared on a left mouse up; they
        /// select the pressed look of each button.
        /// </summary>
        internal bool isUpPressed;
        internal bool isDownPressed;
        private readonly NumericUpDownInfo _controlInfo;

        /// <summary>
        /// With the defaults, the range is 0..100 and the step is 1.
        /// </summary>
        public int Maximum { get; set; } = 100;

        public int Increment { get; set; } = 1;

        public NumericUpDownEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
            : base(serviceProvider, themeManager)
        {
            _timer.Tick += Tick;
            TextBox.Validating += TextBoxValidating;
            TextBox.KeyPress += TextBox_KeyPress;
            TextBox.KeyDown += TextBox_KeyDown;
            TextBox.TextChanged += TextBox_TextChanged;

            _buttonUpBitmap = new Bitmap(CommonResources.SpinUp);
            ((Bitmap)_buttonUpBitmap).MakeTransparent();
            _buttonDownBitmap = new Bitmap(CommonResources.SpinDown);
            ((Bitmap)_buttonDownBitmap).MakeTransparent();
            Flat = true;
            var controlRenderring = new ControlRendering(serviceProvider, themeManager);
            // Throws when the rendering returns a ControlInfo of a different type for this
            // control.
            _controlInfo = controlRenderring.ControlInfo(typeof(NumericUpDownEx)) as NumericUpDownInfo ??
                           throw new Exception("Expected to be able to get a NumericUpDownInfo");
            TextBox.Font = _controlInfo.Font;
            Height = _controlInfo.Height;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the bitmaps and unhooks Tick only when disposing is true.
            if (disposing)
            {
                if (_buttonUpBitmap != null)
                    _buttonUpBitmap.Dispose();
                if (_buttonDownBitmap != null)
                    _buttonDownBitmap.Dispose();
                if (_timer != null)
                    _timer.Tick -= Tick;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads and writes the TextBox directly with no clamping; only Value clamps.
        /// </summary>
        public override string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        /// <summary>
        /// Compares screen coordinates with Cursor.Position, so the check works outside mouse event
        /// handlers, for example while painting.
        /// </summary>
        private bool IsUpMouseOver
        {
            get { return RectangleToScreen(GetUpButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position); }
        }

        private bool IsDownMouseOver
        {
            get { return RectangleToScreen(GetDownButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position); }
        }

        public int Minimum { get; set; } = 0;

        /// <summary>
        /// Each read re-parses the text. The setter clamps, writes the text and moves the caret to
        /// the start; with Maximum 100, setting 250 writes "100".
        /// </summary>
        public int Value
        {
            get { return ConvertToValidValue(TextBox.Text); }
            set
            {
                TextBox.Text = ConvertToValidValue(value.ToString()).ToString(System.Globalization.CultureInfo.CurrentUICulture);
                SetCaret();
            }
        }

        /// <summary>
        /// Starts from Minimum, which is the result for text that fails the pattern. With the
        /// defaults, 150 gives 100, -5 gives 0 and 42 stays 42.
        /// </summary>
        private int ConvertToValidValue(string strValue)
        {
            var val = Minimum;
            if (MatchValidValue.IsMatch(strValue))
            {
                if (int.TryParse(strValue, out val))
                {
                    if (val > Maximum)
                    {
                        val = Maximum;
                    }
                    else if (val < Minimum)
                    {
                        val = Minimum;
                    }
                }
                else
                {
                    // Number is too big for int.
                    val = Maximum;
                }
            }

            return val;
        }

        /// <summary>
        /// Clears any selection and puts the caret at the start.
        /// </summary>
        private void SetCaret()
        {
            TextBox.SelectionStart = 0;
            TextBox.SelectionLength = 0;
        }

        /// <summary>
        /// Comparing Maximum - Increment with cur, rather than cur + Increment with Maximum, keeps
        /// the sum from overflowing. Example with Maximum 100 and step 1: 98 becomes 99, and 99
        /// becomes 100.
        /// </summary>
        private void DoUp()
        {
            var cur = Value;
            if (Maximum - Increment > cur)
            {
                cur += Increment;
            }
            else
            {
                cur = Maximum;
            }

            Value = cur;
        }

        /// <summary>
        /// The mirror of DoUp: with Minimum 0 and step 1, 2 becomes 1 and 1 becomes 0.
        /// </summary>
        private void DoDown()
        {
            var cur = Value;
            if (Minimum + Increment < cur)
            {
                cur -= Increment;
            }
            else
            {
                cur = Minimum;
            }

            Value = cur;
        }

        /// <summary>
        /// Example with a 20 px button area: the up button is 9 px tall when flat, or 10 px
        /// otherwise, starting at the top.
        /// </summary>
        private Rectangle GetUpButtonRect(Rectangle clientRect, bool flat)
        {
            var rect = ControlRendering.GetButtonRect(clientRect, flat, ButtonWidth);
            var upButtonHeight = (rect.Height / 2) - 1;
            return flat
                ? new Rectangle(rect.X, rect.Y, rect.Width, upButtonHeight)
                : new Rectangle(rect.X, rect.Y, rect.Width, upButtonHeight + 1);
        }

        /// <summary>
        /// For the same 20 px area, the flat down button starts 12 px down and is 8 px tall, or 11
        /// px down and 9 px tall otherwise, leaving a gap below the up button.
        /// </summary>
        private Rectangle GetDownButtonRect(Rectangle clientRect, bool flat)
        {
            var rect = ControlRendering.GetButtonRect(clientRect, flat, ButtonWidth);
            var upButtonHeight = (rect.Height / 2) + 2;
            return flat
                ? new Rectangle(rect.X, rect.Y + upButtonHeight, rect.Width, rect.Height - upButtonHeight)
                : new Rectangle(rect.X, rect.Y + upButtonHeight - 1, rect.Width, rect.Height - upButtonHeight + 1);
        }

        /// <summary>
        /// Paints in this order: optional background, the disabled mask, the border, both buttons,
        /// the text, then the hover outline.
        /// </summary>
        private void DrawNumericUpDown(Graphics g, Rectangle rect, string text, Font font, Color foreColor,
            Color backColor,
            bool isEnabled, bool isMouseOver, bool isUpMouseOver, bool isDownMouseOver, bool isUpPressed,
            bool isDownPressed,
            bool isFocused,
            bool flat, bool fillContent, Image buttonUpBitmap, Image buttonDownBitmap)
        {
            // While enabled, the painted text is emptied so that only the TextBox shows the
            // number. When disabled, the text is painted in ControlDark over the mask.
            if (isEnabled)
            {
                text = string.Empty;
            }

            if (fillContent)
            {
                using (var backgroundBrush = new SolidBrush(backColor))
                {
                    g.FillRectangle(backgroundBrush, rect);
                }
            }

            if (!isEnabled)
            {
                // Draw a mask to hide a text
                using (var brush = new SolidBrush(SystemColors.Control))
                {
                    var hidingTextRectangle = rect;
                    hidingTextRectangle.X += 2;
                    hidingTextRectangle.Y += 2;
                    hidingTextRectangle.Height -= 3;
                    hidingTextRectangle.Width -= 2;
                    g.FillRectangle(brush, hidingTextRectangle);
                }
            }

            var rectUp = GetUpButtonRect(rect, flat);
            var rectDown = GetDownButtonRect(rect, flat);

            // Draw numerics
            if (flat)
            {
                var penColor = ControlRendering.Colors.ControlDark;
                if (isFocused)
                {
                    penColor = ControlRendering.Colors.SelectedText;
                }

                using (var focusPen = new Pen(penColor))
                {
                    g.DrawRectangle(focusPen, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
            else
            {
                // The enlarged rectangle is also used for the text and the hover outline drawn
                // later.
                rect.Width += 1;
                rect.Height += 1;
                ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Sunken);
            }


            // The buttons are drawn only when both bitmaps exist. Each is highlighted when hovered
            // or when the control has focus.
            if (buttonUpBitmap != null && buttonDownBitmap != null)
                ControlRendering.DrawButton(g, rectUp, buttonUpBitmap, isUpPressed, isUpMouseOver || isFocused,
                    isUpMouseOver, isEnabled, flat, ControlRendering.Colors);

            if (buttonUpBitmap != null && buttonDownBitmap != null)
                ControlRendering.DrawButton(g, rectDown, buttonDownBitmap, isDownPressed, isDownMouseOver || isFocused,
                    isDownMouseOver, isEnabled, flat, ControlRendering.Colors);

            // Draw text
            if (text != null)
            {
                var color = foreColor;
                if (!isEnabled)
                {
                    color = ControlRendering.Colors.ControlDark;
                }

                using (var stringFormat = new StringFormat())
                {
                    using (var brush = new SolidBrush(color))
                    {
                        stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                        stringFormat.LineAlignment = StringAlignment.Center;
                        g.DrawString(text, font, brush, rect, stringFormat);
                    }
                }
            }

            if (isMouseOver)
            {
                g.DrawRectangle(ControlRendering.Pens.SelectedText, rect);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // fillContent is false, so no background is painted here.
            DrawNumericUpDown(g, GetPaintRect(), Text, Font, ForeColor, BackColor
                , Enabled, IsMouseOver, IsUpMouseOver, IsDownMouseOver
                , isUpPressed, isDownPressed, Focused, Flat, false, _buttonUpBitmap, _buttonDownBitmap);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A left press on a button steps once at once, remembers the direction and starts the
            // repeat at 300 ms. Any left press focuses and repaints the control.
            if ((e.Button & MouseButtons.Left) > 0)
            {
                if (IsMouseOverButton)
                {
                    if (IsUpMouseOver)
                    {
                        _direction = NumericDirection.Up;
                        DoUp();
                    }

                    if (IsDownMouseOver)
                    {
                        _direction = NumericDirection.Down;
                        DoDown();
                    }

                    _tickCount = 0;
                    _timer.Interval = 300;
                    _timer.Enabled = true;
                    isUpPressed = IsUpMouseOver;
                    isDownPressed = IsDownMouseOver;
                }

                Focus();
                Invalidate();
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Releasing the left button stops the repeat and clears the pressed look, even if the
            // pointer has left the button.
            if ((e.Button & MouseButtons.Left) > 0)
            {
                isUpPressed = false;
                isDownPressed = false;
                _timer.Enabled = false;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Repaints on every move so the hover highlights follow the pointer.
            Invalidate();
        }

        private void TextBoxValidating(object sender, CancelEventArgs e)
        {
            OnValidating(e);
        }

        private static void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 8 is backspace and is let through. Other characters that aren't a digit or
            // minus are suppressed.
            if (e.KeyChar == 8)
            {
                return;
            }

            var isValid = MatchValidKey.IsMatch(e.KeyChar.ToString(System.Globalization.CultureInfo.CurrentUICulture));
            e.Handled = !isValid;
        }

        public event EventHandler TextChanged;

        /// <summary>
        /// Raises only the TextChanged event declared in this class; base.OnTextChanged isn't
        /// called.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }

        /// <summary>
        /// After the press's own step, ticks 1 to 3 fire 300 ms apart, ticks 4 to 11 fire 100 ms
        /// apart, and later ticks fire 30 ms apart, all in the remembered direction.
        /// </summary>
        private void Tick(object sender, EventArgs e)
        {
            if (_direction == NumericDirection.Up)
                DoUp();
            else
                DoDown();

            _tickCount++;
            if (_tickCount > 2 && _timer.Interval == 300)
                _timer.Interval = 100;

            if (_tickCount > 10 && _timer.Interval == 100)
                _timer.Interval = 30;
        }

        public ControlInfo ControlInfo
        {
            get { return _controlInfo; }
        }

        public int Indentions { get; set; }

        /// <summary>
        /// The arrow keys step the value and are marked handled, so they aren't processed further.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                DoUp();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Down)
            {
                DoDown();
                e.Handled = true;
            }
        }
    }
}
