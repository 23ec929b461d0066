/*
 * A button that shows the chosen color as a filled swatch beside a drop-down arrow, and opens the
 * standard color dialog when clicked. Color changes only when the dialog returns OK. Every
 * assignment to Color raises ColorChanged, and the event is marshalled to the control's thread
 * when needed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed class ColorPickerButton : Button
	{
		private Color _color;
		private Rectangle _colorRect;

		private Rectangle _arrowRect;
		private const int Shift = 4;
		private const int ArrowRectWidth = 12;

		public event EventHandler ColorChanged;

		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
				OnColorChanged();
			}
		}

		private void OnColorChanged()
		{
			if (ColorChanged == null)
				return;

			// When called from another thread, Invoke runs the handlers synchronously on the
			// control's thread and blocks until they finish.
			if (InvokeRequired)
			{
				Invoke(ColorChanged, new[] { new EventArgs() });
				return;
			}

			ColorChanged(this, new EventArgs());
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			ColorDialog colorDialog = new ColorDialog() { AllowFullOpen = true, FullOpen = true };
			if (colorDialog.ShowDialog(this) == DialogResult.OK)
			{
				Color = colorDialog.Color;
			}
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);

			// For a 100x24 button, the arrow is (84,4,12,16) and the swatch is (4,4,80,16). This
			// leaves a 4 px margin around both, with no gap between them.
			_arrowRect = new Rectangle(Width - Shift - ArrowRectWidth, Shift, ArrowRectWidth, Height - 2*Shift);
			_colorRect = new Rectangle(Shift, Shift, Width - ArrowRectWidth - 2*Shift, Height - 2*Shift);

			pevent.Graphics.FillRectangle(new SolidBrush(_color), _colorRect);
			pevent.Graphics.FillPolygon(Brushes.Black, new[]
			{
				new Point(_arrowRect.X + _arrowRect.Width/4, _arrowRect.Y + _arrowRect.Height/3),
				new Point(_arrowRect.X + 3*_arrowRect.Width/4, _arrowRect.Y + _arrowRect.Height/3),
				new Point(_arrowRect.X + _arrowRect.Width/2, _arrowRect.Y + 2*_arrowRect.Height/3),
			});
		}

		public override string Text
		{
			get
			{
				// The getter always returns empty, so the button shows no caption over the swatch,
				// while a value that is set is still stored in the base.
				return string.Empty;
			}
			set
			{
				base.Text = value;
			}
		}
	}
}
