/*
 * Blank toolbar item that takes its size from the shared default item size and hands its painting
 * to the parent's renderer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarSeparator : ToolbarExItem
	{
		public ToolbarSeparator()
		{
			// Reads the static size at construction, so separators made before DPI scaling keep
			// the unscaled size.
			this.Bounds = new Rectangle(0, 0, ToolbarEx.DefaultItemSize.Width, ToolbarEx.DefaultItemSize.Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Paints nothing until the separator is attached to a toolbar.
			if (Parent != null)
				Parent.Renderer.RenderSeparator(new ToolbarExItemRenderArgs(Parent, e.ClipRectangle, e.Graphics, this));
		}
	}
}
