/*
 * Outlines a fixed screen rectangle with the shared decoration pen, and reports that same
 * rectangle to be repainted when the item is added or removed.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal sealed class BoundsRectangle : DecorationItem
	{
		private readonly Rectangle _bounds;

		public BoundsRectangle(Rectangle rect)
		{
			this._bounds = rect;
		}

		public override void PaintImpl(Graphics graphics)
		{
			Size size = this._bounds.Size;
			Rectangle rect = new Rectangle(this._bounds.Location, size);
			// The shared pen is inset-aligned, so its 2-pixel stroke stays inside _bounds.
			graphics.DrawRectangle(Defaults.DecorationPen, rect);
		}

		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			container.AddRectangle(this._bounds);
		}
	}
}
