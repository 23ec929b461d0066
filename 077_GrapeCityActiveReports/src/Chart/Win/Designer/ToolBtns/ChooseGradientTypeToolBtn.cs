/*
 * Provides a drop-down tool button for choosing a gradient type. The constructor fills a hidden,
 * owner-drawn list box with one localizable entry per GradientType value and hosts it in the
 * drop-down. The list calls back through Dpi.IDrawableItem: DrawItem paints each entry as a
 * gradient swatch with its text, and Picked copies the chosen entry's value into gradientType.
 * IButtonPainter.Draw paints the button face as a swatch of the current gradientType. Both
 * swatches come from createGradientBrush and use the two sample colors, which callers set through
 * write-only properties before painting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Graphics;
	using Internal2;

	internal class ChooseGradientTypeToolBtn : ToolStripDropDown, IButtonPainter, Dpi.IDrawableItem
	{
		DropDownListBox control;

		GradientType gradientType = GradientType.Vertical;

		Color sampleColor1 = Color.Black;
		Color sampleColor2 = Color.White;

		#region Public Surface

		public ChooseGradientTypeToolBtn ()
		{
			this.control = new DropDownListBox (this);
			this.control.Visible = false;
			this.control.IntegralHeight = false;
			this.control.DrawMode = DrawMode.OwnerDrawFixed;
			// Each row is 2 pixels taller than the menu font, so the swatch and text drawn in
			// DrawItem fit inside it.
			this.control.ItemHeight = System.Windows.Forms.SystemInformation.MenuFont.Height + 2;
			int cw = Dpi.DpiHelper.ScaleXFromBase (95);

			this.control.Items.Clear();
			foreach (GradientType gt in (GradientType[]) Enum.GetValues (typeof (GradientType)))
				this.control.Items.Add (new GridSelection.ChartCollectionHelper.LocalizableListItem (gt, typeof (GradientType)));

			// The host is sized so every entry shows without scrolling, because IntegralHeight is
			// off: with 5 entries of 15 pixels the host is 5 * 15 + 4 = 79 pixels tall.
			this.Items.Add (
				new ToolStripControlHost (this.control) { AutoSize = false, Size = new Size (cw, control.Items.Count * control.ItemHeight + 4) }
				);
		}

		#region Properties

		public Color SampleColor1 { set { sampleColor1 = value; } }

		public Color SampleColor2 { set { sampleColor2 = value; } }

		public GradientType GradientType { get { return gradientType; } set { gradientType = value; } }

		internal DropDownListBox Control { get { return control; } }

		#endregion

		#endregion

		#region IButtonPainter Members

		void IButtonPainter.Draw (System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The rightmost 12 pixels are left unpainted, and Inflate(-3, -3) trims 3 pixels from
			// every side. For example, 40x22 bounds become a 22x16 swatch at (X+3, Y+3).
			Rectangle rect = new Rectangle (bounds.X, bounds.Y, bounds.Width - 12, bounds.Height);
			rect.Inflate (-3, -3);
			using (Brush gradient = createGradientBrush (rect, gradientType))
			{
				// createGradientBrush returns null for a type it has no case for; the face then
				// gets no swatch, only the hatch when disabled.
				if (gradient != null)
				{
					g.FillRectangle (gradient, rect);
					g.DrawRectangle (SystemPens.ControlText, rect);
				}
			}
			if (!enabled) GraphicsHelper.FillHatchBackground (g, bounds);
		}

		#endregion

		#region IDrawableItem Members

		void Dpi.IDrawableItem.DrawItem (System.Drawing.Graphics g, System.Drawing.Rectangle bounds, int index, bool selected)
		{
			// A negative index means there is no real row to paint, so nothing is drawn.
			if (index < 0) return;

			if (control == null) return;

			using (Brush brush = new SolidBrush (selected ? SystemColors.Highlight : control.BackColor))
				g.FillRectangle (brush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);

			GridSelection.ChartCollectionHelper.LocalizableListItem item = (GridSelection.ChartCollectionHelper.LocalizableListItem) control.Items[index];

			GradientType dt = (GradientType) item.Item;

			Rectangle rect = bounds;
			// The swatch is 1.5 times as wide as the row is tall before it is shrunk by 2 pixels
			// per side. A 17-pixel row gives a 25x17 swatch that becomes 21x13.
			rect.Width = rect.Height * 3 / 2;
			rect.Inflate (-2, -2);
			using (Brush gradient = createGradientBrush (rect, dt))
			{
				if (gradient != null)
				{
					g.FillRectangle (gradient, rect);
					g.DrawRectangle (SystemPens.ControlText, rect);
				}
			}

			// The text x uses the shrunk swatch width measured from bounds.Left, so the text
			// starts just past the swatch.
			g.DrawString (item.ToString(),
				SystemInformation.MenuFont,
				SystemBrushes.ControlText,
				new Point (bounds.Left + rect.Width + 4, bounds.Top));
		}

		void Dpi.IDrawableItem.Picked ()
		{
			if (this.control != null)
				this.gradientType = this.gradientTypeFromIndex (control.SelectedIndex);
		}

		#endregion

		#region Implementation

		GradientType gradientTypeFromIndex (int index)
		{
			// Falls back to Vertical when there is no list or the index is negative. Otherwise it
			// unwraps the enum value stored in the list item.
			return this.control == null || index < 0 || index > control.Items.Count ? GradientType.Vertical : (GradientType) ((GridSelection.ChartCollectionHelper.LocalizableListItem) this.control.Items[index]).Item;
		}

		Brush createGradientBrush (Rectangle rect, GradientType dt)
		{
			Brush myBrush = null;

			switch (dt)
			{
				case GradientType.DiagonalUp:
					myBrush = new LinearGradientBrush (rect, sampleColor1, sampleColor2, LinearGradientMode.BackwardDiagonal);
					break;
				case GradientType.DiagonalDown:
					myBrush = new LinearGradientBrush (rect, sampleColor1, sampleColor2, LinearGradientMode.ForwardDiagonal);
					break;
				case GradientType.FromCenter:
				case GradientType.FromCorner:
					// For FromCenter and FromCorner, the path is a circle whose diameter equals
					// the rectangle's diagonal and whose centre is the rectangle's centre, so the
					// circle covers all four corners. A 30x40 rectangle gives a 50-pixel circle.
					float diag = (float) Math.Sqrt (rect.Width * rect.Width + rect.Height * rect.Height);
					GraphicsPath path = new GraphicsPath();
					PointF center = new PointF (rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
					path.AddEllipse (center.X - diag / 2, center.Y - diag / 2, diag, diag);
					PathGradientBrush pgb = new PathGradientBrush (path);
					pgb.CenterPoint = center;
					// FromCenter puts sampleColor1 at the centre and sampleColor2 at the rim;
					// FromCorner swaps the two colors.
					pgb.CenterColor = dt == GradientType.FromCenter ? sampleColor1 : sampleColor2;
					pgb.SurroundColors = new Color[] { dt == GradientType.FromCenter ? sampleColor2 : sampleColor1 };
					myBrush = pgb;
					break;
				case GradientType.Horizontal:
					myBrush = new LinearGradientBrush (rect, sampleColor1, sampleColor2, LinearGradientMode.Horizontal);
					break;
				case GradientType.Vertical:
					myBrush = new LinearGradientBrush (rect, sampleColor1, sampleColor2, LinearGradientMode.Vertical);
					break;
			}

			// The caller owns the returned brush and disposes it. A null result is possible and is
			// checked by both callers.
			return myBrush;
		}

		#endregion

	}
}
