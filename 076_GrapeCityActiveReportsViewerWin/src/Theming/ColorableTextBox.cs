namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A text box whose single-line border is drawn in the theme's <see cref="BorderColor"/> while
	/// <see cref="UseCustomRenderer"/> is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public class ColorableTextBox : TextBox
	{
		private const int WM_PAINT = 0x000F;
		private const int WM_NCPAINT = 0x0085;
		private Color _borderColor = SystemColors.ControlDark;

		/// <summary>
		/// Gets or sets whether the border is drawn in <see cref="BorderColor"/>.
		/// </summary>
		public bool UseCustomRenderer { get; set; }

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
			if ((m.Msg == WM_PAINT || m.Msg == WM_NCPAINT) && UseCustomRenderer && BorderStyle == BorderStyle.FixedSingle && IsHandleCreated)
			{
				using (var g = CreateGraphics())
					ControlPaint.DrawBorder(g, ClientRectangle, _borderColor, ButtonBorderStyle.Solid);
			}
		}
	}
}
