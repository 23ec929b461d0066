/*
 * Converts a rectangle given by left, top, width and height into a _RectangleShape placed by its
 * center; _defaultShapeBuilder is a shared instance holding no state.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ShapeBuilder
    {
        public static readonly _ShapeBuilder _defaultShapeBuilder = new _ShapeBuilder();
        public _RectangleShape _BuildRectangleShapeFromRect(IRectangle rectangle) {
            var centerX = rectangle.left + rectangle.width * 0.5;
            // For example, top 10 and height 40 give centerY 30.
            var centerY = rectangle.top + rectangle.height * 0.5;
            return new _RectangleShape(centerX, centerY, rectangle.width, rectangle.height, 0.0);
        }
    }
}
