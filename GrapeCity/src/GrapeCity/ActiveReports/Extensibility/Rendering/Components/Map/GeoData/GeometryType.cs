/*
 * Lists the kinds of geometry as unsigned integer codes numbered 1 to 17.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData
{
    /// <summary>
    /// Geometry types.
    /// </summary>
    public enum GeometryType : uint
    {
        /// <summary>
        /// No member has the value 0, so a default or uninitialized GeometryType matches none of
        /// these names.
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
        Triangle = 17
    }
}
