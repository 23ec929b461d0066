/*
 * A ToolStripDropDown that hosts a ColorPicker and, through IPainter, paints the current Color as
 * a swatch on its toolbar button. The constructor adds the picker hidden. Picking a color stores
 * it in the public Color field, and the next Draw paints it. Draw also makes the hosted picker
 * visible.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	internal class ChooseColorToolBtn : ToolStripDropDown, IPainter
	{
		public Color Color;
		private ColorPicker control = new ColorPicker();


		public ChooseColorToolBtn()
		{
			control.Size = new Size(208, 228);
			control.Picked += new DesignerEventHandler2(this.colorPicker_Picked);


			this.Items.Add(new ToolStripControlHost(this.control)
			{
				AutoSize = false, Size = control.Size, Visible = false
			});
		}

		#region IPainter Members

		void IPainter.Draw(System.Drawing.Graphics g,
			Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			ToolStripItem item = this.Items[0];
			item.Visible = true;

			using (Brush b = new SolidBrush(this.Color))
			{
				// The swatch is inset 6 px on the left, 4 px top and bottom, and leaves 16 px on
				// the right. For example, 40x22 bounds give an 18x14 swatch at (6,4).
				g.FillRectangle(b, new Rectangle(
					bounds.X + 6, bounds.Y + 4, bounds.Width - 22, bounds.Height - 8));
			}

			if (!enabled)
			{
				// disabled state: lighten everything
				HatchPainter.FillHatchBackground(g, bounds);
			}
		}

		#endregion


		internal ColorPicker Control
		{
			get
			{
				return control;
			}
		}

		private void colorPicker_Picked(object sender, ColorPickedEventArgs e)
		{
			this.Color = e.PickedColor;
		}
	}
}
