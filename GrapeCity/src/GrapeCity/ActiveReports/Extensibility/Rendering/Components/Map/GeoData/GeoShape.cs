using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoShape.xml' path='doc/type[@name="GeoShape"]/*'/>
	public abstract class GeoShape
	{
		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.#ctor(GeometryType)"]/*'/>
		protected GeoShape(GeometryType type)
		{
			Type = type;
		}

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.Type"]/*'/>
		public GeometryType Type { get; private set; }

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.IsEmpty"]/*'/>
		public abstract bool IsEmpty { get; }

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.Is3D"]/*'/>
		public abstract bool Is3D { get; }

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.IsMeasured"]/*'/>
		public abstract bool IsMeasured { get; }

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.Center"]/*'/>
		public virtual PointF Center
		{
			// The default centre is the midpoint of the bounds. For the bounds (10,20,4,6) this
			// gives (12,23).
			get
			{
				var bounds = Bounds;
				return new PointF((float)(bounds.X + bounds.Width / 2), (float)(bounds.Y + bounds.Height / 2));
			}
		}

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.PointsCount"]/*'/>
		public abstract int PointsCount { get; }

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.Bounds"]/*'/>
		public virtual RectangleF Bounds => RectangleF.Empty;

		/// <include file='Doc/GeoShape.xml' path='doc/member[@name="GeoShape.GetPointsBounds(IEnumerable{GeoPoint})"]/*'/>
		protected RectangleF GetPointsBounds(IEnumerable<GeoPoint> points)
		{
			// The seeds are reversed, so the first point always replaces them. With no points, the
			// min stays MaxValue and the max stays MinValue, and an empty rectangle is returned.
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			foreach (var point in points)
			{
				if (point.X < minX) minX = point.X;
				if (point.X > maxX) maxX = point.X;
				if (point.Y < minY) minY = point.Y;
				if (point.Y > maxY) maxY = point.Y;
			}

			if (minX > maxX)
				return RectangleF.Empty;

			// Doubles are narrowed to float here, so large or very precise coordinates lose
			// precision.
			return new RectangleF((float)minX, (float)minY, (float)(maxX - minX), (float)(maxY - minY));
		}
	}
}
