/*
 * Holds a toolbar button's image, action and tooltip. The caller assigns Bounds and SolidBrush
 * before DrawCommand paints it.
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
			{
				throw new ArgumentNullException("action");
			}
			Image = image;
			Action = action;
			ToolTipText = toolTipText;
		}

		internal void DrawCommand(Graphics g)
		{
			g.FillRectangle(SolidBrush, Bounds);
			// The image is drawn 16x16 and inset 2 pixels. For example, Bounds at (10, 5) puts the
			// image at (12, 7).
			var imageBounds = new Rectangle(Bounds.X + 2, Bounds.Y + 2, 16, 16);
			g.DrawImage(Image, imageBounds);
		}
	}
}
