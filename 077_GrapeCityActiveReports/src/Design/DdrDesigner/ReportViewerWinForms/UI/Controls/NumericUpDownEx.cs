/*
 * Implements an integer spin box on top of ButtonEditBaseEx. The inner TextBox holds the number as
 * text, and Value parses and clamps it between Minimum and Maximum on every read and write. The
 * value moves by Increment through the painted up and down buttons, the Up and Down arrow keys,
 * and a timer that repeats a held button press faster over time. The control paints its own border
 * and buttons and filters typed characters. It re-raises the TextBox's Validating and TextChanged
 * as its own events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NumericUpDownEx : ButtonEditBaseEx, ILayoutControl, ILayoutIndentable
    {

        /// <summary>
        /// Accepts an optional leading minus followed by one or more digits. Anything else,
        /// including an empty string, makes ConvertToValidValue fall back to Minimum.
        /// </summary>
        private static readonly Regex MatchValidValue = new Regex(@"^[-]?[0-9]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Tested against one typed character at a time; only digits and the minus sign match.
        /// </summary>
        private static readonly Regex MatchValidKey = new Regex(@"[0-9-]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Image _buttonUpBitmap;
        private readonly Image _buttonDownBitmap;
        private readonly Timer _timer = new Timer();
        /// <summary>
        /// Direction of the last button press, which each timer tick replays.
        /// </summary>
        private NumericDirection _direction;
        /// <summary>
        /// Ticks since the press, used to shorten the timer interval.
        /// </summary>
        private int _tickCount;
        internal bool isUpPressed;
        internal bool isDownPressed;
        private readonly NumericUpDownInfo _controlInfo;

        /// <summary>
        /// Maximum starts at 100 and Increment at 1; Minimum has no initializer and starts at 0.
        /// </summary>
        public int Maximum { get; set; } = 100;

        public int Increment { get; set; } = 1;

        public NumericUpDownEx(IServiceProvider serviceProvider, IThemeManager theme = null)
            : base(serviceProvider, theme)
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
            var controlRendering = new ControlRendering(serviceProvider, theme);
            // The rendering must return a NumericUpDownInfo for this type. Any other result throws
            // here, before the font and height are applied.
            _controlInfo = controlRendering.ControlInfo(typeof(NumericUpDownEx)) as NumericUpDownInfo
                ?? throw new Exception("Expected to be able to get a NumericUpDownInfo");
            TextBox.Font = _controlInfo.Font;
            Height = _controlInfo.Height;
        }

        /// <summary>
        /// When disposing, releases both button bitmaps and unhooks the tick handler; base disposal
        /// runs in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _buttonUpBitmap?.Dispose();
                _buttonDownBitmap?.Dispose();
                _timer.Tick -= Tick;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text goes straight to the inner TextBox, so reading or setting it skips the clamping
        /// that Value does.
        /// </summary>
        public override string Text
        {
            get
            {
                return TextBox.Text;
            }

            set
            {
                TextBox.Text = value;
            }
        }

        private bool IsUpMouseOver
        {
            get
            {
                // Cursor.Position is in screen coordinates, so the button rectangle is converted
                // to screen coordinates first. This lets the check work outside mouse events, such
                // as during painting.
                return RectangleToScreen(GetUpButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position);
            }
        }

        private bool IsDownMouseOver
        {
            get
            {
                return RectangleToScreen(GetDownButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position);
            }
        }

        public int Minimum
        {
            get;
            set;
        }

        /// <summary>
        /// Reads never fail: text that is not a valid integer reads as Minimum.
        /// </summary>
        public int Value
        {
            get
            {
                return ConvertToValidValue(TextBox.Text);
            }

            set
            {
                // Writes clamp as well. With Minimum 0 and Maximum 100, setting 250 stores "100"
                // and setting -3 stores "0", and the caret then moves to the start.
                TextBox.Text = ConvertToValidValue(value.ToString()).ToString(CultureInfo.CurrentUICulture);
                SetCaret();
            }
        }

        /// <summary>
        /// Parses s and clamps it into range. Text that fails the pattern gives Minimum. Text that
        /// matches but cannot be parsed as an int, such as too many digits, gives Maximum.
        /// </summary>
        private int ConvertToValidValue(string s)
        {
            int val = Minimum;
            if (MatchValidValue.IsMatch(s))
            {
                if (int.TryParse(s, out val))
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
                    val = Maximum;
                }
            }
            return val;
        }

        private void SetCaret()
        {
            TextBox.SelectionStart = 0;
            TextBox.SelectionLength = 0;
        }

        /// <summary>
        /// Steps up by Increment but stops at Maximum. With Maximum 100 and Increment 1, 98 becomes
        /// 99, and 99 becomes 100 because 100 - 1 &gt; 99 is false. Assigning Value clamps again
        /// and rewrites the text.
        /// </summary>
        private void DoUp()
        {
            int temp = Value;
            if (Maximum - Increment > temp)
            {
                temp += Increment;
            }
            else
            {
                temp = Maximum;
            }
            Value = temp;
        }

        /// <summary>
        /// Mirror of DoUp for the lower bound: the value steps down by Increment or lands exactly
        /// on Minimum.
        /// </summary>
        private void DoDown()
        {
            int temp = Value;
            if (Minimum + Increment < temp)
            {
                temp -= Increment;
            }
            else
            {
                temp = Minimum;
            }
            Value = temp;
        }

        /// <summary>
        /// Takes the upper part of the button column. For a 20-pixel-high column, buttonMidY is 9,
        /// so the flat up button is 9 pixels high and the 3D one 10.
        /// </summary>
        private Rectangle GetUpButtonRect(Rectangle rect, bool isFlat)
        {
            Rectangle buttonRect = ControlRendering.GetButtonRect(rect, isFlat, ButtonWidth);
            int buttonMidY = buttonRect.Height / 2 - 1;
            if (isFlat)
            {
                return new Rectangle(buttonRect.X, buttonRect.Y, buttonRect.Width, buttonMidY);
            }
            return new Rectangle(buttonRect.X, buttonRect.Y, buttonRect.Width, buttonMidY + 1);
        }

        /// <summary>
        /// Takes the lower part of the button column. For a 20-pixel-high column, buttonMidY is 12:
        /// the flat down button starts 12 pixels down and is 8 high, and the 3D one starts at 11
        /// and is 9 high. This leaves a gap between the two buttons.
        /// </summary>
        private Rectangle GetDownButtonRect(Rectangle rect, bool isFlat)
        {
            Rectangle buttonRect = ControlRendering.GetButtonRect(rect, isFlat, ButtonWidth);
            int buttonMidY = buttonRect.Height / 2 + 2;
            if (isFlat)
            {
                return new Rectangle(buttonRect.X, buttonRect.Y + buttonMidY, buttonRect.Width, buttonRect.Height - buttonMidY);
            }
            return new Rectangle(buttonRect.X, buttonRect.Y + buttonMidY - 1, buttonRect.Width, buttonRect.Height - buttonMidY + 1);
        }

        private void DrawNumericUpDown(Graphics g, Rectangle rect, string text, Font font, Color textBrush,
            Color backBrush, bool isEnabled, bool isMouseOver, bool isMouseOverUpButton, bool isMouseOverDownButton,
            bool isPushUpButton, bool isPushDownButton, bool isFocused, bool isFlat, bool isThemeExists, Image buttonUpBitmap, Image buttonDownBitmap)
        {
            // When enabled, the text is blanked here, so this method paints the string only for a
            // disabled control, in ControlDark.
            if (isEnabled)
            {
                text = string.Empty;
            }

            // fill box using background color
            if (isThemeExists)
            {
                using (var background = new SolidBrush(backBrush))
                {
                    g.FillRectangle(background, rect);
                }
            }

            // fill box with control color behind text box
            if (!isEnabled)
            {
                using (var background = new SolidBrush(SystemColors.Control))
                {
                    var innerRect = rect;
                    innerRect.X += 2;
                    innerRect.Y += 2;
                    innerRect.Height -= 3;
                    innerRect.Width -= 2;
                    g.FillRectangle(background, innerRect);
                }
            }

            Rectangle upButtonRect = GetUpButtonRect(rect, isFlat);
            Rectangle downButtonRect = GetDownButtonRect(rect, isFlat);

            // draw boundry
            if (isFlat)
            {
                Color color = ControlRendering.Colors.ControlDark;
                if (isFocused)
                {
                    color = ControlRendering.Colors.SelectedText;
                }
                using (var pen = new Pen(color))
                {
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
            else
            {
                rect.Width++;
                rect.Height++;
                ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Sunken);
            }

            // paint buttons
            if (buttonUpBitmap != null && buttonDownBitmap != null)
            {
                ControlRendering.DrawButton(g, upButtonRect, buttonUpBitmap, isPushUpButton, isMouseOverUpButton | isFocused, isMouseOverUpButton, isEnabled, isFlat, ControlRendering.Colors);
            }
            if (buttonUpBitmap != null && buttonDownBitmap != null)
            {
                ControlRendering.DrawButton(g, downButtonRect, buttonDownBitmap, isPushDownButton, isMouseOverDownButton | isFocused, isMouseOverDownButton, isEnabled, isFlat, ControlRendering.Colors);
            }

            // draw text
            if (text != null)
            {
                Color brush = textBrush;
                if (!isEnabled)
                {
                    brush = ControlRendering.Colors.ControlDark;
                }
                using (StringFormat sf = new StringFormat())
                using (var background = new SolidBrush(brush))
                {
                    sf.FormatFlags = StringFormatFlags.NoWrap;
                    sf.LineAlignment = StringAlignment.Center;
                    g.DrawString(text, font, background, rect, sf);
                }
            }
            // Hovering over the control adds a SelectedText outline around the whole rectangle.
            if (isMouseOver)
            {
                g.DrawRectangle(ControlRendering.Pens.SelectedText, rect);
            }
        }

        /// <summary>
        /// Paints from live state, recomputing the button hover flags from the cursor on each
        /// paint; this is why every mouse move invalidates the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            DrawNumericUpDown(g, GetPaintRect(), Text, Font, ForeColor, BackColor, Enabled,
                IsMouseOver, IsUpMouseOver, IsDownMouseOver, isUpPressed, isDownPressed, Focused, Flat, false, _buttonUpBitmap, _buttonDownBitmap);
        }

        /// <summary>
        /// A left press on the up or down button steps once at once, then starts the repeat timer
        /// at 300 ms with the tick count at 0. The pressed flags are stored for painting, and any
        /// left press focuses the control.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) != 0)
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
            // Releasing the left button stops the auto-repeat and clears both pressed flags.
            base.OnMouseUp(e);
            if ((e.Button & MouseButtons.Left) != 0)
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
            Invalidate();
        }

        private void TextBoxValidating(object sender, CancelEventArgs e)
        {
            OnValidating(e);
        }

        /// <summary>
        /// Backspace (character 8) always passes. Any other character is suppressed unless it is a
        /// digit or a minus, and Value clamps whatever text results.
        /// </summary>
        private static void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 8)
            {
                return;
            }

            bool match = MatchValidKey.IsMatch(e.KeyChar.ToString(CultureInfo.CurrentUICulture));
            e.Handled = match != true;
        }

        /// <summary>
        /// Hides the base TextChanged event; changes in the inner TextBox reach it through
        /// OnTextChanged.
        /// </summary>
        public new event EventHandler TextChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }

        /// <summary>
        /// Repeats the held direction on each tick and speeds up. The interval drops from 300 ms to
        /// 100 ms once the tick count passes 2, and to 30 ms once it passes 10. So the fourth tick
        /// follows after 100 ms and the twelfth after 30 ms.
        /// </summary>
        private void Tick(object sender, EventArgs e)
        {
            if (_direction == NumericDirection.Up)
            {
                DoUp();
            }
            else
            {
                DoDown();
            }
            _tickCount++;
            if (_tickCount > 2 && _timer.Interval == 300)
            {
                _timer.Interval = 100;
            }

            if (_tickCount > 10 && _timer.Interval == 100)
            {
                _timer.Interval = 30;
            }
        }

        /// <summary>
        /// The Up and Down arrows step the value and are marked handled, so the TextBox does not
        /// also process them.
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

        public ControlInfo ControlInfo => _controlInfo;

        public int Indentions { get; set; }
    }
}
