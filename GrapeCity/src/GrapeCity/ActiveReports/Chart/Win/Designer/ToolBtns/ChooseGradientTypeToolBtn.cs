/*
 * Implements a drop-down tool button for choosing a GradientType. It has the same layout as the
 * fill-style button: an owner-drawn list holds one TypedItem per enum value, in declaration order.
 * Draw previews the current type as a gradient-filled box on the button face. DrawItem shows the
 * same kind of preview beside each row's name. Picked stores the list's selection.
 * createGradientBrush builds every preview from the two sample colors, so changing them recolors
 * both the button and the list.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Tool button for dropdown selection of gradient style
	/// </summary>
	internal class ChooseGradientTypeToolBtn : ToolStripDropDown, GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter, GrapeCity.ActiveReports.Chart.Win.Dpi.IDrawableItem
	{
		private DropDownListBox control;
		/// <summary>
		/// Defaults to Vertical, the same value gradientTypeFromIndex falls back to, so a missing
		/// selection shows the initial look.
		/// </summary>
		private GrapeCity.ActiveReports.Chart.Graphics.GradientType gradientType = GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical;
		private Color sampleColor1 = Color.Black;
		private Color sampleColor2 = Color.White;

		public ChooseGradientTypeToolBtn()
		{
			control = new DropDownListBox(this);
			control.Visible = false;
			control.IntegralHeight = false;
			control.DrawMode = DrawMode.OwnerDrawFixed;
			control.ItemHeight = SystemInformation.MenuFont.Height + 2;

			// Base width of 95 is scaled to the current DPI.
			var w = GrapeCity.ActiveReports.Chart.Win.Dpi.DpiHelper.ScaleXFromBase(95);
			control.Items.Clear();
			foreach (GrapeCity.ActiveReports.Chart.Graphics.GradientType t in System.Enum.GetValues(typeof(GrapeCity.ActiveReports.Chart.Graphics.GradientType)))
				control.Items.Add(new GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem(t, typeof(GrapeCity.ActiveReports.Chart.Graphics.GradientType)));

			// The host is sized to hold every row plus 4 pixels, so the list never scrolls.
			this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = new Size(w, control.Items.Count * control.ItemHeight + 4) });
		}

		public Color SampleColor1
		{
			set { sampleColor1 = value; }
		}

		public Color SampleColor2
		{
			set { sampleColor2 = value; }
		}

		public GrapeCity.ActiveReports.Chart.Graphics.GradientType GradientType
		{
			get { return gradientType; }
			set { gradientType = value; }
		}

		internal DropDownListBox Control
		{
			get { return control; }
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter.Draw(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The right 12 pixels are excluded, and the preview is then inset by 3 all round: a 60
			// by 22 button gives a 42 by 16 preview box.
			int left = bounds.X, 
				top = bounds.Y, 
				width = bounds.Width - 12, 
				height = bounds.Height;
			Rectangle rect = new Rectangle(left, top, width, height);
			rect.Inflate(-3, -3);

			// A null brush, for a type createGradientBrush does not handle, leaves the face
			// unpainted and unframed.
			using (Brush b = createGradientBrush(rect, gradientType))
			{
				if (b != null)
				{
					g.FillRectangle(b, rect);
					g.DrawRectangle(SystemPens.ControlText, rect);
				}
			}

			// When disabled, a hatch is laid over the full button bounds, including the excluded
			// 12 pixels, on top of the preview.
			if (!enabled)
				GrapeCity.ActiveReports.Chart.Win.Dpi.HatchPainter.FillHatchBackground(g, bounds);
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IDrawableItem.DrawItem(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, int index, bool selected)
		{
			int n = index;
			while (n >= 0)
			{
				// Returning here keeps row painting from touching the list when there is none.
				if (control == null)
					return;

				{
					// Selected rows get the highlight background, other rows the list's back
					// color; each brush is disposed after the fill.
					if (!selected)
					{
						using (Brush b1 = new SolidBrush(control.BackColor))
							g.FillRectangle(b1, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					}
					else
					{
						using (Brush b1 = new SolidBrush(SystemColors.Highlight))
							g.FillRectangle(b1, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					}
				}

				GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem item;
				item = (GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem)control.Items[index];
				// TypedItem.Value holds the enum value that this row previews.
				GrapeCity.ActiveReports.Chart.Graphics.GradientType dt = (GrapeCity.ActiveReports.Chart.Graphics.GradientType)item.Value;

				Rectangle brect = bounds;
				// Swatch width is 1.5 times the row height, inset by 2 on each side, as in the
				// fill-style list.
				brect.Width = brect.Height * 3 / 2;
				brect.Inflate(-2, -2);
				using (Brush b = createGradientBrush(brect, dt))
				{
					if (b != null)
					{
						g.FillRectangle(b, brect);
						g.DrawRectangle(SystemPens.ControlText, brect);
					}
				}

				// The label follows the swatch by 4 pixels and is drawn in MenuFont, which also
				// sets ItemHeight.
				g.DrawString(item.ToString(), SystemInformation.MenuFont, SystemBrushes.ControlText, new Point(bounds.Left + brect.Width + 4, bounds.Top));

				break;
			}
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IDrawableItem.Picked()
		{
			// Copies the list's current selection into GradientType.
			if (control != null)
				gradientType = gradientTypeFromIndex(control.SelectedIndex);
		}

		/// <summary>
		/// Maps a list index to its enum value; a negative index, meaning no selection, returns
		/// Vertical.
		/// </summary>
		private GrapeCity.ActiveReports.Chart.Graphics.GradientType gradientTypeFromIndex(int index)
		{
			while (control != null)
			{
				if (index >= 0)
				{
					if (index <= control.Items.Count)
						return (GrapeCity.ActiveReports.Chart.Graphics.GradientType)((GrapeCity.ActiveReports.Chart.Win.Dpi.UiHelpers.TypedItem)control.Items[index]).Value;
				}

				break;
			}

			return GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical;
		}

		/// <summary>
		/// Builds a preview brush over rect: the diagonal, horizontal and vertical types use linear
		/// gradients from color 1 to color 2, and the two radial types use a path gradient. Any
		/// other value returns null; the caller disposes the brush.
		/// </summary>
		private Brush createGradientBrush(Rectangle rect, GrapeCity.ActiveReports.Chart.Graphics.GradientType dt)
		{
			Brush brush = null;
			switch (dt)
			{
				case GrapeCity.ActiveReports.Chart.Graphics.GradientType.DiagonalUp:
					brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, sampleColor1, sampleColor2, System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal);
					break;
				case GrapeCity.ActiveReports.Chart.Graphics.GradientType.DiagonalDown:
					brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, sampleColor1, sampleColor2, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
					break;
				case GrapeCity.ActiveReports.Chart.Graphics.GradientType.FromCenter:
				case GrapeCity.ActiveReports.Chart.Graphics.GradientType.FromCorner:

					// The radial ellipse's diameter is rect's diagonal, so the circle reaches
					// every corner: for 18 by 11, sqrt(324 + 121) ≈ 21.1.
					float radius = (float)System.Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height);
					System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
					// Center coordinates use integer halves, so odd sizes round down.
					PointF center = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
					path.AddEllipse(center.X - radius / 2, center.Y - radius / 2, radius, radius);
					var b = new System.Drawing.Drawing2D.PathGradientBrush(path);

					while (true)
					{
						// FromCenter puts color 1 at the center and color 2 at the rim; FromCorner
						// swaps them.
						b.CenterColor = GrapeCity.ActiveReports.Chart.Graphics.GradientType.FromCenter == dt ? sampleColor1 : sampleColor2;
						break;
					}

					while (true)
					{
						b.CenterPoint = center;
						break;
					}

					b.SurroundColors = new Color[] { GrapeCity.ActiveReports.Chart.Graphics.GradientType.FromCenter == dt ? sampleColor2 : sampleColor1 };
					brush = b;
					break;

				case GrapeCity.ActiveReports.Chart.Graphics.GradientType.Horizontal:
					brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, sampleColor1, sampleColor2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
					break;
				case GrapeCity.ActiveReports.Chart.Graphics.GradientType.Vertical:
					brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, sampleColor1, sampleColor2, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
					break;
			}
			return brush;
		}
	}
}
