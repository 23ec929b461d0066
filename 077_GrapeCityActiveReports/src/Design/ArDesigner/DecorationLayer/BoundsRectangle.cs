using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	/// <summary>
	/// Represents a rectangle in design surface used for providing 
	/// information about selection or exact location and size of an arbitrary rectangular area. 
	/// </summary>
	internal sealed class BoundsRectangle : DecorationItem
	{
		private readonly Rectangle _bounds;

		public BoundsRectangle(Rectangle bounds)
		{
			_bounds = bounds;
		}

		#region IDecorationItem Members
		public override void PaintImpl(Graphics graphics)
		{
			Size size = _bounds.Size;
			Rectangle partBounds = new Rectangle(_bounds.Location,size);
			// The pen is inset, so its 2-unit width is drawn inside the bounds and stays within
			// the area invalidated by UpdateScreenArea.
			graphics.DrawRectangle(Defaults.DecorationPen, partBounds);
		}

		/// <summary>
		/// The invalidated area is the bounds as given; with an inset pen nothing is painted
		/// outside them.
		/// </summary>
		public override void UpdateScreenArea(IInvalidAreaContainer container)
		{
			container.AddRectangle(_bounds);
		}
		#endregion
	}
}
