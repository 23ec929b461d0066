using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Represents base 2-dimensional geometric object.
	/// </summary>
	public abstract class GeoShape
	{
		/// <summary>
		/// Initializes a new instance of <see cref="GeoShape"/> class.
		/// </summary>
		[CLSCompliant(false)]
		protected GeoShape(GeometryType type)
		{
			// The geometry type is fixed at construction; subclasses pass their own type through
			// the base constructor.
			this.Type = type;
		}

		/// <summary>
		/// Gets geometry type.
		/// </summary>
		/// <value>The geometry type.</value>
		[CLSCompliant(false)]
		public GeometryType Type { get; private set; }

		/// <summary>
		/// Gets shape is empty object.
		/// </summary>
		/// <value>
		/// <br/> true if shape is empty.
		/// <br/> false if shape is NOT empty.
		/// </value>
		public abstract bool IsEmpty { get; }

		/// <summary>
		/// Gets shape has vertex which contains z-value.
		/// </summary>
		/// <value>
		/// <br/> true if shape has vertex which contains z-value.
		/// <br/> false if shape does not have vertex which contains z-value. It has 2-dimension.
		/// </value>
		public abstract bool Is3D { get; }

		/// <summary>
		/// Gets shape has vertex which contains m-value.
		/// </summary>
		/// <value>
		/// <br/> true if shape has vertex which contains m-value.
		/// <br/> false if shape does not have vertex which contains m-value. It does not use the measurement system.
		/// </value>
		public abstract bool IsMeasured { get; }

		/// <summary>
		/// Gets number of points.
		/// </summary>
		/// <value>Number of points.</value>
		public abstract int PointsCount { get; }

		/// <summary>
		/// Gets the center of the smallest rectangle containing this <see cref="GeoShape"/>.
		/// </summary>
		/// <value>The center of the smallest rectangle containing this <see cref="GeoShape"/>.</value>
		public virtual PointF Center
		{
			// The center is the middle of the bounding box. For bounds (10, 20, 4, 6) it gives
			// (12, 23).
			get
			{
				var bounds = this.Bounds;
				return new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			}
		}

		/// <summary>
		/// Gets the smallest rectangle containing this <see cref="GeoShape"/>, in the given coordinate system.
		/// </summary>
		/// <value>The smallest rectangle containing this <see cref="GeoShape"/>.</value>
		public virtual RectangleF Bounds => RectangleF.Empty;

		/// <summary>
		/// Gets the smallest rectangle containing given points.
		/// </summary>
		/// <param name="points">The points.</param>
		protected RectangleF GetPointsBounds(IEnumerable<GeoPoint> points)
		{
			// The minimums start at double.MaxValue and the maximums at double.MinValue, so the
			// first point sets all four.
			double minLongitude = double.MaxValue;
			double maxLongitude = double.MinValue;
			double minLatitude = double.MaxValue;
			double maxatitude = double.MinValue;

			// With no points the extremes are never replaced, and an empty rectangle is returned
			// instead.
			foreach (var point in points)
			{
				if (point.X < minLongitude)
				{
					minLongitude = point.X;
				}

				if (point.X > maxLongitude)
				{
					maxLongitude = point.X;
				}

				if (point.Y < minLatitude)
				{
					minLatitude = point.Y;
				}

				if (point.Y > maxatitude)
				{
					maxatitude = point.Y;
				}
			}

			if (minLongitude > maxLongitude)
			{
				return RectangleF.Empty;
			}

			// X is treated as longitude and Y as latitude. For points (1,2) and (4,7) the result
			// is (1, 2, 3, 5), narrowed to float.
			return new RectangleF((float) minLongitude, (float) minLatitude, (float) (maxLongitude - minLongitude), (float) (maxatitude - minLatitude));
		}
	}
}
