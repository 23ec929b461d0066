/*
 * Outlines a fixed screen rectangle with a 1.5-pixel dashed pen with round caps in the system's
 * dark control color, and invalidates that rectangle when added or removed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal sealed class DashedRectangle : DecorationItem
	{
		private readonly Rectangle _bounds;

		private readonly Color _color = SystemColors.ControlDark;

		public DashedRectangle(Rectangle rect)
		{
			this._bounds = rect;
		}

		public override void PaintImpl(Graphics graphics)
		{
			using (Pen pen = new Pen(this._color, 1.5f))
			{
				pen.DashStyle = DashStyle.Dash;
				pen.DashCap = DashCap.Round;
				graphics.DrawRectangle(pen, this._bounds);
			}
		}

		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			container.AddRectangle(this._bounds);
		}
	}
}
