namespace GrapeCity.ActiveReports.Chart.Internal;

using System.Drawing;

/// <summary>
/// Base for elements that adjust a layout rectangle to their borders.
/// </summary>
internal abstract class BoundsElement: PaintableElementBase
{
	/// <summary>
	/// Adjusts a rectangle to the element's border.
	/// </summary>
	/// <param name="bounds">The rectangle to adjust.</param>
	/// <param name="shrink">True shrinks the rectangle; false enlarges it.</param>
	public abstract void AdjustBounds(ref RectangleF bounds, bool shrink);

	/// <summary>
	/// Left empty; derived elements paint in DrawContent instead.
	/// </summary>
	public override void Draw(GraphicsStateBase graphics)
	{
	}
}
