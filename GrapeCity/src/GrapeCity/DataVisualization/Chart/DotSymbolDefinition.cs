/*
 * Builds a dot symbol whose ellipse fits the given rectangle. It uses the same style layering and
 * optional degree-to-radian rotation about the centre as the diamond definition.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DotSymbolDefinition : ISymbolDefinition
    {
        public string type { get; private set; }
        public DotSymbolDefinition()
        {
            this.type = "Dot";
        }
        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            // Radii are half the width and height, so a 10x6 rectangle yields radii 5 and 3.
            var symbol = new _ArcShape(rectangle.center, rectangle.width / 2, rectangle.height / 2, 0, 0, _Utility._PI2);
            var ourStyle = _StyleUtility._buildStyle(null, null, null, null, 1, null, null);
            _StyleUtility._applyAllStyle(ourStyle, style);
            IMatrix matrix = null;
            if (angle != null)
            {
                matrix = new Matrix(null);
                matrix.rotate((double)angle * Math.PI / 180, rectangle.center);
            }
            return new DotSymbol(symbol, ourStyle, matrix, rectangle);
        }
    }
}
