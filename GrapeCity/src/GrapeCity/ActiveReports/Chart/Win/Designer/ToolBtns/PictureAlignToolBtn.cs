/*
 * Implements a tool button for choosing how a picture is placed, using a hosted PicturePutPicker
 * at a fixed 208 by 200 size, starting at Top. PictureAlign reads and writes the picker's value.
 * Draw paints a small diagram: an outer frame for the area and an inner half-size frame positioned
 * according to the placement.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	/// <summary>
	/// Tool button for picture align selecting
	/// </summary>
	internal class PictureAlignToolBtn : ToolStripDropDown, GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter
	{
		PicturePutPicker control = new PicturePutPicker();

		public PictureAlignToolBtn()
		{
			control.PictureAlign = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Top;
			this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = new Size(208, 200) });
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle PictureAlign
		{
			get { return control.PictureAlign; }
			set { control.PictureAlign = value; }
		}

		void GrapeCity.ActiveReports.Chart.Win.Dpi.IPainter.Draw(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			// The right 12 pixels are dropped, and bounds is replaced, so the disabled hatch below
			// covers only this narrower area.
			int left = bounds.X,
				top = bounds.Y,
				width = bounds.Width - 12,
				height = bounds.Height;
			bounds = new Rectangle(left, top, width, height);

			Rectangle rect = Rectangle.Inflate(bounds, -2, -2);
			// The inset area is shifted one pixel left.
			rect.Offset(-1, 0);

			// The inner frame is half the area in each direction, and dx and dy are quarter
			// offsets that center it on one axis: in a 40 by 20 area it is 20 by 10, with dx = 10
			// and dy = 5.
			Rectangle rctPatt = new Rectangle(rect.Left, rect.Top, rect.Width / 2, rect.Height / 2);
			int dx = rect.Width / 4;
			int dy = rect.Height / 4;
			switch (control.PictureAlign)
			{
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Bottom:
					// Bottom centers it horizontally against the bottom edge; for 40 by 20 the
					// offset is (10, 10).
					rctPatt.Offset(dx, rect.Height - rctPatt.Height);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Top:
					rctPatt.Offset(dx, 0);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Left:
					rctPatt.Offset(0, dy);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Right:
					// Right centers it vertically against the right edge; for 40 by 20 the offset
					// is (20, 5).
					rctPatt.Offset(rect.Width - rctPatt.Width, dy);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Centered:
					rctPatt.Offset(dx, dy);
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Stretched:
					// Stretched makes the inner frame equal to the whole area.
					rctPatt = rect;
					break;
				case GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Tiled:
					break;
			}

			// Tiled draws two frames instead of one: the top-left quarter, then the remaining
			// bottom-right part; for 40 by 20 the second frame starts at (20, 10) and is 20 by 10.
			if (GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.PicturePutStyle.Tiled == control.PictureAlign)
			{
				g.FillRectangle(SystemBrushes.ControlLightLight, rect);
				g.DrawRectangle(SystemPens.ControlText, rect);

				rctPatt.Location = rect.Location;
				g.DrawRectangle(SystemPens.ControlText, rctPatt);

				rctPatt.Offset(rctPatt.Width, rctPatt.Height);
				rctPatt.Width = rect.Width - rctPatt.Width;
				rctPatt.Height = rect.Height - rctPatt.Height;
				g.DrawRectangle(SystemPens.ControlText, rctPatt);
			}
			else
			{
				// The inner frame is drawn before the outer one, so the outer border stays on top
				// wherever they overlap.
				g.FillRectangle(SystemBrushes.ControlLightLight, rect);
				g.DrawRectangle(SystemPens.ControlText, rctPatt);
				g.DrawRectangle(SystemPens.ControlText, rect);
			}

			if (!enabled)
				GrapeCity.ActiveReports.Chart.Win.Dpi.HatchPainter.FillHatchBackground(g, bounds);
		}
	}
}
