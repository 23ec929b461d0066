/*
 * Implements a tool button that shows a preview of the picture chosen in the hosted PicturePicker.
 * Image reads and writes the picker's own image. Draw paints either a resource text when no image
 * is set or a scaled thumbnail, and adds a hatch when the button is disabled.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Tool button for picture selection with preview
	/// </summary>
	internal class ChoosePictureToolBtn : ToolStripDropDown, GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter
	{
		private Image image;
		/// <summary>
		/// The picker owns the selected image, and the Image property forwards both get and set to
		/// it.
		/// </summary>
		private PicturePicker control = new PicturePicker();

		public ChoosePictureToolBtn()
		{
			this.Items.Add(new ToolStripControlHost(control));
		}

		public Image Image
		{
			get { return control.Image; }
			set { control.Image = value; }
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter.Draw(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			Image tmp = Image;
			if (tmp == null)
			{
				StringFormat sf1 = new StringFormat();
				sf1.Alignment = StringAlignment.Near;
				sf1.LineAlignment = StringAlignment.Center;
				// Placeholder text from the resource table, shown left-aligned and vertically
				// centered when no image is set.
				g.DrawString(GrapeCity.ActiveReports.Chart.Win.Dpi.ResourceLoader.LookupData(41595), this.Font, SystemBrushes.ControlText, bounds, sf1);
			}
			else
			{
				Rectangle rect1 = Rectangle.Inflate(bounds, -2, -2);
				// The thumbnail is made at exactly the inset size, so the image is stretched to
				// fit; it is disposed after drawing, and the picker's image is left as is.
				using (Image tmp1 = Image.GetThumbnailImage(rect1.Width, rect1.Height, null, System.IntPtr.Zero))
				{
					g.DrawImage(tmp1, rect1);
				}
			}

			if (!enabled)
				GrapeCity.ActiveReports.Chart.Win.Dpi.HatchPainter.FillHatchBackground(g, bounds);
		}
	}
}
