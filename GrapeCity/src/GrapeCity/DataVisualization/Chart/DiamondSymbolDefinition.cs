/*
 * Turns a bounding rectangle into a diamond symbol. Four points at the midpoints of the
 * rectangle's edges form a polygon. The caller's style is applied over a freshly built base style,
 * and an optional angle in degrees becomes a rotation about the rectangle's centre.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class DiamondSymbolDefinition : ISymbolDefinition
    {
        public string type { get; private set; }
        public DiamondSymbolDefinition()
        {
            this.type = "Diamond";
        }
        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            var path = new List<IPoint>();
            // Points run top, right, bottom, left; a 10x6 rectangle centred at (0,0) gives (0,-3),
            // (5,0), (0,3), (-5,0).
            path.push(new Point(rectangle.center.x, rectangle.center.y - rectangle.height * 0.5));//top
            path.push(new Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y));//right
            path.push(new Point(rectangle.center.x, rectangle.center.y + rectangle.height * 0.5));//bottom
            path.push(new Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y));//left
            var symbol = new _PolygonShape(path);

            var ourStyle = _StyleUtility._buildStyle(null, null, null, null, 1, null, null);
            _StyleUtility._applyAllStyle(ourStyle, style);
            // Stays null without an angle, so the symbol is drawn unrotated.
            IMatrix matrix = null;
            if (angle != null)
            {
                matrix = new Matrix(null);
                matrix.rotate((double)angle * Math.PI / 180, rectangle.center);
            }
            return new DiamondSymbol(symbol, ourStyle, matrix, rectangle);
        }
    }
}
