namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A date picker whose border is drawn in the theme's <see cref="BorderColor"/>; inside the flat
	/// designer the border is one flat line.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public class ColorableDatePicker : DateTimePicker
	{
		private const int WM_PAINT = 0x000F;
		private readonly Func<bool> _isFlat;
		private Color _borderColor = SystemColors.ControlDark;

		/// <param name="isRunningInsideFlatEUD">Tells whether the picker is hosted in the flat end-user designer.</param>
		public ColorableDatePicker(Func<bool> isRunningInsideFlatEUD)
		{
			_isFlat = isRunningInsideFlatEUD;
		}

		/// <summary>
		/// Gets or sets the border colour.
		/// </summary>
		public Color BorderColor
		{
			get => _borderColor;
			set
			{
				_borderColor = value;
				Invalidate();
			}
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == WM_PAINT && IsHandleCreated)
			{
				using (var g = CreateGraphics())
				{
					var style = _isFlat?.Invoke() == true ? ButtonBorderStyle.Solid : ButtonBorderStyle.Inset;
					ControlPaint.DrawBorder(g, ClientRectangle, _borderColor, style);
				}
			}
		}
	}
}
