/*
 * Creates dot symbols: createSymbol turns the rectangle into an arc centered on it whose radii are
 * half its width and height, layers the caller's style over a base style and adds an optional
 * rotation about the center. The builder registers as "Dot", type "Symbol", priority 6.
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
            // Radii follow the rectangle separately, so width 10 and height 6 give radii 5 and 3,
            // an ellipse rather than a circle; the last three arguments are 0, 0 and
            // _Utility._PI2.
            var dot = new _ArcShape(rectangle.center, rectangle.width / 2, rectangle.height / 2, 0, 0, _Utility._PI2);
            var sty = _StyleUtility._buildStyle(null, null, null, null, (double)1, null, null);
            _StyleUtility._applyAllStyle(sty, style);
            IMatrix matrix = null;
            if (angle != null)
            {
                matrix = new Matrix();
                // A 45 degree angle becomes PI/4 radians, turning the dot about the rectangle's
                // center.
                matrix.rotate(((double)angle) * GrapeCity.DataVisualization.TypeScript.Math.PI / 180, rectangle.center);
            }
            return new DotSymbol(dot, sty, matrix, rectangle);
        }
    }
    public class DotSymbolDefinitionBuilder : ISymbolDefinitionBuilder
    {
        /// <summary>
        /// Shared instance created once in the static constructor.
        /// </summary>
        public static readonly DotSymbolDefinitionBuilder _dotSymbolDefinitionBuilder;
        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        public DotSymbolDefinitionBuilder()
        {
            this.name = "Dot";
            this.type = "Symbol";
            this.priority = 6;
        }
        public ISymbolDefinition buildSymbolDefinition()
        {
            return new DotSymbolDefinition();
        }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ISymbolDefinitionBuilder":
                    return this;
            }
            return null;
        }
        static DotSymbolDefinitionBuilder()
        {
            _dotSymbolDefinitionBuilder = new DotSymbolDefinitionBuilder();
        }
    }
}
