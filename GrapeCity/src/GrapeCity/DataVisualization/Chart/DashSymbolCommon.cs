/*
 * Defines the "Dash" symbol plugin: DashSymbolDefinitionBuilder carries the name "Dash" and type
 * "Symbol", and builds DashSymbolDefinition objects. Their createSymbol turns a rectangle, a style
 * and an optional angle into a DashSymbol holding a horizontal two-point polyline. Each call
 * builds its own style, points and matrix.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class DashSymbolDefinition : ISymbolDefinition
    {
        private string _type;

        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        public DashSymbolDefinition()
        {
            type = "Dash";
        }

        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            // The base style takes the fixed arguments 2 and "2,2" before the caller's style is
            // applied to it.
            var realStyle = _StyleUtility._buildStyle(null, null, null, null, 2, "2,2");
            _StyleUtility._applyAllStyle(realStyle, style);

            // The segment spans the rectangle width through its center and ignores the height:
            // center (10,5) with width 8 gives (6,5) to (14,5).
            var points = new List<IPoint>();
            ArrayExtension.push(points, new Point(rectangle.center.x - rectangle.width * 0.5, rectangle.center.y));
            ArrayExtension.push(points, new Point(rectangle.center.x + rectangle.width * 0.5, rectangle.center.y));

            // strokeWidth is read after _applyAllStyle, so it reflects the style as that call left
            // it.
            var dash = new _PolylineShape(points, realStyle.strokeWidth);

            IMatrix matrix = null;

            // Degrees become radians, e.g. 180 gives π, rotating about the center; without an
            // angle the matrix stays null.
            if (angle.HasValue)
            {
                matrix = new Matrix(null);
                matrix.rotate(angle.Value * Math.PI / 180, rectangle.center);
            }

            return new DashSymbol(dash, realStyle, matrix, rectangle);
        }
    }

    public class DashSymbolDefinitionBuilder : ISymbolDefinitionBuilder, IPlugin
    {
        private string _name;
        public string PluginName
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        private string _type;

        public string PluginType
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        private double _priority;

        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        public static readonly DashSymbolDefinitionBuilder _dashSymbolDefinitionBuilder = new DashSymbolDefinitionBuilder();

        public DashSymbolDefinitionBuilder()
        {
            this.PluginName = "Dash";
            this.PluginType = "Symbol";
            // Priority is 1 here, against 5 for the Box builder; both are fixed at construction
            // and set privately.
            this.priority = 1;
        }

        public ISymbolDefinition buildSymbolDefinition()
        {
            return new DashSymbolDefinition();
        }

        /// <summary>
        /// The names "IPlugin" and "ISymbolDefinitionBuilder" must match exactly, including case,
        /// to return this object; anything else returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin")
            {
                return (IQueryInterface)(this);
            }
            if (name == "ISymbolDefinitionBuilder")
            {
                return (IQueryInterface)(this);
            }
            return null;
        }
    }
}
