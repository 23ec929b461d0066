/*
 * Names six region kinds, from single shapes to intersections and unions.
 */
namespace GrapeCity.DataVisualization.Chart {

    public enum RegionType {
        RectangleRegion,
        PathRegion,
        EllipseRegion,
        PolygonRegion,
        IntersectionRegion,
        UnionRegion
    }

}
