/*
 * Holds a toolbar button's image, action, tooltip and hit rectangle, and paints the button. The
 * image is DPI-scaled once, in the constructor.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ToolbarCommand
	{
		internal Image Image { get; private set; }
		internal Action Action { get; private set; }
		internal Rectangle Bounds { get; set; }
		internal SolidBrush SolidBrush { get; set; }
		internal string ToolTipText { get; set; }

		internal ToolbarCommand(Image image, Action action, string toolTipText)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			Image = DpiScaling.ScaleImage(image);
			Action = action;
			ToolTipText = toolTipText;
      }

		internal void DrawCommand(Graphics g)
		{
			g.FillRectangle(SolidBrush, Bounds);
			// SolidBrush and Bounds must be set before drawing. The image is drawn at its own
			// size, inset 2 px from the top-left corner of Bounds.
			var imgpoint = new Rectangle(Bounds.X + 2, Bounds.Y + 2, Image.Width, Image.Height);
			g.DrawImage(Image, imgpoint);
		}
	}
}
