namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A combo box that draws its border and its list items in the theme's colours: items in the
	/// item colours, the item under the mouse (the selected one in the list) in the hover colours.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public class ColorableComboBox : ComboBox
	{
		protected const int WM_PAINT = 0x000F;
		private readonly Func<bool> _isFlat;
		private Color _borderColor = SystemColors.ControlDark;

		/// <param name="isRunningInsideFlatEUD">Tells whether the box is hosted in the flat end-user designer.</param>
		public ColorableComboBox(Func<bool> isRunningInsideFlatEUD) : this()
		{
			_isFlat = isRunningInsideFlatEUD;
		}

		protected ColorableComboBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
		}

		/// <summary>
		/// Gets whether the box is drawn flat.
		/// </summary>
		protected bool IsFlat => _isFlat?.Invoke() ?? FlatStyle == FlatStyle.Flat;

		public Color BorderColor
		{
			get => _borderColor;
			set
			{
				_borderColor = value;
				Invalidate();
			}
		}

		public Color ItemBackColor { get; set; } = SystemColors.Window;

		public Color ItemForeColor { get; set; } = SystemColors.WindowText;

		public Color ItemBorderColor { get; set; } = SystemColors.Window;

		public Color HoverItemBackColor { get; set; } = SystemColors.Highlight;

		public Color HoverItemForeColor { get; set; } = SystemColors.HighlightText;

		public Color HoverItemBorderColor { get; set; } = SystemColors.Highlight;

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0)
			{
				base.OnDrawItem(e);
				return;
			}
			var hover = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			var back = hover ? HoverItemBackColor : ItemBackColor;
			var fore = hover ? HoverItemForeColor : ItemForeColor;
			var border = hover ? HoverItemBorderColor : ItemBorderColor;
			using (var brush = new SolidBrush(back))
				e.Graphics.FillRectangle(brush, e.Bounds);
			using (var pen = new Pen(border))
				e.Graphics.DrawRectangle(pen, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
			TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font ?? Font, e.Bounds, fore,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == WM_PAINT && IsHandleCreated)
			{
				using (var g = CreateGraphics())
					PaintFrame(g);
			}
		}

		/// <summary>
		/// Draws the box's border over the native painting.
		/// </summary>
		protected virtual void PaintFrame(Graphics g)
		{
			ControlPaint.DrawBorder(g, ClientRectangle, _borderColor, IsFlat ? ButtonBorderStyle.Solid : ButtonBorderStyle.Inset);
		}
	}
}
