namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The toolbar's combo box: a flat <see cref="ColorableComboBox"/> whose border and drop-down
	/// arrow take the theme's colours of its state (disabled, under the mouse, dropped down, normal).
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public class ColorableToolStripComboBox : ColorableComboBox
	{
		private bool _hover;

		public ColorableToolStripComboBox()
		{
			FlatStyle = FlatStyle.Flat;
		}

		public Color DisabledBorderColor { get; set; } = SystemColors.ControlDark;
		public Color HoverBorderColor { get; set; } = SystemColors.Highlight;
		public Color CheckedBorderColor { get; set; } = SystemColors.Highlight;
		public Color ArrowBackColor { get; set; } = SystemColors.Control;
		public Color GlyphColor { get; set; } = SystemColors.ControlText;
		public Color HoverArrowBackColor { get; set; } = SystemColors.ControlLight;
		public Color HoverGlyphColor { get; set; } = SystemColors.ControlText;
		public Color CheckedArrowBackColor { get; set; } = SystemColors.ControlLight;
		public Color CheckedGlyphColor { get; set; } = SystemColors.ControlText;
		public ButtonBorderStyle BorderStyle { get; set; } = ButtonBorderStyle.Solid;
		public Color ArrowBackDisabledColor { get; set; } = SystemColors.Control;
		public Color GlyphDisabledColor { get; set; } = SystemColors.GrayText;
		public Color HoverArrowBackDisabledColor { get; set; } = SystemColors.Control;
		public Color HoverGlyphDisabledColor { get; set; } = SystemColors.GrayText;

		protected override void OnMouseEnter(System.EventArgs e)
		{
			_hover = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			_hover = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void PaintFrame(Graphics g)
		{
			Color border, arrowBack, glyph;
			if (!Enabled)
			{
				border = DisabledBorderColor;
				arrowBack = _hover ? HoverArrowBackDisabledColor : ArrowBackDisabledColor;
				glyph = _hover ? HoverGlyphDisabledColor : GlyphDisabledColor;
			}
			else if (DroppedDown)
			{
				border = CheckedBorderColor;
				arrowBack = CheckedArrowBackColor;
				glyph = CheckedGlyphColor;
			}
			else if (_hover)
			{
				border = HoverBorderColor;
				arrowBack = HoverArrowBackColor;
				glyph = HoverGlyphColor;
			}
			else
			{
				border = BorderColor;
				arrowBack = ArrowBackColor;
				glyph = GlyphColor;
			}
			var rc = ClientRectangle;
			var w = SystemInformation.VerticalScrollBarWidth;
			var arrow = new Rectangle(rc.Right - w, rc.Top, w, rc.Height);
			using (var brush = new SolidBrush(arrowBack))
				g.FillRectangle(brush, arrow);
			var cx = arrow.Left + arrow.Width / 2;
			var cy = arrow.Top + arrow.Height / 2;
			using (var brush = new SolidBrush(glyph))
				g.FillPolygon(brush, new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) });
			ControlPaint.DrawBorder(g, rc, border, BorderStyle);
		}
	}
}
