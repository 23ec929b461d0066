/*
 * Converts a rectangle given by its top-left corner into a _RectangleShape placed by its centre;
 * for example, left 10 and width 40 give x 30.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @hidden
     */
    public class _ShapeBuilder
    {
        public static readonly _ShapeBuilder _defaultShapeBuilder = new _ShapeBuilder();

        public _RectangleShape _BuildRectangleShapeFromRect(IRectangle rectangle)
        {
            var x = rectangle.left + rectangle.width * 0.5;
            var y = rectangle.top + rectangle.height * 0.5;
            return new _RectangleShape(x, y, rectangle.width, rectangle.height);
        }
    }
}
