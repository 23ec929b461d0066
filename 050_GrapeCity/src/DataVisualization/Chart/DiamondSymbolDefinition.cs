/*
 * Builds a diamond-shaped symbol from a bounding rectangle. createSymbol puts a vertex at the
 * midpoint of each rectangle edge, wraps the four in a polygon, builds a base style and applies
 * the caller's style onto it, and adds a rotation about the center when an angle is given. The
 * builder reports name "Diamond", type "Symbol" and priority 4, and hands out a new
 * DiamondSymbolDefinition on each call.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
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
            // Vertices go top, right, bottom, left; for center (10,10), width 8 and height 6 they
            // are (10,7), (14,10), (10,13) and (6,10).
            var points = new List<IPoint>();
            points.push<IPoint>(new Point(rectangle.center.x, rectangle.center.y - rectangle.height * (double)0.5));
            points.push<IPoint>(new Point(rectangle.center.x + rectangle.width * (double)0.5, rectangle.center.y));
            points.push<IPoint>(new Point(rectangle.center.x, rectangle.center.y + rectangle.height * (double)0.5));
            points.push<IPoint>(new Point(rectangle.center.x - rectangle.width * (double)0.5, rectangle.center.y));
            var shape = new _PolygonShape(points);
            // The base style is built first and the caller's style is applied onto it second, so
            // the caller's values are layered over the default.
            var sty = _StyleUtility._buildStyle(null, null, null, null, (double)1, null, null);
            _StyleUtility._applyAllStyle(sty, style);
            IMatrix matrix = null;
            // With no angle the matrix stays null; otherwise degrees become radians, so 90 gives
            // PI/2 about the center.
            if (angle != null)
            {
                matrix = new Matrix();
                matrix.rotate(((double)angle) * GrapeCity.DataVisualization.TypeScript.Math.PI / 180, rectangle.center);
            }
            return new DiamondSymbol(shape, sty, matrix, rectangle);
        }
    }
    public class DiamondSymbolDefinitionBuilder : ISymbolDefinitionBuilder
    {
        /// <summary>
        /// Set once by the static constructor below.
        /// </summary>
        public static readonly DiamondSymbolDefinitionBuilder _diamondSymbolDefinitionBuilder;
        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        public DiamondSymbolDefinitionBuilder()
        {
            this.name = "Diamond";
            this.type = "Symbol";
            this.priority = 4;
        }
        public ISymbolDefinition buildSymbolDefinition()
        {
            return new DiamondSymbolDefinition();
        }
        /// <summary>
        /// Returns itself for exactly the two names listed and null for any other name.
        /// </summary>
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
        static DiamondSymbolDefinitionBuilder()
        {
            _diamondSymbolDefinitionBuilder = new DiamondSymbolDefinitionBuilder();
        }
    }
}
