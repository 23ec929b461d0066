using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity
{
	/// <summary>
	/// Represents an area in an image map.
	/// </summary>
	public class ImageMapArea
	{
		/// <summary>
		/// Creates an instance of an <see cref="ImageMapArea" /> with rectangular shape.
		/// </summary>
		public static ImageMapArea Rect(RectangleF rect)
		{
			// Bounds are stored as left, top, right, bottom, the order the Rectangle shape of
			// Coordinates expects.
			return new ImageMapArea(
				new[] {rect.Left, rect.Top, rect.Right, rect.Bottom},
				ImageMapShape.Rectangle);
		}

		/// <summary>
		/// Creates an instance of an <see cref="ImageMapArea" /> with polygon shape.
		/// </summary>
		public static ImageMapArea Polygon(IList<PointF> points)
		{
			// Each point takes two floats, X then Y; three points give six floats. The first point
			// is not repeated at the end, so callers close the shape themselves if needed.
			var args = new float[points.Count * 2];
			for (var i = 0; i < points.Count; i++)
			{
				args[i * 2] = points[i].X;
				args[i * 2 + 1] = points[i].Y;
			}

			return new ImageMapArea(
				args,
				ImageMapShape.Polygon);
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="coordinates">Coordinates of the area.</param>
		/// <param name="shape">The shape type.</param>
		/// <param name="id">Element id in the image to highlight on areas tooltips hover.</param>
		public ImageMapArea(float[] coordinates, ImageMapShape shape, string id = null)
		{
			// The array is stored as it is, so later changes to it by the caller show in
			// Coordinates.
			Coordinates = coordinates;
			Shape = shape;
			Id = id;
		}

		/// <summary>
		/// The area’s coordinates.
		/// </summary>
		/// <remarks>
		/// Rectangle: 4 floats: left-X, top-Y, right-X, bottom-Y.
		/// Polygon: Pairs of floats: X-Y, X-Y, ..., last element the same as the first to make a closed shape.
		/// </remarks>
		public float[] Coordinates { get; }

		/// <summary>
		/// Element id in the image to highlight on areas tooltips hover.
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// The image map’s shape.
		/// </summary>
		public ImageMapShape Shape { get; }
	}
}
