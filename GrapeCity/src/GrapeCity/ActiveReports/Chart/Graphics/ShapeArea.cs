/*
 * Mutable record that ImageMap hit-tests, pairing an area's bounding rectangle and region with its
 * mouse handler, draw parameters and inverted transform.
 */
namespace GrapeCity.ActiveReports.Chart.Graphics
{
	using System.Drawing;

	using System.Numerics;

	public sealed class ShapeArea
	{
		// bounding rectangle and region
		public RectangleF Bounds;
		public GrapeCity.ActiveReports.Chart.Drawing.Region Region;

		// interactive capability
		public IMouseHandler Handler;
		public DrawParams DrawParams;

		public Matrix3x2 InvertedTransform;
	}
}
