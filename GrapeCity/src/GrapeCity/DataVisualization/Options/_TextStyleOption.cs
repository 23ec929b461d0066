/*
 * Holds the text style settings for a chart element as nullable fields, where null means the
 * setting is unset. The public properties for color, opacity, font size and font weight pass each
 * value through the inherited validate call before storing it; the other properties store their
 * value directly. The _get/_set pairs read and write the same fields with no validation. The
 * constructor resets every field, gives the decoration a fresh default object, and then, if JSON
 * is supplied, lets OptionSerializer fill the fields from it.
 */
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;

    /// <summary>
    /// Represents text style options.
    /// </summary>
    public class _TextStyleOption : _Option, ITextStyleOption, IOption, IInternalTextStyleOption
    {


        /// <summary>
        /// The setter stores the result of validate, not the raw input. The inequality check only
        /// skips a write of an equal string.
        /// </summary>
        string _color;
        /// <summary>
        /// Gets or sets text color.
        /// </summary>
        [Validator(typeof(_StringColorValidator), new object[] { true })]
        [JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string color { get { return this._color; } set { value = this.validate(value); if (this._color != value) { this._color = value; } } }

        /// <summary>
        /// The validator attribute carries the 0 and 1 bounds given in the summary, so a value such
        /// as 0.5 falls inside the range. Null is also accepted and leaves opacity unset.
        /// </summary>
        double? _opacity;
        /// <summary>
        /// Gets or sets the opacity of text.
        /// Value of this option should be between 0 to 1 inclusive. 0 means transparent and 1 means opaque.
        /// </summary>
        [Validator(typeof(_NumberValidator), new object[] { true, 0, 1, true })]
        [JsonConverter(typeof(_NumberConverter), new object[] { true })]
        public double? opacity { get { return this._opacity; } set { value = this.validate(value); if (this._opacity != value) { this._opacity = value; } } }

        /// <summary>
        /// Font size is kept as a string rather than a number. Parsing and checking are left to the
        /// font size validator and converter named here.
        /// </summary>
        string _fontSize;
        /// <summary>
        /// Gets or sets font size of text.
        /// </summary>
        [Validator(typeof(_FontSizeValidator), new object[] { true })]
        [JsonConverter(typeof(_FontSizeConverter), new object[] { true })]
        public string fontSize { get { return this._fontSize; } set { value = this.validate(value); if (this._fontSize != value) { this._fontSize = value; } } }

        /// <summary>
        /// Unlike its neighbours, this setter never calls validate, so any string, including null,
        /// is stored unchanged.
        /// </summary>
        string _fontFamily;
        /// <summary>
        /// Gets or sets font family of text.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string fontFamily { get { return this._fontFamily; } set { if (this._fontFamily != value) { this._fontFamily = value; } } }

        string _fontWeight;
        /// <summary>
        /// Gets or sets font weight of text.
        /// </summary>
        [Validator(typeof(_FontWeightValidator), new object[] { true })]
        [JsonConverter(typeof(_FontWeightConverter), new object[] { true })]
        public string fontWeight { get { return this._fontWeight; } set { value = this.validate(value); if (this._fontWeight != value) { this._fontWeight = value; } } }

        /// <summary>
        /// No validate call here: the nullable enum is stored as given, and the converter is told
        /// which enum type to read and write.
        /// </summary>
        FontStyle? _fontStyle;
        /// <summary>
        /// Gets or sets font style of text.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(FontStyle) })]
        public FontStyle? fontStyle { get { return this._fontStyle; } set { if (this._fontStyle != value) { this._fontStyle = value; } } }

        /// <summary>
        /// The constructor starts this field as a non-null default object, but the setter accepts
        /// null and will replace that default with it.
        /// </summary>
        ITextDecorationOption _textDecoration;
        /// <summary>
        /// Gets or sets text decoration of text.
        /// </summary>
        [JsonConverter(typeof(_TextDecorationOptionConverter), new object[] { false })]
        public ITextDecorationOption textDecoration { get { return this._textDecoration; } set { if (this._textDecoration != value) { this._textDecoration = value; } } }

        TextOverflow? _overflow;
        /// <summary>
        /// Gets or sets text overflow.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(TextOverflow) })]
        public TextOverflow? overflow { get { return this._overflow; } set { if (this._overflow != value) { this._overflow = value; } } }

        TextWritingMode? _writingMode;
        /// <summary>
        /// Gets or sets the text writing mode.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(TextWritingMode) })]
        public TextWritingMode? writingMode { get { return this._writingMode; } set { if (this._writingMode != value) { this._writingMode = value; } } }

        /// <summary>
        /// The backing field is capitalised differently from the others but is still the store
        /// behind alignment.
        /// </summary>
        HAlign? _Alignment;
        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(HAlign) })]
        public HAlign? alignment { get { return this._Alignment; } set { if (this._Alignment != value) { this._Alignment = value; } } }

        /// <summary>
        /// These accessors skip the validate call made by the matching public setters, so whatever
        /// is passed is written straight into the field.
        /// </summary>
        public string _getColor() { return this._color; }
        public void _setColor(string value) { this._color = value; }

        public double? _getOpacity() { return this._opacity; }
        public void _setOpacity(double? value) { this._opacity = value; }

        public string _getFontSize() { return this._fontSize; }
        public void _setFontSize(string value) { this._fontSize = value; }

        public string _getFontFamily() { return this._fontFamily; }
        public void _setFontFamily(string value) { this._fontFamily = value; }

        public string _getFontWeight() { return this._fontWeight; }
        public void _setFontWeight(string value) { this._fontWeight = value; }

        public FontStyle? _getFontStyle() { return this._fontStyle; }
        public void _setFontStyle(FontStyle? value) { this._fontStyle = value; }

        public ITextDecorationOption _getTextDecoration() { return this._textDecoration; }
        public void _setTextDecoration(ITextDecorationOption value) { this._textDecoration = value; }

        public TextOverflow? _getOverflow() { return this._overflow; }
        public void _setOverflow(TextOverflow? value) { this._overflow = value; }

        public TextWritingMode? _getWritingMode() { return this._writingMode; }
        public void _setWritingMode(TextWritingMode? value) { this._writingMode = value; }

        public HAlign? _getAlignment() { return this._Alignment; }
        public void _setAlignment(HAlign? value) { this._Alignment = value; }

        /// <summary>
        /// This override adds nothing: it only forwards the JSON to the base implementation.
        /// </summary>
        override public void _setOption(JsonElement? option)
        {
            base._setOption(option);
        }

        /// <summary>
        /// Creates a new instance of TextStyleOption.
        /// </summary>
        public _TextStyleOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // The base constructor was handed null instead of the option, so the passed JSON is
            // applied only by the deserialize step below, after these defaults are set.
            this._color = null;
            this._opacity = null;
            this._fontSize = null;
            this._fontFamily = null;
            this._fontWeight = null;
            this._fontStyle = null;
            // Decoration starts as an empty object rather than null, so callers reading
            // textDecoration on a freshly built instance get an object.
            this._textDecoration = new _TextDecorationOption();
            this._overflow = null;
            this._writingMode = null;
            this._Alignment = null;

            // Deserialization runs after the defaults, so values present in the JSON overwrite
            // them. The null settings argument is cast to pick the deserialize overload.
            if (option.HasValue)
                OptionSerializer.deserialize(this, option, (JsonSerializerSettings)null);
        }
    }
}
