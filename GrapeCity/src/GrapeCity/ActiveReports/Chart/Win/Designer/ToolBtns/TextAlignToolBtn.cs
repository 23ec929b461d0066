/*
 * Toolbar drop-down for choosing text alignment: it hosts a TextAlignPicker and copies the
 * picker's Alignment into its own public field whenever the picker raises Picked. It also draws a
 * two-line glyph on the button whose horizontal and vertical position reflect that field. The
 * hosted item starts hidden and is made visible the first time the button face is painted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	#region Text Align Tool Strip Button

	internal class TextAlignToolBtn : ToolStripDropDown, IPainter
	{
		private const int CDROPDOWN_WIDTH = 12;

		private TextAlignPicker control = new TextAlignPicker();
		/// <summary>
		/// Read by Draw and updated from the picker on Picked; assigning it directly does not
		/// update the picker.
		/// </summary>
		public Alignment Alignment = Alignment.Center;

		public TextAlignToolBtn()
		{
			control.Alignment = Alignment;
			control.Size = new Size(100, 128);
			control.Picked += new EventHandler(pp_Picked);
			// AutoSize is off so the host keeps the picker's 100x128 size; it stays hidden until
			// Draw runs.
			Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = control.Size, Visible = false });
		}
		internal TextAlignPicker Control
		{
			get
			{
				return control;
			}
		}

		void IPainter.Draw(System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			ToolStripItem host = Items[0];
			host.Visible = true;
			Rectangle area = new Rectangle(bounds.X, bounds.Y, bounds.Width - CDROPDOWN_WIDTH, bounds.Height);
			int shiftX = -1, shiftY = 0;
			area.Offset(shiftX, shiftY);

			// Each stroke spans two thirds of the area, e.g. 30 pixels wide gives 20.
			int lineWidth = (int)(((float)2 * area.Width) / 3);
			int offsetX = 0, offsetY = 0, indent = 0;
			// Centred for Center, Top and Bottom, flush right for the Right variants, flush left
			// for every other value; indent records which end of the second line gets shortened.
			switch (Alignment) {
				case Alignment.Center:
				case Alignment.Top:
				case Alignment.Bottom:
					offsetX = (area.Width - lineWidth) / (int)2;
					break;
				case Alignment.Right:
				case Alignment.TopRight:
				case Alignment.BottomRight:
					offsetX = area.Width - lineWidth;
					indent = -2;
					break;
				default: 
					offsetX = 0;
					indent = 2;
					break;
			}
			// Bottom variants sit at the bottom, Center/Left/Right in the middle, and any other
			// value keeps offsetY 0, the top; the 3 is the height of two lines drawn 2 pixels
			// apart.
			switch (Alignment) {
				case Alignment.Bottom:
				case Alignment.BottomLeft:
				case Alignment.BottomRight:
					offsetY = area.Height - 3;
					break;
				case Alignment.Center:
				case Alignment.Left:
				case Alignment.Right:
					offsetY = (area.Height - 3) / (int)2;
					break;
			}
			Point start = area.Location;
			start.Offset(offsetX, offsetY);
			Point end = start;
			end.Offset(lineWidth, 0);
			g.DrawLine(SystemPens.ControlText, start, end);
			start.Y += 2;
			end.Y += 2;
			// The second line is shortened by 2 on the right for left alignment (indent 2), on the
			// left for right alignment (-2), and on both ends when centred (0).
			if (indent >= 0)
			{
				end.X -= 2;
			}
			if (indent <= 0)
			{
				start.X += 2;
			}
			g.DrawLine(SystemPens.ControlText, start, end);

			if (!enabled)
			{
				HatchPainter.FillHatchBackground(g, bounds);
			}
		}

		private void pp_Picked(object sender, EventArgs e)
		{
			// Senders that are not a TextAlignPicker are ignored.
			TextAlignPicker picker = sender as TextAlignPicker;
			if (null != picker)
			{
				Alignment = picker.Alignment;
			}
		}
	}
	#endregion
}
