/*
 * Defines the "Box" symbol plugin: BoxSymbolDefinitionBuilder carries the name "Box", type
 * "Symbol" and priority 5, and hands out new BoxSymbolDefinition objects. Their createSymbol turns
 * a bounding rectangle, a style and an optional angle in degrees into a BoxSymbol. Each call
 * builds its own shape, style and rotation matrix.
 */
using System.Text.Json.Serialization;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class BoxSymbolDefinition : ISymbolDefinition
    {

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

        public BoxSymbolDefinition()
        {
            this.type = "Box";
        }

        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            // A new rectangle shape is built from the input's center and size, with last argument
            // 0. The input rectangle itself is also passed on to BoxSymbol.
            var rect = new _RectangleShape(rectangle.center.x, rectangle.center.y, rectangle.width, rectangle.height, 0);

            // The fixed arguments give a base style, and the caller's style is applied onto it
            // afterward.
            var realStyle = _StyleUtility._buildStyle(null, null, null, null, 1);
            _StyleUtility._applyAllStyle(realStyle, style);

            IMatrix matrix = null;

            // Degrees become radians, e.g. 90 gives π/2, rotating about the rectangle center; with
            // no angle the matrix stays null.
            if (angle.HasValue)
            {
                matrix = new Matrix(null);
                matrix.rotate(angle.Value * Math.PI / 180, rectangle.center);
            }

            return new BoxSymbol(rect, realStyle, matrix, rectangle);
        }

        private string _type;
    }

    public class BoxSymbolDefinitionBuilder : ISymbolDefinitionBuilder, IPlugin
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

        /// <summary>
        /// Shared instance made when the type initializes; the public constructor still allows more
        /// instances.
        /// </summary>
        public static readonly BoxSymbolDefinitionBuilder _boxSymbolDefinitionBuilder = new BoxSymbolDefinitionBuilder();

        public BoxSymbolDefinitionBuilder()
        {
            this.PluginName = "Box";
            this.PluginType = "Symbol";
            this.priority = 5;
        }

        public ISymbolDefinition buildSymbolDefinition()
        {
            return new BoxSymbolDefinition();
        }

        /// <summary>
        /// The names "IPlugin" and "ISymbolDefinitionBuilder" must match exactly, including case,
        /// to return this object; any other name returns null.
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
