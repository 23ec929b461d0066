/*
 * Builds two chart marker symbols, a plus and a triangle, from a bounding rectangle, a caller
 * style and an optional rotation angle in degrees. Each definition class computes the shape's
 * points from the rectangle, combines a default style with the caller's style, and, when an angle
 * is given, builds a rotation matrix about the rectangle centre. Each builder class exposes a
 * static shared instance that reports a plugin name, type "Symbol" and priority, and creates its
 * definition. TriangleSymbol draws its polygon between a begin and a restore of the renderer's
 * transform.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class PlusSymbolDefinition : GrapeCity.DataVisualization.Chart.ISymbolDefinition
    {
        private string typeName;
        public string type { get { return this.typeName; } private set { this.typeName = value; } }
        public PlusSymbolDefinition()
        {
            this.type = "Plus";
        }

        /// <summary>
        /// The plus is two separate two-point polylines crossing at the rectangle centre, each
        /// spanning the full height or full width. For a 10 by 6 rectangle centred at (5,3), the
        /// vertical line runs from (5,0) to (5,6) and the horizontal line from (0,3) to (10,3).
        /// </summary>
        public GrapeCity.DataVisualization.Chart.ISymbol createSymbol(GrapeCity.DataVisualization.Chart.IRectangle rectangle, GrapeCity.DataVisualization.Chart.IStyle style, double? angle = null, GrapeCity.DataVisualization.Chart.SymbolLayout? symbolLayout = null)
        {
            // The default style carries 2 in one slot, and the caller's style is applied to it.
            // The combined style's strokeWidth is passed to both lines, so both always share the
            // same width.
            IStyle symbolStyle = _StyleUtility._buildStyle(default(double?), null, default(double?), null, new double?(2d), null, default(bool?));
            _StyleUtility._applyAllStyle(symbolStyle, style);

            List<IPoint> verticalPoints = new List<IPoint>();
            ArrayExtension.push<IPoint>(verticalPoints, new IPoint[] { new Point(rectangle.center.x, rectangle.center.y - rectangle.height * 0.5) });
            ArrayExtension.push<IPoint>(verticalPoints, new IPoint[] { new Point(rectangle.center.x, rectangle.center.y + rectangle.height * 0.5) });
            _PolylineShape verticalLine = new _PolylineShape(verticalPoints, symbolStyle.strokeWidth);

            List<IPoint> horizontalPoints = new List<IPoint>();
            ArrayExtension.push<IPoint>(horizontalPoints, new IPoint[] { new Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y) });
            ArrayExtension.push<IPoint>(horizontalPoints, new IPoint[] { new Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y) });
            _PolylineShape horizontalLine = new _PolylineShape(horizontalPoints, symbolStyle.strokeWidth);

            // The matrix stays null when no angle is given. Otherwise degrees are converted to
            // radians, so 90 becomes π/2, and the rotation pivots on the rectangle centre, so the
            // plus turns in place.
            IMatrix matrix = null;
            if (angle.HasValue)
            {
                matrix = new Matrix(null);
                matrix.rotate(angle.Value * GrapeCity.DataVisualization.TypeScript.Math.PI / 180d, rectangle.center);
            }
            return new PlusSymbol(verticalLine, horizontalLine, symbolStyle, matrix, rectangle);
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    public class PlusSymbolDefinitionBuilder : GrapeCity.DataVisualization.Chart.ISymbolDefinitionBuilder, GrapeCity.DataVisualization.Chart.IQueryInterface, GrapeCity.DataVisualization.Chart.IPlugin
    {
        /// <summary>
        /// Shared instance created once by the static constructor, so callers can use it without
        /// constructing their own builder.
        /// </summary>
        public static readonly GrapeCity.DataVisualization.Chart.PlusSymbolDefinitionBuilder _plusSymbolDefinitionBuilder;
        private string pluginName;
        private string pluginType;
        private double priorityValue;

        static PlusSymbolDefinitionBuilder()
        {
            _plusSymbolDefinitionBuilder = new PlusSymbolDefinitionBuilder();
        }

        public PlusSymbolDefinitionBuilder()
        {
            this.PluginName = "Plus";
            this.PluginType = "Symbol";
            // Priority 0 here, against 3 for the triangle builder. How the value orders plugins is
            // decided by whatever reads it.
            this.priority = 0;
        }

        public string PluginName { get { return this.pluginName; } private set { this.pluginName = value; } }
        public string PluginType { get { return this.pluginType; } private set { this.pluginType = value; } }
        public double priority { get { return this.priorityValue; } private set { this.priorityValue = value; } }

        public GrapeCity.DataVisualization.Chart.ISymbolDefinition buildSymbolDefinition()
        {
            return new PlusSymbolDefinition();
        }

        /// <summary>
        /// Returns this builder for "IPlugin" or "ISymbolDefinitionBuilder" and null for any other
        /// name. The match is exact and case-sensitive.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "ISymbolDefinitionBuilder":
                    return this;
            }
            return null;
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    public class TriangleSymbol : GrapeCity.DataVisualization.Chart.Symbol, GrapeCity.DataVisualization.Chart.ITriangleSymbol, GrapeCity.DataVisualization.Chart.ISymbol
    {
        private GrapeCity.DataVisualization.Chart.IPolygonShape triangleShape;
        public GrapeCity.DataVisualization.Chart.IPolygonShape triangle { get { return this.triangleShape; } private set { this.triangleShape = value; } }
        public TriangleSymbol(GrapeCity.DataVisualization.Chart.IPolygonShape triangle, GrapeCity.DataVisualization.Chart.IStyle style, GrapeCity.DataVisualization.Chart.IMatrix matrix, GrapeCity.DataVisualization.Chart.IRectangle rectangle)
            :
            base(style, matrix, rectangle)
        {
            this.triangle = triangle;
        }

        /// <summary>
        /// beginTransform and restoreTransform bracket the drawing, so renderer transform state
        /// changed during this call is undone afterwards. The rotation matrix is handed to
        /// drawPolygon rather than applied to the stored points.
        /// </summary>
        public override void render(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRenderContext context)
        {
            render.beginTransform();
            base.render(render, context);
            // drawPolygon takes separate x and y lists, so the points are split into two parallel
            // lists in the same order.
            List<double> xs = ArrayExtension.map<double, IPoint>(this.triangle.points, point => point.x);
            List<double> ys = ArrayExtension.map<double, IPoint>(this.triangle.points, point => point.y);
            render.drawPolygon(xs, ys, null, this.matrix);
            render.restoreTransform();
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    public class TriangleSymbolDefinition : GrapeCity.DataVisualization.Chart.ISymbolDefinition
    {
        private string typeName;
        public string type { get { return this.typeName; } private set { this.typeName = value; } }
        public TriangleSymbolDefinition()
        {
            this.type = "Triangle";
        }

        /// <summary>
        /// The apex sits at the top middle of the rectangle, and both base corners sit
        /// width/2/tan30 below the top, which gives an equilateral triangle with sides equal to the
        /// rectangle width. For width 10 and top 0, the base is at y ≈ 8.66. The base depends only
        /// on width, so a rectangle shorter than that lets the triangle extend past its bottom
        /// edge.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.ISymbol createSymbol(GrapeCity.DataVisualization.Chart.IRectangle rectangle, GrapeCity.DataVisualization.Chart.IStyle style, double? angle = null, GrapeCity.DataVisualization.Chart.SymbolLayout? symbolLayout = null)
        {
            double tan30 = 0.5773502691896257;
            IPoint top = new Point(rectangle.left + rectangle.width / 2d, rectangle.top);
            IPoint bottomLeft = new Point(rectangle.left, rectangle.width / 2d / tan30 + rectangle.top);
            // The right corner reuses the left corner's y so the base stays horizontal before any
            // rotation.
            IPoint bottomRight = new Point(rectangle.right, bottomLeft.y);

            List<IPoint> points = new List<IPoint>();
            ArrayExtension.push<IPoint>(points, new IPoint[] { top });
            ArrayExtension.push<IPoint>(points, new IPoint[] { bottomLeft });
            ArrayExtension.push<IPoint>(points, new IPoint[] { bottomRight });
            _PolygonShape triangle = new _PolygonShape(points);

            // Same pattern as the plus symbol, but the default carries 1 instead of 2 before the
            // caller's style is applied.
            IStyle symbolStyle = _StyleUtility._buildStyle(default(double?), null, default(double?), null, new double?(1d), null, default(bool?));
            _StyleUtility._applyAllStyle(symbolStyle, style);

            // Rotation about the rectangle centre, not the triangle's centroid. Because the
            // triangle may not be centred vertically in the rectangle, a rotated triangle can
            // shift slightly as well as turn.
            IMatrix matrix = null;
            if (angle.HasValue)
            {
                matrix = new Matrix(null);
                matrix.rotate(angle.Value * GrapeCity.DataVisualization.TypeScript.Math.PI / 180d, rectangle.center);
            }
            return new TriangleSymbol(triangle, symbolStyle, matrix, rectangle);
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    public class TriangleSymbolDefinitionBuilder : GrapeCity.DataVisualization.Chart.ISymbolDefinitionBuilder, GrapeCity.DataVisualization.Chart.IQueryInterface, GrapeCity.DataVisualization.Chart.IPlugin
    {
        /// <summary>
        /// Shared instance created once in the static constructor, mirroring the plus builder.
        /// </summary>
        public static readonly GrapeCity.DataVisualization.Chart.TriangleSymbolDefinitionBuilder _triangleSymbolDefinitionBuilder;
        private string pluginName;
        private string pluginType;
        private double priorityValue;

        static TriangleSymbolDefinitionBuilder()
        {
            _triangleSymbolDefinitionBuilder = new TriangleSymbolDefinitionBuilder();
        }

        public TriangleSymbolDefinitionBuilder()
        {
            this.PluginName = "Triangle";
            this.PluginType = "Symbol";
            this.priority = 3;
        }

        public string PluginName { get { return this.pluginName; } private set { this.pluginName = value; } }
        public string PluginType { get { return this.pluginType; } private set { this.pluginType = value; } }
        public double priority { get { return this.priorityValue; } private set { this.priorityValue = value; } }

        public GrapeCity.DataVisualization.Chart.ISymbolDefinition buildSymbolDefinition()
        {
            return new TriangleSymbolDefinition();
        }

        /// <summary>
        /// Exact, case-sensitive name match. Only the two listed interface names return this
        /// builder, and every other name gets null.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "ISymbolDefinitionBuilder":
                    return this;
            }
            return null;
        }
    }
}
