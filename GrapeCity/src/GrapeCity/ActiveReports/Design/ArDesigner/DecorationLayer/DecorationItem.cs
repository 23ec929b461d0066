/*
 * Base for decorations: PaintImpl draws, and UpdateScreenArea reports the rectangles to repaint.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal abstract class DecorationItem : IDecorationItem
	{
		public abstract void PaintImpl(Graphics graphics);

		public abstract void UpdateScreenArea(IInvalidAreaContainer container);

		protected DecorationItem()
		{
		}
	}
}
