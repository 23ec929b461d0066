/*
 * Implements a length spin box: an inner TextBox holds a Length as text, and two painted arrow
 * buttons, the arrow keys and a repeating timer step it up or down. Value parses the TextBox text
 * on each read, so every step reads the current text, adds or subtracts the increment, and writes
 * it back only if the result stays within the allowed range. Mouse down on a button steps once,
 * records the direction and starts the timer. Tick then repeats that direction at a rising rate
 * until mouse up stops it. Painting reads the hover state from the cursor position and the pressed
 * state from the fields set by the mouse handlers.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	internal sealed partial class LengthUpDownEx : ButtonEditBaseEx, ILayoutControl, ILayoutIndentable
	{
		/// <summary>
		/// Converts the button rectangle from client to screen coordinates because Cursor.Position
		/// is in screen coordinates.
		/// </summary>
		private bool IsUpMouseOver => RectangleToScreen(GetUpButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position);

		private bool IsDownMouseOver => RectangleToScreen(GetDownButtonRect(ClientRectangle, Flat)).Contains(Cursor.Position);

		/// <summary>
		/// Text is routed to the inner TextBox, so the control's own Text storage is not used.
		/// </summary>
		public override string Text
		{
			get => TextBox.Text;
			set => TextBox.Text = value;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Length Value
		{
			// Parses the text again on every read; nothing caches the last value.
			get => new(TextBox.Text);
			set
			{
				TextBox.Text = value.ToString();
				// Puts the caret at the start with nothing selected, after both steps and direct
				// assignment.
				SetCaret();
			}
		}

		private void SetCaret()
		{
			TextBox.SelectionStart = 0;
			TextBox.SelectionLength = 0;
		}

		/// <summary>
		/// The increment is expressed in the value's own unit, so the text keeps its unit. A result
		/// above 160in is discarded rather than clamped: with an increment of 1 and the value
		/// 159.5in, the sum 160.5in leaves the value unchanged.
		/// </summary>
		private void DoUp()
		{
			var value = Value;
			value += new Length(_increment, value.OriginalUnit);
			if (value <= new Length("160in"))
			{
				Value = value;
			}
		}

		/// <summary>
		/// A result below zero is discarded, so the value is left unchanged rather than set to
		/// zero.
		/// </summary>
		private void DoDown()
		{
			var value = Value;
			value -= new Length(_increment, value.OriginalUnit);
			if (value >= Length.Zero)
			{
				Value = value;
			}
		}

		/// <summary>
		/// Splits the button area into an upper half and a lower half with a gap between them. For
		/// a button height of 20, the flat up button is 9 high and the down button starts 12 down
		/// and is 8 high, which leaves a 3px gap. When not flat, the up button is 10 high and the
		/// down button starts at 11 and is 9 high, which leaves a 1px gap.
		/// </summary>
		private Rectangle GetUpButtonRect(Rectangle rect, bool flat)
		{
			Rectangle buttonRect = ControlRendering.GetButtonRect(rect, flat);

			int num = (buttonRect.Height / 2) - 1;
			if (flat)
			{
				return new Rectangle(buttonRect.X, buttonRect.Y, buttonRect.Width, num);
			}

			return new Rectangle(buttonRect.X, buttonRect.Y, buttonRect.Width, num + 1);
		}

		private Rectangle GetDownButtonRect(Rectangle rect, bool flat)
		{
			Rectangle buttonRect = ControlRendering.GetButtonRect(rect, flat);

			int num = (buttonRect.Height / 2) + 2;
			if (flat)
			{
				return new Rectangle(buttonRect.X, buttonRect.Y + num, buttonRect.Width, buttonRect.Height - num);
			}

			return new Rectangle(buttonRect.X, buttonRect.Y + num - 1, buttonRect.Width, buttonRect.Height - num + 1);
		}

		/// <summary>
		/// Paints in layers: optional background, the disabled fill inset by 2px, the border, both
		/// buttons, the text, then a hover outline. The text is blanked when the control is
		/// enabled, so the string is painted only when it is disabled. Both buttons are drawn only
		/// when both images exist, and focus draws them highlighted.
		/// </summary>
		private void DrawNumericUpDown(Graphics graphics, Rectangle rect, string? text, Font font, Color textColor, Color backColor, bool enabled, bool ButtonMouseOver, bool UpMouseOver, bool DownMouseOver, bool UpPressed, bool DownPressed, bool focus, bool flat, bool hotTracked, Image? upImage, Image? downImage)
		{
			if (enabled)
			{
				text = string.Empty;
			}

			if (hotTracked)
			{
				using var brush = new SolidBrush(backColor);
				graphics.FillRectangle(brush, rect);
			}

			if (!enabled)
			{
				using var brush2 = new SolidBrush(SystemColors.Control);
				Rectangle rect2 = rect;
				rect2.X += 2;
				rect2.Y += 2;
				rect2.Height -= 3;
				rect2.Width -= 2;
				graphics.FillRectangle(brush2, rect2);
			}

			Rectangle upButtonRect = GetUpButtonRect(rect, flat);
			Rectangle downButtonRect = GetDownButtonRect(rect, flat);
			Rectangle contentRect = ControlRendering.GetContentRect(rect, flat);
			contentRect.Height++;
			if (flat)
			{
				Color color = ControlRendering.Colors.ControlDark;
				if (focus)
				{
					color = ControlRendering.Colors.SelectedText;
				}

				using var pen = new Pen(color);
				graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
			}
			else
			{
				// Widens the rectangle by one pixel before the 3D border, undoing the one-pixel
				// reduction that OnPaint applies.
				rect.Width++;
				rect.Height++;
				ControlPaint.DrawBorder3D(graphics, rect, Border3DStyle.Sunken);
			}

			if (upImage != null && downImage != null)
			{
				ControlRendering.DrawButton(graphics, upButtonRect, upImage, UpPressed, UpMouseOver || focus, UpMouseOver, enabled, flat, ControlRendering.Colors);
			}

			if (upImage != null && downImage != null)
			{
				ControlRendering.DrawButton(graphics, downButtonRect, downImage, DownPressed, DownMouseOver || focus, DownMouseOver, enabled, flat, ControlRendering.Colors);
			}

			if (text != null)
			{
				Color color2 = textColor;
				if (!enabled)
				{
					color2 = ControlRendering.Colors.ControlDark;
				}

				using var format = new StringFormat();
				using var brush3 = new SolidBrush(color2);
				format.FormatFlags = StringFormatFlags.NoWrap;
				format.LineAlignment = StringAlignment.Center;
				graphics.DrawString(text, font, brush3, rect, format);
			}

			if (ButtonMouseOver)
			{
				graphics.DrawRectangle(ControlRendering.Pens.SelectedText, rect);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			// The size is reduced by one because DrawRectangle paints one pixel beyond width and
			// height, and the reduction keeps the border inside the client area.
			Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
			DrawNumericUpDown(graphics, rect, Text, Font, ForeColor, BackColor, Enabled, IsMouseOver, IsUpMouseOver, IsDownMouseOver, _isUpPressed, _isDownPressed, Focused, Flat, hotTracked: false, _buttonUpBitmap,
				_buttonDownBitmap);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) != 0)
			{
				if (IsMouseOverButton)
				{
					// Steps once right away. The timer only supplies the repeats that follow.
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

					// Resets the acceleration so that every press starts again at the slow 300ms
					// interval.
					_tickCount = 0;
					_timer!.Interval = 300;
					_timer.Enabled = true;
					// The pressed flags record which half was under the cursor, and painting uses
					// them to show the pressed button.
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
			if ((e.Button & MouseButtons.Left) != 0)
			{
				_isUpPressed = false;
				_isDownPressed = false;
				_timer!.Enabled = false;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Repaints on every move, so the hover highlight follows the cursor.
			Invalidate();
		}

		private void TextBoxValidating(object? sender, CancelEventArgs e)
		{
			OnValidating(e);
		}

		public new event EventHandler? TextChanged;

		/// <summary>
		/// Base is not called, so only this class's TextChanged event is raised.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			TextChanged?.Invoke(this, e);
		}

		private void TextBox_TextChanged(object? sender, EventArgs e)
		{
			OnTextChanged(e);
		}

		public ControlInfo ControlInfo => _controlInfo!;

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
		/// Speeds up as the button is held. Ticks 1 to 3 arrive at 300ms, and on the third tick the
		/// count becomes 3 and the interval drops to 100ms. On tick 11 the interval drops to 30ms.
		/// </summary>
		private void Tick(object? sender, EventArgs e)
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
			if (_tickCount > 2 && _timer!.Interval == 300)
			{
				_timer.Interval = 100;
			}

			if (_tickCount > 10 && _timer!.Interval == 100)
			{
				_timer.Interval = 30;
			}
		}

		private void TextBox_KeyDown(object? sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				DoUp();
				// Marking the key as handled keeps the TextBox from processing the arrow key as
				// well.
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
