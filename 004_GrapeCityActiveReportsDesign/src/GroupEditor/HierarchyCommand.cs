/*
 * A clickable command drawn as an image on a filled rectangle; the constructor scales the image
 * and rejects a null action, and callers set Bounds and SolidBrush before DrawCommand.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	internal class HierarchyCommand
	{
		internal HierarchyCommand(Image image, Action action, string toolTipText)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			Image = Scaling.ScaleImage(image);
			Action = action;
			ToolTipText = toolTipText;
		}

		internal Image Image { get; private set; }
		internal Action Action { get; private set; }
		internal Rectangle Bounds { get; set; }
		internal SolidBrush SolidBrush { get; set; }
		internal string ToolTipText { get; set; }

		internal void DrawCommand(Graphics g)
		{
			g.FillRectangle(SolidBrush, Bounds);
			// Insets the image 2 pixels from the top-left of Bounds at its own size, so Bounds at
			// (10,10) draws it at (12,12).
			var bnd = new Rectangle(Bounds.X + 2, Bounds.Y + 2, Image.Width, Image.Height);
			g.DrawImage(Image, bnd);
		}
	}
}
