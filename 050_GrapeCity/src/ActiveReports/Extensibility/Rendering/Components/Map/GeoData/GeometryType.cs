/*
 * Kinds of geometry a map shape can hold, with explicit unsigned codes from 1 to 17.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
	/// <summary>
	/// Flagged as not CLS-compliant because the underlying type is uint.
	/// </summary>
	[CLSCompliant(false)]
	public enum GeometryType : uint
	{
		/// <summary>
		/// Codes are set explicitly and none is zero, so default(GeometryType) matches no member.
		/// </summary>
		Point = 1,
		LineString = 2,
		Polygon = 3,
		MultiPoint = 4,
		MultiLineString = 5,
		MultiPolygon = 6,
		GeometryCollection = 7,
		CircularString = 8,
		CompoundCurve = 9,
		CurvePolygon = 10,
		MultiCurve = 11,
		MultiSurface = 12,
		Curve = 13,
		Surface = 14,
		PolyhedralSurface = 15,
		Tin = 16,
		Triangle = 17,
	}
}
