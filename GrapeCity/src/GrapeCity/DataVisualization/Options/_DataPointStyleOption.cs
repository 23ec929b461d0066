/*
 * Holds the style settings for one chart data point: its opacity, fill, background, stroke colour,
 * width and dash pattern, the same kinds of settings for the point's symbol, and a border radius.
 * Each setting lives in one nullable backing field reached two ways: through a public property,
 * and through a matching _get/_set method pair. The two ways read and write the same field. The
 * constructor resets every field and then, when given a JSON element, passes the object to
 * OptionSerializer.deserialize to fill them in.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options {
    /// <summary>
    /// A value written through a property is seen by the matching _get method, and the reverse,
    /// because both paths use the same backing field.
    /// </summary>
    public class _DataPointStyleOption : _Option, IDataPointStyleOption, IInternalDataPointStyleOption {

        private double? _opacity;
        private double? _strokeOpacity;
        private IColorOption _fill;
        private IColorOption _backgroundColor;
        private IColorOption _stroke;
        private IStrokeWidthOption _strokeWidth;
        private string _strokeDasharray;
        private string _symbolShape;
        private double? _symbolOpacity;
        private double? _symbolStrokeOpacity;
        private IColorOption _symbolFill;
        private IColorOption _symbolStroke;
        private double? _symbolStrokeWidth;
        private string _symbolStrokeDasharray;
        private double? _symbolSize;
        private IBorderRadiusOption _borderRadius;

        /// <summary>
        /// The validator on opacity is given the bounds 0 and 1. The setter passes the value
        /// through validate before storing it, so out-of-range handling is left to that base
        /// method.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? opacity { get => this._opacity; set => this._opacity = validate<double?>(value); }
        /// <summary>
        /// Stroke opacity gets the same 0 to 1 bounds and the same validate step as opacity.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? strokeOpacity { get => this._strokeOpacity; set => this._strokeOpacity = validate<double?>(value); }
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption fill { get => this._fill; set => this._fill = value; }
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption backgroundColor { get => this._backgroundColor; set => this._backgroundColor = value; }
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption stroke { get => this._stroke; set => this._stroke = value; }
        /// <summary>
        /// Stroke width is an IStrokeWidthOption object rather than a number, so it has no
        /// validator and is stored as given.
        /// </summary>
        [JsonConverter(typeof(_StrokeWidthOptionConverter), false)]
        public IStrokeWidthOption strokeWidth { get => this._strokeWidth; set => this._strokeWidth = value; }
        [JsonConverter(typeof(_StringConverter), true)]
        public string strokeDasharray { get => this._strokeDasharray; set => this._strokeDasharray = value; }
        [JsonConverter(typeof(_StringConverter), true)]
        public string symbolShape { get => this._symbolShape; set => this._symbolShape = value; }
        /// <summary>
        /// The symbol's opacity uses the same 0 to 1 bounds as the point's own opacity, but it is
        /// kept in its own field.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolOpacity { get => this._symbolOpacity; set => this._symbolOpacity = validate<double?>(value); }
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolStrokeOpacity { get => this._symbolStrokeOpacity; set => this._symbolStrokeOpacity = validate<double?>(value); }
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption symbolFill { get => this._symbolFill; set => this._symbolFill = value; }
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption symbolStroke { get => this._symbolStroke; set => this._symbolStroke = value; }
        /// <summary>
        /// The lower bound is 0 and the upper bound is null, so only the low end is limited. For
        /// example, 12.5 is inside the range and -1 is below it.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolStrokeWidth { get => this._symbolStrokeWidth; set => this._symbolStrokeWidth = validate<double?>(value); }
        [JsonConverter(typeof(_StringConverter), true)]
        public string symbolStrokeDasharray { get => this._symbolStrokeDasharray; set => this._symbolStrokeDasharray = value; }
        /// <summary>
        /// symbolSize has no validator, and its setter skips validate, so any double, including a
        /// negative one, is stored unchanged.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolSize { get => this._symbolSize; set => this._symbolSize = value; }
        /// <summary>
        /// Border radius is an IBorderRadiusOption object, stored as given, with no validate step.
        /// </summary>
        [JsonConverter(typeof(_BorderRadiusOptionConverter), false)]
        public IBorderRadiusOption borderRadius { get => this._borderRadius; set => this._borderRadius = value; }

        /// <summary>
        /// Returns the backing field directly, the same value the opacity property returns.
        /// </summary>
        public double? _getOpacity()
        {
            return this._opacity;
        }
        /// <summary>
        /// Writes the field without calling validate. A value of 1.5 set here is kept, while the
        /// same value set through the opacity property is first passed to validate.
        /// </summary>
        public void _setOpacity(double? value)
        {
            this._opacity = value;
        }
        public double? _getStrokeOpacity()
        {
            return this._strokeOpacity;
        }
        /// <summary>
        /// Like _setOpacity, this skips the validate step that the strokeOpacity property setter
        /// uses.
        /// </summary>
        public void _setStrokeOpacity(double? value)
        {
            this._strokeOpacity = value;
        }
        public IColorOption _getFill()
        {
            return this._fill;
        }
        public void _setFill(IColorOption value)
        {
            this._fill = value;
        }
        public IColorOption _getBackgroundColor()
        {
            return this._backgroundColor;
        }
        public void _setBackgroundColor(IColorOption value)
        {
            this._backgroundColor = value;
        }
        public IColorOption _getStroke()
        {
            return this._stroke;
        }
        public void _setStroke(IColorOption value)
        {
            this._stroke = value;
        }
        public IStrokeWidthOption _getStrokeWidth()
        {
            return this._strokeWidth;
        }
        public void _setStrokeWidth(IStrokeWidthOption value)
        {
            this._strokeWidth = value;
        }
        public string _getStrokeDasharray()
        {
            return this._strokeDasharray;
        }
        public void _setStrokeDasharray(string value)
        {
            this._strokeDasharray = value;
        }
        public string _getSymbolShape()
        {
            return this._symbolShape;
        }
        public void _setSymbolShape(string value)
        {
            this._symbolShape = value;
        }
        public double? _getSymbolOpacity()
        {
            return this._symbolOpacity;
        }
        /// <summary>
        /// Stores the symbol opacity directly, with no 0 to 1 validate step.
        /// </summary>
        public void _setSymbolOpacity(double? value)
        {
            this._symbolOpacity = value;
        }
        public double? _getSymbolStrokeOpacity()
        {
            return this._symbolStrokeOpacity;
        }
        public void _setSymbolStrokeOpacity(double? value)
        {
            this._symbolStrokeOpacity = value;
        }
        public IColorOption _getSymbolFill()
        {
            return this._symbolFill;
        }
        public void _setSymbolFill(IColorOption value)
        {
            this._symbolFill = value;
        }
        public IColorOption _getSymbolStroke()
        {
            return this._symbolStroke;
        }
        public void _setSymbolStroke(IColorOption value)
        {
            this._symbolStroke = value;
        }
        public double? _getSymbolStrokeWidth()
        {
            return this._symbolStrokeWidth;
        }
        /// <summary>
        /// Stores the symbol stroke width directly, so the property's lower bound of 0 is not
        /// applied on this path.
        /// </summary>
        public void _setSymbolStrokeWidth(double? value)
        {
            this._symbolStrokeWidth = value;
        }
        public string _getSymbolStrokeDasharray()
        {
            return this._symbolStrokeDasharray;
        }
        public void _setSymbolStrokeDasharray(string value)
        {
            this._symbolStrokeDasharray = value;
        }
        public double? _getSymbolSize()
        {
            return this._symbolSize;
        }
        /// <summary>
        /// Has the same effect as the symbolSize setter, since neither path validates.
        /// </summary>
        public void _setSymbolSize(double? value)
        {
            this._symbolSize = value;
        }
        public IBorderRadiusOption _getBorderRadius()
        {
            return this._borderRadius;
        }
        /// <summary>
        /// Stores the border radius object as given. The field shares that object with any caller
        /// that still holds it.
        /// </summary>
        public void _setBorderRadius(IBorderRadiusOption value)
        {
            this._borderRadius = value;
        }

        /// <summary>
        /// The base constructor receives null rather than the JSON element, so it builds the object
        /// without the input, and deserialization happens only in this body.
        /// </summary>
        public _DataPointStyleOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Every field is reset here, after the base constructor has run. A JSON element with
            // no style keys therefore leaves all sixteen settings null.
            this._opacity = null;
            this._strokeOpacity = null;
            this._fill = null;
            this._backgroundColor = null;
            this._stroke = null;
            this._strokeWidth = null;
            this._strokeDasharray = null;
            this._symbolShape = null;
            this._symbolOpacity = null;
            this._symbolStrokeOpacity = null;
            this._symbolFill = null;
            this._symbolStroke = null;
            this._symbolStrokeWidth = null;
            this._symbolStrokeDasharray = null;
            this._symbolSize = null;
            this._borderRadius = null;
            // When option is null, deserialization is skipped and the object keeps all sixteen
            // fields null.
            if (option != null)
            {
                // This runs after the resets above so that values read from the JSON are not
                // overwritten by them.
                OptionSerializer.deserialize(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
