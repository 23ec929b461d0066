/*
 * An integer spin editor built on ButtonEditBaseEx: a text box limited to digit and minus
 * keystrokes, plus owner-painted up and down buttons. The text box holds the only copy of the
 * value. Value parses and clamps it to Minimum..Maximum on every read and write, and DoUp and
 * DoDown step by Increment, stopping at the bounds. A left press on a button steps once and starts
 * a timer that repeats the step at 300, then 100, then 30 ms intervals until the mouse is
 * released. Up and Down arrow keys in the text box also step, and the text box's Validating and
 * TextChanged events are raised again from this control.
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
	internal sealed class NumericUpDownEx : ButtonEditBaseEx, ILayoutControl, ILayoutIndentable
	{
		/// <summary>
		/// The whole text must be one optional leading minus followed by digits.
		/// </summary>
		private static readonly Regex MatchValidValue = new Regex(@"^[-]?[0-9]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
		/// <summary>
		/// Tests one keystroke at a time, so a minus is accepted anywhere. Text that then fails
		/// MatchValidValue reads back as Minimum.
		/// </summary>
		private static readonly Regex MatchValidKey = new Regex(@"[0-9-]", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private readonly Image _buttonUpBitmap;
		private readonly Image _buttonDownBitmap;
		/// <summary>
		/// Set on mouse press and read by Tick to repeat the same step.
		/// </summary>
		private NumericDirection _direction;
		private readonly Timer _timer = new Timer();
		/// <summary>
		/// Ticks since the last press. It drives the timer speed-up.
		/// </summary>
		private int _tickCount;
		/// <summary>
		/// These flags only affect painting; OnMouseDown sets them and OnMouseUp clears them.
		/// </summary>
		internal bool isUpPressed;
		internal bool isDownPressed;
		private readonly NumericUpDownInfo _controlInfo;

		/// <summary>
		/// Maximum defaults to 100 and Minimum to 0.
		/// </summary>
		public int Maximum { get; set; } = 100;
		public int Increment { get; set; } = 1;

		public NumericUpDownEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
			: base(serviceProvider, themeManager)
		{
			_timer.Tick += Tick;
			this.TextBox.Validating += TextBoxValidating;
			this.TextBox.KeyPress += TextBox_KeyPress;
			this.TextBox.KeyDown += TextBox_KeyDown;
			this.TextBox.TextChanged += TextBox_TextChanged;

			// load the up spin button image //
			_buttonUpBitmap = new Bitmap(CommonResources.SpinUp);
			((Bitmap)_buttonUpBitmap).MakeTransparent();

			//load the down spin button image //
			_buttonDownBitmap = new Bitmap(CommonResources.SpinDown);
			((Bitmap)_buttonDownBitmap).MakeTransparent();
			this.Flat = true;

			var r = new ControlRendering(serviceProvider, themeManager);
			// The height and font come from this info, so construction fails if the renderer
			// returns any other type.
			if (r.ControlInfo(typeof(NumericUpDownEx)) is NumericUpDownInfo controlInfo)
			{
				_controlInfo = controlInfo;
			}
			else
			{
				throw new Exception("Expected to be able to get a NumericUpDownInfo");
			}

			TextBox.Font = _controlInfo.Font;
			this.Height = _controlInfo.Height;
		}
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
		public override string Text
		{
			get { return this.TextBox.Text; }
			set
			{
				this.TextBox.Text = value;
			}
		}

		/// <summary>
		/// Uses Cursor.Position mapped against screen coordinates, so it reflects where the pointer
		/// is now, not the coordinates of any event.
		/// </summary>
		private bool IsUpMouseOver
		{
			get { return this.RectangleToScreen(GetUpButtonRect(this.ClientRectangle, this.Flat)).Contains(Cursor.Position); }
		}

		private bool IsDownMouseOver
		{
			get { return this.RectangleToScreen(GetDownButtonRect(this.ClientRectangle, this.Flat)).Contains(Cursor.Position); }
		}

		public int Minimum
		{
			get;
			set;
		}

		public int Value
		{
			// Re-parsed on every read. Examples with Minimum 0 and Maximum 100: "250" gives 100,
			// "" gives 0, and a digit string too large for int, even a negative one, gives 100.
			get { return ConvertToValidValue(this.TextBox.Text); }
			set
			{
				// The new value goes through the string form so it is clamped the same way, then
				// the caret moves to the start.
				this.TextBox.Text = ConvertToValidValue(value.ToString()).ToString(CultureInfo.CurrentUICulture);
				SetCaret();
			}
		}

		private int ConvertToValidValue(string value)
		{
			// Minimum is returned when the text fails the pattern. A failed TryParse resets this
			// to 0, but Maximum then replaces it.
			int convertedValue = Minimum;

			if (MatchValidValue.IsMatch(value))
			{
				if (int.TryParse(value, out convertedValue))
				{
					if (convertedValue > Maximum)
					{
						convertedValue = Maximum;
					}
					else if (convertedValue < Minimum)
					{
						convertedValue = Minimum;
					}
				}
				else
				{
					convertedValue = Maximum;
				}
			}

			return convertedValue;
		}
		private void SetCaret()
		{
			this.TextBox.SelectionStart = 0;
			this.TextBox.SelectionLength = 0;
		}

		private void DoUp()
		{
			int numericValue = Value;

			// Compares by subtracting, so the sum is never formed past the limit. Example: Maximum
			// 100, Increment 1, value 99 gives 99>99 false, so the result is 100.
			if (Maximum - Increment > numericValue)
			{
				numericValue = numericValue + Increment;
			}
			else
			{
				numericValue = Maximum;
			}

			Value = numericValue;
		}

		private void DoDown()
		{
			int numericValue = Value;

			// Example: Minimum 0, Increment 5, value 4 gives 5<4 false, so the result is the
			// Minimum, 0.
			if (Minimum + Increment < numericValue)
			{
				numericValue = numericValue - Increment;
			}
			else
			{
				numericValue = Minimum;
			}

			Value = numericValue;
		}

		private Rectangle GetUpButtonRect(Rectangle spinnerRect, bool flat)
		{
			var rect = this.ControlRendering.GetButtonRect(spinnerRect, flat, ButtonWidth);
			// Example with a 20-pixel button column: up is 9 high when flat and 10 otherwise. Down
			// starts 12 below the top when flat (8 high) or 11 below when not (9 high), leaving a
			// gap between them.
			var upButtonHeight = rect.Height / 2 - 1;

			if (flat)
			{
				// Create the upper button Rectangle
				return new Rectangle(rect.X, rect.Y, rect.Width, upButtonHeight);
			}
			else
			{
				return new Rectangle(rect.X, rect.Y, rect.Width, upButtonHeight + 1);
			}
		}

		/// <summary>
		/// This will return the position of the Down button
		/// </summary>
		private Rectangle GetDownButtonRect(Rectangle spinnerRect, bool flat)
		{
			var rect = this.ControlRendering.GetButtonRect(spinnerRect, flat, ButtonWidth);
			var downButtonHeight = rect.Height / 2 + 2;

			if (flat)
			{
				return new Rectangle(rect.X, rect.Y + downButtonHeight, rect.Width, rect.Height - downButtonHeight);
			}
			else
			{
				// Create the bottom button Rectangle
				return new Rectangle(rect.X, rect.Y + downButtonHeight - 1, rect.Width, rect.Height - downButtonHeight + 1);
			}

		}
		private void DrawNumericUpDown(Graphics graphics, Rectangle rectangle, string text, Font font, Color foreColor, Color backColor,
					bool enabled, bool mouseOver, bool upMouseOver, bool downMouseOver, bool upPressed, bool downPressed,
					bool focused, bool flat, bool isRightToLeft, Image buttonUpImage, Image buttonDownImage)
		{
			if (enabled)
			{
				// While enabled the text is blanked, so only a disabled control paints its string
				// here, in ControlDark.
				text = string.Empty;
			}

			// paint the background //
			if (isRightToLeft)
			{
				using (var solidBrush = new SolidBrush(backColor))
				{
					graphics.FillRectangle(solidBrush, rectangle);
				}
			}

			if (!enabled)
			{
				using (var solidBrush = new SolidBrush(SystemColors.Control))
				{
					// Inset so the disabled fill leaves the border pixels alone.
					var nonPaintingRectangle = rectangle;
					nonPaintingRectangle.X += 2;
					nonPaintingRectangle.Y += 2;
					nonPaintingRectangle.Height -= 3;
					nonPaintingRectangle.Width -= 2;
					graphics.FillRectangle(solidBrush, nonPaintingRectangle);
				}
			}

			Rectangle upButtonRect = GetUpButtonRect(rectangle, flat);
			Rectangle downButtonRect = GetDownButtonRect(rectangle, flat);

			if (flat)
			{
				var color = this.ControlRendering.Colors.ControlDark;
				if (focused)
				{
					color = this.ControlRendering.Colors.SelectedText;
				}
				using (var pen = new Pen(color))
				{
					graphics.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
				}
			}
			else
			{
				// Grown by one so the sunken 3D border reaches the full control edge.
				rectangle.Width++;
				rectangle.Height++;
				ControlPaint.DrawBorder3D(graphics, rectangle, Border3DStyle.Sunken);
			}

			// paint the spin buttons //
			if (buttonUpImage != null && buttonDownImage != null)
			{
				// A button is highlighted when it is hovered or when the control has focus.
				this.ControlRendering.DrawButton(graphics, upButtonRect, buttonUpImage, upPressed, (upMouseOver || focused), upMouseOver, enabled, flat, this.ControlRendering.Colors);
			}

			if (buttonUpImage != null && buttonDownImage != null)
			{
				this.ControlRendering.DrawButton(graphics, downButtonRect, buttonDownImage, downPressed, (downMouseOver || focused), downMouseOver, enabled, flat, this.ControlRendering.Colors);
			}

			// draw the text //
			if (text != null)
			{
				var color = foreColor;
				if (!enabled)
				{
					color = this.ControlRendering.Colors.ControlDark;
				}

				using (var fmt = new StringFormat())
				using (var brush = new SolidBrush(color))
				{
					fmt.FormatFlags = StringFormatFlags.NoWrap;
					fmt.LineAlignment = StringAlignment.Center;

					graphics.DrawString(text, font, brush, rectangle, fmt);
				}
			}

			// The hover outline is drawn last, over the border.
			if (mouseOver)
			{
				graphics.DrawRectangle(ControlRendering.Pens.SelectedText, rectangle);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;

			DrawNumericUpDown(graphics, GetPaintRect(),
						 Text, Font, ForeColor, BackColor,
						 Enabled,
						 IsMouseOver, IsUpMouseOver, IsDownMouseOver,
						 isUpPressed, isDownPressed,
						 Focused, this.Flat, false,
						 _buttonUpBitmap, _buttonDownBitmap);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Any left press focuses the control and repaints it. Only a press on a button steps
			// the value and starts the repeat timer.
			if ((e.Button & MouseButtons.Left) != 0)
			{
				if (this.IsMouseOverButton)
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

					// The count and interval are reset so every press starts the repeat slowly
					// again.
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
			// Releasing the left button stops the repeat and clears the pressed look.
			if ((e.Button & MouseButtons.Left) != 0)
			{
				this.isUpPressed = false;
				this.isDownPressed = false;
				_timer.Enabled = false;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Repaints on every move so the button hover highlights follow the pointer.
			Invalidate();
		}

		private void TextBoxValidating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			OnValidating(e);
		}

		private static void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Backspace always passes. Any other character is dropped by setting Handled when it
			// is not a digit or minus.
			if (e.KeyChar == 8) //Backspace
			{
				return;
			}
			bool keyValid = MatchValidKey.IsMatch(e.KeyChar.ToString(CultureInfo.CurrentUICulture));
			e.Handled = !keyValid;
		}

		/// <summary>
		/// Hides Control.TextChanged. OnTextChanged below does not call the base, so handlers
		/// attached through the base event are not raised from here.
		/// </summary>
		public new event EventHandler TextChanged;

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
			// Example: the first tick comes 300 ms after the press, and the third tick switches to
			// 100 ms. The eleventh tick then switches to 30 ms.
			_tickCount++;
			if (_tickCount > 2 && _timer.Interval == 300)
			{
				//Accelerate timer after 2 ticks //
				_timer.Interval = 100;
			}
			if (_tickCount > 10 && _timer.Interval == 100)
			{
				//Again accelerate timer after 10 ticks //
				_timer.Interval = 30;
			}
		}
		#region ILayoutIndentable Members

		public int Indentions { get; set; }

		#endregion

		#region ILayoutControl Members

		public ControlInfo ControlInfo => _controlInfo;

		#endregion

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			//Up Arrow= Increment, Down Arrow= Decrement //
			if (e.KeyCode == Keys.Up)
			{
				DoUp();
				// Marked handled so the text box does not also act on the arrow key.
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
