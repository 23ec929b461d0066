/*
 * Tests a point against a shape's interior or its stroke, and tests another shape for
 * intersection.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IShapeBehavior : IQueryInterface
    {
        bool _contains(IPoint point);

        bool _containsInStroke(IPoint point);

        bool _intersectsWith(IShape other);
    }
}
