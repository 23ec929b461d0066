/*
 * A text box for a report Length with spin buttons painted beside it. Clicking a button, holding
 * it, or pressing the Up or Down arrow key adds or subtracts one unit of the value's own unit.
 * Holding the mouse starts a timer whose Tick repeats the last direction and speeds up the longer
 * the button is held; mouse-up stops it. OnPaint draws the border and both buttons itself, using
 * hover and pressed flags kept in fields. Font and height come from the theme entry for
 * NumericUpDownEx.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class LengthUpDownEx : ButtonEditBaseEx, ILayoutControl, ILayoutIndentable
	{
		/// <summary>
		/// Repeat timer for a held spin button: OnMouseDown starts it, OnMouseUp stops it, and Tick
		/// shortens its Interval.
		/// </summary>
		Timer _timer = new Timer();
		/// <summary>
		/// Step size, applied in the current value's own unit, so "2cm" steps to "3cm" and "4in"
		/// steps to "5in".
		/// </summary>
		int _increment = 1;
		private readonly Image _buttonDownBitmap;
		private readonly Image _buttonUpBitmap;
		private readonly ControlInfo _controlInfo;
		/// <summary>
		/// Direction of the last button pressed; Tick repeats it.
		/// </summary>
		private NumericDirection _direction;
		private bool _isDownPressed;
		private bool _isUpPressed;
		/// <summary>
		/// Ticks since the current press began; Tick uses it to speed up the repeat.
		/// </summary>
		private int _tickCount;

		public LengthUpDownEx(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
			_timer.Tick += Tick;

			TextBox.Validating += new CancelEventHandler(TextBoxValidating);
			TextBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
			TextBox.TextChanged += new EventHandler(TextBox_TextChanged);

			// Works on copies of the resource images, so Dispose frees only these copies;
			// MakeTransparent is applied to the copies.
			_buttonUpBitmap = new Bitmap(CommonResources.SpinUp);
			((Bitmap)_buttonUpBitmap).MakeTransparent();

			_buttonDownBitmap = new Bitmap(CommonResources.SpinDown);
			((Bitmap)_buttonDownBitmap).MakeTransparent();

			Flat = true;

			// Font and height follow the NumericUpDownEx theme entry, so this control lines up
			// with numeric spinners.
			var rendering = new ControlRendering(serviceProvider);
			_controlInfo = rendering.ControlInfo(typeof(NumericUpDownEx));
			TextBox.Font = _controlInfo.Font;
			Height = _controlInfo.Height;
		}

		/// <summary>
		/// Text is read and written straight through the inner TextBox.
		/// </summary>
		public override string Text
		{
			get { return TextBox.Text; }
			set { TextBox.Text = value; }
		}

		/// <summary>
		/// Hit tests use the current screen cursor position rather than event coordinates, so paint
		/// code and mouse handlers can both read them.
		/// </summary>
		private bool IsUpMouseOver => RectangleToScreen(GetUpButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position);
		private bool IsDownMouseOver => RectangleToScreen(GetDownButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Length Value
		{
			// Each read parses the current text into a new Length.
			get { return new Length(TextBox.Text); }
			set
			{
				TextBox.Text = value.ToString();
				// Setting the value leaves the caret at the start with nothing selected.
				SetCaret();
			}
		}

		private void SetCaret()
		{
			TextBox.SelectionStart = 0;
			TextBox.SelectionLength = 0;
		}

		private void DoUp()
		{
			var number = Value;
			number += new Length(_increment, number.OriginalUnit);
			// Example: "159in" steps to "160in" and is kept, while "160in" would step to "161in",
			// fail this check and leave the text unchanged.
			if (number <= new Length("160in"))
				Value = number;
		}

		private void DoDown()
		{
			var number = Value;
			number -= new Length(_increment, number.OriginalUnit);
			// The step is dropped if the result is below zero; for example "0.5in" minus 1in gives
			// "-0.5in", so the text stays "0.5in".
			if (number >= Length.Zero)
				Value = number;
		}

		private Rectangle GetUpButtonRect(Rectangle clientRect, bool flat)
		{
			var buttonRect = ControlRendering.GetButtonRect(clientRect, flat);
			// Example: with a 20-pixel button column the flat up button is 9 pixels high at the
			// top; the non-flat one adds a pixel, giving 10.
			var buttonHeight = (buttonRect.Height/2) - 1;

			if (flat)
				return new Rectangle(buttonRect.X, buttonRect.Y, buttonRect.Width, buttonHeight);
			else
				return new Rectangle(buttonRect.X, buttonRect.Y, buttonRect.Width, buttonHeight + 1);
		}

		private Rectangle GetDownButtonRect(Rectangle clientRect, bool flat)
		{
			var buttonRect = ControlRendering.GetButtonRect(clientRect, flat);
			// With the same 20-pixel column, buttonHeight is 12, so the flat down button starts 12
			// pixels down and is 8 high, while the non-flat one starts at 11 and is 9 high; either
			// way a small gap remains below the up button.
			var buttonHeight = (buttonRect.Height/2) + 2;

			if (flat)
				return new Rectangle(buttonRect.X, buttonRect.Y + buttonHeight, buttonRect.Width, buttonRect.Height - buttonHeight);
			else
				return new Rectangle(buttonRect.X, buttonRect.Y + buttonHeight - 1, buttonRect.Width, buttonRect.Height - buttonHeight + 1);
		}

		private void DrawNumericUpDown(Graphics g, Rectangle rect, string text, Font font, Color foreColor, Color backColor,
			bool isEnabled, bool isMouseOver, bool isUpMouseOver, bool isDownMouseOver, bool isUpPressed, bool isDownPressed,
			bool isFocused, bool flat, bool fillContent, Image buttonUpBitmap, Image buttonDownBitmap)
		{
			// While enabled the text is blanked, so DrawString paints nothing; text is painted
			// here only when the control is disabled.
			if (isEnabled)
				text = string.Empty;

			if (fillContent)
			{
				using (var b = new SolidBrush(backColor))
					g.FillRectangle(b, rect);
			}

			// The disabled fill is inset by two pixels so the border drawn afterwards stays
			// visible.
			if (!isEnabled)
			{
				using (var b = new SolidBrush(SystemColors.Control))
				{
					var r = rect;
					r.X += 2;
					r.Y += 2;
					r.Height -= 3;
					r.Width -= 2;
					g.FillRectangle(b, r);
				}
			}

			var upButtonRect = GetUpButtonRect(rect, flat);
			var downButtonRect = GetDownButtonRect(rect, flat);
			var contentRect = ControlRendering.GetContentRect(rect, flat);

			contentRect.Height += 1;

			if (flat)
			{
				var pc = ControlRendering.Colors.ControlDark;
				if (isFocused)
					pc = ControlRendering.Colors.SelectedText;

				using (Pen p = new Pen(pc))
					g.DrawRectangle(p, rect.X, rect.Y, rect.Width, rect.Height);
			}
			else
			{
				// The 3D border is drawn on a rectangle one pixel larger than the flat outline.
				rect.Width += 1;
				rect.Height += 1;
				ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Sunken);
			}

			// Buttons are drawn only when both images exist; focus draws them highlighted even
			// without hover.
			if (buttonUpBitmap != null && buttonDownBitmap != null)
				ControlRendering.DrawButton(g, upButtonRect, buttonUpBitmap, isUpPressed, isUpMouseOver || isFocused, isUpMouseOver, isEnabled, flat, ControlRendering.Colors);

			if (buttonUpBitmap != null && buttonDownBitmap != null)
				ControlRendering.DrawButton(g, downButtonRect, buttonDownBitmap, isDownPressed, isDownMouseOver || isFocused, isDownMouseOver, isEnabled, flat, ControlRendering.Colors);

			if (text != null)
			{
				var c = foreColor;
				if (!isEnabled)
					c = ControlRendering.Colors.ControlDark;

				using (var format = new StringFormat())
				{
					using (var b = new SolidBrush(c))
					{
						format.FormatFlags = StringFormatFlags.NoWrap;
						format.LineAlignment = StringAlignment.Center;
						g.DrawString(text, font, b, rect, format);
					}
				}
			}

			// The hover outline is drawn last, over the border and buttons.
			if (isMouseOver)
				g.DrawRectangle(ControlRendering.Pens.SelectedText, rect);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;

			// One pixel less in each direction because DrawRectangle covers Width+1 by Height+1
			// pixels; fillContent is false, so the background is not filled here.
			var rect = new Rectangle(0, 0, Width - 1, Height - 1);
			DrawNumericUpDown(g, rect, Text, Font, ForeColor, BackColor, Enabled, IsMouseOver, IsUpMouseOver, IsDownMouseOver,
				_isUpPressed, _isDownPressed, Focused, Flat, false, _buttonUpBitmap, _buttonDownBitmap);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A left press on a button takes one step at once and records the direction for the
			// timer; any left press focuses the control.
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

					// Each press restarts the repeat schedule at 300 ms.
					_tickCount = 0;
					_timer.Interval = 300;
					_timer.Enabled = true;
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

			// Releasing the left button ends any auto-repeat and clears the pressed look.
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
			// Repaints on every move so hover highlights follow the cursor.
			Invalidate();
		}

		private void TextBoxValidating(object sender, CancelEventArgs e)
		{
			// Validation of the inner TextBox is reported as this control's own Validating.
			OnValidating(e);
		}

		public event EventHandler TextChanged;

		/// <summary>
		/// Raises only this class's own TextChanged event; TextBox_TextChanged feeds it from the
		/// inner TextBox.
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

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
				// Frees the bitmap copies and unhooks Tick from the timer.
				if (_buttonUpBitmap != null)
					_buttonUpBitmap.Dispose();
				if (_buttonDownBitmap != null)
					_buttonDownBitmap.Dispose();

				if (_timer != null)
				{
					_timer.Tick -= Tick;
				}
            }

            base.Dispose(disposing);
        }

        private void Tick(object sender, EventArgs e)
		{
			if (_direction == NumericDirection.Up)
				DoUp();
			else
				DoDown();

			// Trace: ticks 1 and 2 come at 300 ms; on tick 3 the interval drops to 100 ms; on tick
			// 11 it drops to 30 ms and stays there until release.
			_tickCount++;
			if (_tickCount > 2 && _timer.Interval == 300)
				_timer.Interval = 100;

			if (_tickCount > 10 && _timer.Interval == 100)
				_timer.Interval = 30;
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				DoUp();
				// Handled keeps the TextBox from also acting on the arrow key.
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
