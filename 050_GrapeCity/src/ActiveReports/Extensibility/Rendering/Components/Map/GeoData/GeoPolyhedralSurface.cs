using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Represents collection of planar polygons.
	/// </summary>
	public class GeoPolyhedralSurface : GeoSurface
	{
		/// <summary>
		/// Polygons are copied once at construction; the cached values below rely on this list
		/// never changing.
		/// </summary>
		private readonly IList<GeoPolygon> _polygons;

		/// <summary>
		/// Each cache is filled on first read and kept for the lifetime of the object.
		/// </summary>
		private bool? _isEmpty;
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		private RectangleF? _bounds;

		/// <summary>
		/// Initializes a new instance of <see cref="GeoPolyhedralSurface"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public GeoPolyhedralSurface(GeometryType type, IEnumerable<GeoPolygon> polygons) : base(type)
		{
			// A null sequence throws, while an empty sequence gives a surface whose IsEmpty is
			// true.
			if (polygons == null)
			{
				throw new ArgumentNullException(nameof(polygons));
			}

			// The bounds are taken only from each polygon's exterior ring, so every polygon here
			// must have one.
			this._polygons = polygons.ToList();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="GeoPolyhedralSurface"/> class.
		/// </summary>
		public GeoPolyhedralSurface(IEnumerable<GeoPolygon> polygons) : this(GeometryType.PolyhedralSurface, polygons)
		{
		}

		/// <summary>
		/// Gets the polygons of this <see cref="GeoPolyhedralSurface"/>.
		/// </summary>
		/// <value>The polygons of this <see cref="GeoPolyhedralSurface"/>.</value>
		public IEnumerable<GeoPolygon> Polygons => this._polygons;

		/// <inheritdoc/>
		public override bool IsEmpty => this._isEmpty ?? (this._isEmpty = (this._polygons.Count == 0 || this._polygons.All(x => x.IsEmpty))).Value;

		/// <inheritdoc/>
		public override bool Is3D => this._is3D ?? (this._is3D = this.Polygons.Any(r => r.Is3D)).Value;

		/// <inheritdoc/>
		public override bool IsMeasured => this._isMeasured ?? (this._isMeasured = this.Polygons.Any(r => r.IsMeasured)).Value;

		/// <inheritdoc/>
		public override int PointsCount => this._pointsCount ?? (this._pointsCount = this.Polygons.Sum(x => x.PointsCount)).Value;

		/// <inheritdoc/>
		public override RectangleF Bounds => this._bounds ?? (this._bounds = this.GetPointsBounds(this.Polygons.SelectMany(x => x.ExteriorRing.Points))).Value;
	}
}
