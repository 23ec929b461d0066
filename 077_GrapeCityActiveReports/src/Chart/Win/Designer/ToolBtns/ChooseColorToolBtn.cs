using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Internal2;

	/// <summary>
	/// Shows the current colour as a swatch on the button and updates Color when the hosted picker
	/// raises Picked.
	/// </summary>
	internal class ChooseColorToolBtn : ToolStripDropDown, IButtonPainter
	{
		public Color Color;
		ColorPicker control = new ColorPicker();

		#region Public Surface

		public ChooseColorToolBtn ()
		{
			this.control.Size = new System.Drawing.Size (208, 228);
			this.control.Picked += this.colorPicker_Picked;

			this.Items.Add (
				new ToolStripControlHost (this.control) { AutoSize = false, Size = this.control.Size, Visible = false}
				);
		}

		void IButtonPainter.Draw (System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// This is set on every paint, so the hosted picker is already visible whenever the
			// drop-down opens.
			this.Items[0].Visible = true;	// We want user to be able to see both of the
							// color-choosing components (Choose from Palette & More Colors...)
							// when the toolbar button is clicked
							// (not just when the drop-down is open).

			using (Brush brush = new SolidBrush (Color))
				g.FillRectangle (brush, new Rectangle (bounds.X + 6, bounds.Y + 4, bounds.Width - 6 - 16, bounds.Height - 8));

			if (!enabled) GraphicsHelper.FillHatchBackground (g, bounds);
		}

		#region Properties

		internal ColorPicker Control { get { return control; } }

		#endregion

		#endregion

		#region Implementation

		void colorPicker_Picked (object sender, ColorChangedEventArgs e)
		{
			Color = e.NewColor;
		}

		#endregion
	}
}
