using System.Diagnostics;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <include file='Doc/GeoPoint.xml' path='doc/type[@name="GeoPoint"]/*'/>
	[DebuggerDisplay("{X}, {Y}")]
	public sealed class GeoPoint : GeoShape
	{
		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.#ctor(double, double)"]/*'/>
		public GeoPoint(double x, double y)
			: this(x, y, null, null)
		{
		}

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.#ctor(double, double)_1"]/*'/>
		public GeoPoint(double x, double y, double? z, double? m)
			: base(GeometryType.Point)
		{
			// The values are set only here and never change afterwards. This lets the container
			// shapes cache values derived from points.
			X = x;
			Y = y;
			Z = z;
			M = m;
		}

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.X"]/*'/>
		public double X { get; private set; }

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.Y"]/*'/>
		public double Y { get; private set; }

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.Z"]/*'/>
		public double? Z { get; private set; }

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.M"]/*'/>
		public double? M { get; private set; }

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.IsEmpty"]/*'/>
		public override bool IsEmpty => false;

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.Is3D"]/*'/>
		public override bool Is3D => Z != null;

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.IsMeasured"]/*'/>
		public override bool IsMeasured => M != null;

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.PointsCount"]/*'/>
		public override int PointsCount => 1;

		/// <include file='Doc/GeoPoint.xml' path='doc/member[@name="GeoPoint.Bounds"]/*'/>
		public override RectangleF Bounds => new RectangleF((float)X, (float)Y, 0, 0);
	}
}
