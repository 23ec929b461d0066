/*
 * A spin-box editor for a Length value. The text box holds the length as text, and the up and down
 * halves of the button area step it by one unit of its own unit. Holding a button repeats the step
 * through a timer. Mouse presses on the button halves, the Up and Down arrow keys in the text box
 * and timer ticks all go through DoUp and DoDown, which read Value, add or subtract the step and
 * write it back only when the result stays between zero and 160 inches. OnMouseDown sets the
 * direction and press flags that painting and Tick then read, and left mouse up clears them and
 * stops the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    using Image = System.Drawing.Image;
    [ToolboxItem(false)]
    internal sealed class LengthUpDownEx : ButtonEditBaseEx, ILayoutControl, ILayoutIndentable
    {
        /// <summary>
        /// The button glyphs are new bitmaps built from the shared resource images and made
        /// transparent, so this control can dispose of them itself.
        /// </summary>
        private readonly Image _buttonDownBitmap;
        private readonly Image _buttonUpBitmap;
        private readonly ControlInfo _controlInfo;
        /// <summary>
        /// The direction of the last button press; Tick repeats the step this way, and any value
        /// other than Up steps down.
        /// </summary>
        private NumericDirection _direction;
        /// <summary>
        /// The press flags are taken from the cursor position in OnMouseDown and cleared on left
        /// mouse up; they only drive the pressed look of the buttons.
        /// </summary>
        private bool _isDownPressed;
        private bool _isUpPressed;
        /// <summary>
        /// The auto-repeat timer starts at 300 ms on a button press, Tick shortens its interval,
        /// and left mouse up stops it.
        /// </summary>
        private readonly Timer _timer = new Timer();
        /// <summary>
        /// The step is counted in the current value's own unit, so 1 means 1in for a value in
        /// inches and 1cm for one in centimetres.
        /// </summary>
        private int _increment = 1;
        /// <summary>
        /// Ticks since the last press; Tick uses this count to decide when to shorten the interval.
        /// </summary>
        private int _tickCount;

        public LengthUpDownEx(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // Events of the inner text box are rerouted so that its validation, text changes and
            // arrow keys act on this control.
            _timer.Tick += Tick;
            TextBox.Validating += TextBoxValidating;
            TextBox.KeyDown += TextBox_KeyDown;
            TextBox.TextChanged += TextBox_TextChanged;
            _buttonUpBitmap = new Bitmap(GrapeCity.ActiveReports.Design.Resources.CommonResources.SpinUp);
            ((Bitmap)_buttonUpBitmap).MakeTransparent();
            _buttonDownBitmap = new Bitmap(GrapeCity.ActiveReports.Design.Resources.CommonResources.SpinDown);
            ((Bitmap)_buttonDownBitmap).MakeTransparent();
            Flat = true;
            var controlRendering = new ControlRendering(serviceProvider);
            // Font and height come from the rendering settings for NumericUpDownEx, so this
            // control takes the numeric spin box's look.
            _controlInfo = controlRendering.ControlInfo(typeof(NumericUpDownEx));
            TextBox.Font = _controlInfo.Font;
            Height = _controlInfo.Height;
        }

        /// <summary>
        /// Text reads and writes the inner text box directly.
        /// </summary>
        public override string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value;
        }

        /// <summary>
        /// The button rectangle is converted to screen coordinates because Cursor.Position is in
        /// screen coordinates, so this check also works outside a mouse event.
        /// </summary>
        private bool IsUpMouseOver
        {
            get { return RectangleToScreen(GetUpButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position); }
        }

        private bool IsDownMouseOver
        {
            get { return RectangleToScreen(GetDownButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position); }
        }

        /// <summary>
        /// The getter parses the text on every read, so it reflects whatever was typed. The setter
        /// writes the length's string form and puts the caret at the start with nothing selected.
        /// </summary>
        public Length Value
        {
            get => new Length(TextBox.Text);
            set
            {
                TextBox.Text = value.ToString();
                SetCaret();
            }
        }

        private void SetCaret()
        {
            TextBox.SelectionStart = 0;
            TextBox.SelectionLength = 0;
        }

        /// <summary>
        /// Adds one step and keeps the result only if it is at most 160in. For example, 159.5in
        /// plus 1in gives 160.5in, so the value is left as it was rather than clamped.
        /// </summary>
        private void DoUp()
        {
            var v = Value;
            v += new Length(_increment, v.OriginalUnit);
            if (v <= new Length("160in"))
            {
                Value = v;
            }
        }

        /// <summary>
        /// Subtracts one step and keeps the result only if it is not negative, so 0.5cm minus 1cm
        /// leaves 0.5cm in place instead of dropping to zero.
        /// </summary>
        private void DoDown()
        {
            var v = Value;
            v -= new Length(_increment, v.OriginalUnit);
            if (v >= Length.Zero)
            {
                Value = v;
            }
        }

        /// <summary>
        /// Takes the upper part of the button area from ControlRendering.GetButtonRect. For a
        /// 20-pixel-high area, h is 9, so the up rectangle is 9 pixels high when flat and 10
        /// otherwise.
        /// </summary>
        private Rectangle GetUpButtonRect(Rectangle r, bool flat)
        {
            var r2 = ControlRendering.GetButtonRect(r, flat);
            var h = r2.Height / 2 - 1;
            if (flat)
            {
                return new Rectangle(r2.X, r2.Y, r2.Width, h);
            }
            return new Rectangle(r2.X, r2.Y, r2.Width, h + 1);
        }

        /// <summary>
        /// Takes the lower part, which starts below the middle and leaves a gap after the up
        /// button. With a 20-pixel area h is 12, so the flat rectangle starts at Y+12 and is 8
        /// high, and the raised one starts at Y+11 and is 9 high.
        /// </summary>
        private Rectangle GetDownButtonRect(Rectangle r, bool flat)
        {
            var r2 = ControlRendering.GetButtonRect(r, flat);
            var h = r2.Height / 2 + 2;
            if (flat)
            {
                return new Rectangle(r2.X, r2.Y + h, r2.Width, r2.Height - h);
            }
            return new Rectangle(r2.X, r2.Y + h - 1, r2.Width, r2.Height - h + 1);
        }


        /// <summary>
        /// Draws the whole LengthUpDown control.
        /// </summary>
        /// <param name="g"><see cref="Graphics"/> to paint on.</param>
        /// <param name="bounds"><see cref="Rectangle"/> the size of the control.</param>
        /// <param name="text">Value as <see cref="string"/> to paint.</param>
        /// <param name="font"><see cref="Font"/> for <paramref name="text"/>.</param>
        /// <param name="foreColor"><see cref="Color"/> for <paramref name="text"/>.</param>
        /// <param name="backColor"><see cref="Color"/> for control background.</param>
        /// <param name="enabled"><see langword="true"/> if control is enabled; otherwise <see langword="false"/>.</param>
        /// <param name="mouseOver"><see langword="true"/> if mouse Pointer is over this control; otherwise <see langword="false"/>.</param>
        /// <param name="mouseOverUp"><see langword="true"/> if mouse Pointer is over up button; otherwise <see langword="false"/>.</param>
        /// <param name="mouseOverDown"><see langword="true"/> if mouse Pointer is over down button; otherwise <see langword="false"/>.</param>
        /// <param name="pressedUp"><see langword="true"/> if up button is pressed; otherwise <see langword="false"/>.</param>
        /// <param name="pressedDown"><see langword="true"/> if down button is pressed; otherwise <see langword="false"/>.</param>
        /// <param name="selected"><see langword="true"/> if the control is selected; otherwise <see langword="false"/>.</param>
        /// <param name="flat"><see langword="true"/> if up and down buttons are flat; otherwise <see langword="false"/>.</param>
        /// <param name="menu"><see langword="true"/> if the control represents menu item; <see langword="false"/> if represents grid/table cell.</param>
        /// <param name="buttonUpBitmap">Image of up button.</param>
        /// <param name="buttonDownBitmap">Image of down button.</param>
        private void DrawNumericUpDown(Graphics g, Rectangle bounds, string text, Font font,
            Color foreColor, Color backColor,
            bool enabled, bool mouseOver, bool mouseOverUp, bool mouseOverDown, bool pressedUp, bool pressedDown,
            bool selected, bool flat, bool menu, Image buttonUpBitmap, Image buttonDownBitmap)
        {
            // An enabled control paints no text here, so this method draws the value only while
            // the control is disabled.
            if (enabled)
                text = string.Empty;

            // The background is filled only for the menu variant; OnPaint always passes false, so
            // this branch does not run when the control paints itself.
            if (menu)
            {
                using (var b = new SolidBrush(backColor))
                {
                    g.FillRectangle(b, bounds);
                }
            }

            // A disabled control gets a SystemColors.Control fill, inset two pixels from the top
            // and left edges.
            if (!enabled)
            {
                using var b = new SolidBrush(SystemColors.Control);
                var r = bounds;
                r.X += 2;
                r.Y += 2;
                r.Height -= 3;
                r.Width -= 2; // for regular buttons
                g.FillRectangle(b, r);
            }

            var upRect = GetUpButtonRect(bounds, flat);
            var downRect = GetDownButtonRect(bounds, flat);
            var contentRect = ControlRendering.GetContentRect(bounds, flat);
            contentRect.Height++;

            // Flat style draws a one-pixel border, switched to the SelectedText colour when
            // selected, which OnPaint sets from Focused. The raised style draws a sunken 3D border
            // one pixel wider and taller, which covers the full client size.
            if (flat)
            {
                var borderColor = ControlRendering.Colors.ControlDark;
                if (selected)
                    borderColor = ControlRendering.Colors.SelectedText;
                using (var borderPen = new Pen(borderColor))
                {
                    g.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }
            else
            {
                // Draw the border of the scrollbar
                bounds.Width++;
                bounds.Height++;
                ControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Sunken);
            }

            // Draw the up and down buttons
            if (buttonUpBitmap != null && buttonDownBitmap != null)
            {
                // A button is drawn hot when the cursor is over it or the control is focused, and
                // pressed according to the flags set by the mouse handlers.
                ControlRendering.DrawButton(g, upRect, buttonUpBitmap, pressedUp, mouseOverUp || selected, mouseOverUp, enabled, flat, ControlRendering.Colors);
            }

            if (buttonUpBitmap != null && buttonDownBitmap != null)
            {
                ControlRendering.DrawButton(g, downRect, buttonDownBitmap, pressedDown, mouseOverDown || selected, mouseOverDown, enabled, flat, ControlRendering.Colors);
            }

            // The text is centred vertically with no wrapping, and drawn in ControlDark when the
            // control is disabled.
            if (text != null)
            {
                var foreColor2 = foreColor;
                if (!enabled)
                {
                    foreColor2 = ControlRendering.Colors.ControlDark;
                }

                using var strFormat = new StringFormat();
                using var foreBrush = new SolidBrush(foreColor2);
                strFormat.FormatFlags = StringFormatFlags.NoWrap;
                strFormat.LineAlignment = StringAlignment.Center;
                g.DrawString(text, font, foreBrush, bounds, strFormat);
            }

            // While the mouse is over the control, an outline in the SelectedText pen is drawn on
            // top of the border.
            if (mouseOver)
            {
                // Draw focus rectangle
                g.DrawRectangle(ControlRendering.Pens.SelectedText, bounds);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            // The bounds are one pixel smaller than the client size, so outlines drawn with
            // DrawRectangle, which covers X+Width, stay inside the control.
            var r = new Rectangle(0, 0, Width - 1, Height - 1);
            DrawNumericUpDown(g, r, Text, Font, ForeColor, BackColor,
                Enabled, IsMouseOver, IsUpMouseOver, IsDownMouseOver, _isUpPressed, _isDownPressed,
                Focused, Flat, false, _buttonUpBitmap, _buttonDownBitmap);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A left press on the button area steps once at once, records the direction for Tick,
            // resets the tick count and starts the repeat at 300 ms. A left press anywhere else
            // only focuses the control and repaints it.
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

                    // The press flags are read from the cursor after the step, so only the half
                    // under the cursor looks pressed.
                    _isUpPressed = IsUpMouseOver;
                    _isDownPressed = IsDownMouseOver;
                }

                Focus();
                Invalidate();
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing the left button ends the auto-repeat and clears the pressed look.
            if ((e.Button & MouseButtons.Left) > 0)
            {
                _isUpPressed = false;
                _isDownPressed = false;
                _timer.Enabled = false;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Each move repaints the control so the hover highlight on the two buttons follows the
            // cursor.
            Invalidate();
        }

        /// <summary>
        /// The inner text box's Validating is raised as this control's own Validating, so
        /// validators attached to this control see the typed text.
        /// </summary>
        private void TextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e) => OnValidating(e);

        public event EventHandler TextChanged;
        /// <summary>
        /// Raises this class's own TextChanged event with this control as sender;
        /// TextBox_TextChanged forwards each change in the inner text box to it.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }

        public ControlInfo ControlInfo => _controlInfo;

        public int Indentions { get; set; }

        /// <summary>
        /// Disposes of the two glyph bitmaps and detaches Tick from the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_buttonUpBitmap != null)
                {
                    _buttonUpBitmap.Dispose();
                }

                if (_buttonDownBitmap != null)
                {
                    _buttonDownBitmap.Dispose();
                }

                if (_timer != null)
                {
                    _timer.Tick -= Tick;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Repeats the step and speeds up. The first interval is 300 ms; after the third tick it
        /// drops to 100 ms, and after the eleventh to 30 ms. Checking the current interval lets
        /// each drop happen only once per press.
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
        /// The Up and Down arrow keys step the value and are marked handled, so the text box does
        /// not act on them as well.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                DoUp();
                e.Handled = true;
            }

            if (e.KeyCode == Keys.Down)
            {
                DoDown();
                e.Handled = true;
            }
        }
    }
}
