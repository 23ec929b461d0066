/*
 * Abstract base for everything a decoration layer paints and invalidates.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal abstract class DecorationItem : IDecorationItem
	{
		#region IDecorationItem Members
		public abstract void PaintImpl(Graphics graphics);

		public abstract void UpdateScreenArea(IInvalidAreaContainer container);
		#endregion
	}
}
