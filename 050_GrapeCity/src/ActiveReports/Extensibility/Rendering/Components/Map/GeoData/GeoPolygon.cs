using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Represents an implementation of Query Profile Polygon, that is planar surface
	/// defined by set of boundaries where the exterior boundary is defined by one ring and
	/// the interior boundaries or holes are defined by zero or more rings.
	/// </summary>
	public class GeoPolygon : GeoSurface
	{
		/// <summary>
		/// Rings are copied into a list once at construction, so later changes to the caller's
		/// sequence do not affect this polygon or its cached values.
		/// </summary>
		private readonly IList<GeoLinearRing> _rings;

		/// <summary>
		/// These nullable fields cache values computed on first read; the rings never change, so
		/// the cache is never reset.
		/// </summary>
		private bool? _isEmpty;
		private bool? _is3D;
		private bool? _isMeasured;
		private int? _pointsCount;
		private RectangleF? _bounds;

		/// <summary>
		/// Initializes a new instance of <see cref="GeoPolygon"/> class.
		/// </summary>
		[CLSCompliant(false)]
		protected GeoPolygon(GeometryType type, IEnumerable<GeoLinearRing> rings) : base(type)
		{
			// A null sequence is rejected, but an empty one is accepted and yields an empty
			// polygon with no exterior ring.
			if (rings == null)
			{
				throw new ArgumentNullException(nameof(rings));
			}

			// The first ring becomes the exterior and every later ring is a hole, so the input
			// order matters.
			_rings = rings.ToList();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="GeoPolygon"/> class.
		/// </summary>
		public GeoPolygon(IEnumerable<GeoLinearRing> rings) : this(GeometryType.Polygon, rings)
		{
		}

		/// <summary>
		/// Gets the rings of this <see cref="GeoPolygon"/>. The first ring is external, and all other are internal.
		/// </summary>
		/// <value>The rings of this <see cref="GeoPolygon"/>.</value>
		public IEnumerable<GeoLinearRing> Rings => this._rings;

		/// <summary>
		/// Gets the exterior ring of this <see cref="GeoPolygon"/>.
		/// </summary>
		/// <value>The exterior ring of this <see cref="GeoPolygon"/>.</value>
		public GeoLinearRing ExteriorRing => this.Rings.FirstOrDefault();

		/// <summary>
		/// Gets the interior rings of this <see cref="GeoPolygon"/>.
		/// </summary>
		/// <value>The interior rings of this <see cref="GeoPolygon"/>.</value>
		public IEnumerable<GeoLinearRing> InteriorRings => this.Rings.Skip(1);

		/// <inheritdoc/>
		public override bool IsEmpty => this._isEmpty ?? (this._isEmpty = this.ExteriorRing == null || this.ExteriorRing.IsEmpty).Value;

		/// <inheritdoc/>
		public override bool Is3D => this._is3D ?? (this._is3D = this.Rings.Any(r => r.Is3D)).Value;

		/// <inheritdoc/>
		public override bool IsMeasured => this._isMeasured ?? (this._isMeasured = this.Rings.Any(r => r.IsMeasured)).Value;

		/// <inheritdoc/>
		public override int PointsCount => this._pointsCount ?? (this._pointsCount = this.Rings.Sum(x => x.PointsCount)).Value;

		/// <inheritdoc/>
		public override RectangleF Bounds => this._bounds ?? (this._bounds = this.ExteriorRing?.Bounds ?? RectangleF.Empty).Value;

		/// <inheritdoc/>
		public override PointF Center => this.ExteriorRing?.Center ?? PointF.Empty;
	}
}
