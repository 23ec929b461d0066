/*
 * Implements a button that shows a colour swatch beside a drop-down arrow and raises ColorChanged
 * whenever Color is assigned. A click opens a full colour dialog, and confirming it assigns Color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed partial class ColorPickerButton : Button
	{
		#region Public Events

		public event EventHandler ColorChanged;

		#endregion

		#region Public Properties

		public Color Color
		{
			get { return _color; }
			set
			{
				// The event is raised on every assignment, even when the value is unchanged.
				_color = value;
				OnColorChanged();
			}
		}

		#endregion

		#region Private Methods

		private void OnColorChanged()
		{
			if (ColorChanged == null)
				return;

			// If Color is set from another thread, the handlers are run on the control's UI
			// thread.
			if (InvokeRequired)
			{
				Invoke(this.ColorChanged, new object[] { new EventArgs() });
				return;
			}

			this.ColorChanged(this, new EventArgs());
		}

		#endregion

		#region Protected Methods

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);

			ColorDialog colorPicker = new ColorDialog()
			{
				AllowFullOpen = true,
				FullOpen = true,

			};

			if (colorPicker.ShowDialog() == DialogResult.OK)
				this.Color = colorPicker.Color;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Both rectangles keep a 4-pixel inset, and they are recomputed on each paint so they
			// follow resizing.
			_arrowRect = new Rectangle((Width - 4) - ArrowRectWidth, 4, ArrowRectWidth, Height - 8);
			_colorRect = new Rectangle(4, 4, (Width - ArrowRectWidth) - 8, Height - 8);

			e.Graphics.FillRectangle(new SolidBrush(_color), _colorRect);
			e.Graphics.FillPolygon(Brushes.Black, new Point[]
				{
					new Point(_arrowRect.X + _arrowRect.Width/4, _arrowRect.Y + _arrowRect.Height/3),
					new Point(_arrowRect.X + 3*_arrowRect.Width/4, _arrowRect.Y + _arrowRect.Height/3),
					new Point(_arrowRect.X + _arrowRect.Width/2, _arrowRect.Y + 2*_arrowRect.Height/3)});
		}

		/// <summary>
		/// Returning an empty string keeps the base painting from drawing a caption over the
		/// swatch, while the setter still stores the value.
		/// </summary>
		public override string Text { get { return string.Empty; } set { base.Text = value; } }

		#endregion
	}
}
