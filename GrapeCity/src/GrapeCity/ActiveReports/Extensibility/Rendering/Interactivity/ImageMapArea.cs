using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity
{
    /// <summary>
    /// A sensitive region within an Imagemap.
    /// </summary>
    public class ImageMapArea
    {
        /// <summary>
        /// The rectangle area.
        /// </summary>
        /// <param name="rect">The rect.</param>
        public static ImageMapArea Rect(RectangleF rect)
        {
            // The coordinates are stored edge-wise as left, top, right, bottom, not as x, y,
            // width, height. For example, a rectangle at (10, 20) with size 30x40 gives {10, 20,
            // 40, 60}.
            return new ImageMapArea(new[] { rect.Left, rect.Top, rect.Right, rect.Bottom }, ImageMapShape.Rectangle);
        }

        /// <summary>
        /// The Imagemap shape for a polygon.
        /// </summary>
        /// <param name="points"> The points.</param>
        public static ImageMapArea Polygon(IList<PointF> points)
        {
            // Points are flattened into x,y pairs, so three points give six floats. A null list
            // throws, and an empty list gives an empty array.
            var coords = new float[points.Count * 2];
            for (var i = 0; i < points.Count; i++)
            {
                coords[i * 2] = points[i].X;
                coords[i * 2 + 1] = points[i].Y;
            }

            return new ImageMapArea(coords, ImageMapShape.Polygon);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageMapArea"/> class.
        /// </summary>
        /// <param name="coordinates">The coordinates.</param>
        /// <param name="shape">One of the <see cref="ImageMapShape"/> values.</param>
        /// <param name="id">The unique identifier of the map area.</param>
        public ImageMapArea(float[] coordinates, ImageMapShape shape, string id = null)
        {
            // The array is kept by reference, so later changes made by the caller are visible
            // through Coordinates.
            Coordinates = coordinates;
            Shape = shape;
            Id = id;
        }

        /// <summary>
        /// Border coordinates of the Imagemap.
        /// </summary>
        public float[] Coordinates { get; }

        /// <summary>
        /// The unique identifier of the map area.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// One of the <see cref="ImageMapShape"/> values.
        /// </summary>
        public ImageMapShape Shape { get; }
    }
}
