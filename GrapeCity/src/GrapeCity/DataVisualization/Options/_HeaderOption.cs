/*
 * Describes a header: its title, width, height and maxHeight, padding, horizontal and vertical
 * alignment, and three style sub-options. Attributes tie each property to a JSON converter. width,
 * height and maxHeight also carry validators, and their setters call validate on every assignment.
 * The style, textStyle and borderStyle properties never hold null, because the constructor creates
 * fresh instances and their setters swap a null for a new default. The constructor assigns every
 * default first and then deserializes the optional JSON element over them.
 */
namespace GrapeCity.DataVisualization.Options {
	public class _HeaderOption : _Option, IHeaderOption, IOption {
		string _title;
		IValueOption _height;
		IValueOption _maxHeight;
		IPaddingOption _padding;
		HAlign _hAlign;
		VAlign _vAlign;
		IStyleOption _style;
		ITextStyleOption _textStyle;
		ILineStyleOption _borderStyle;
		IValueOption _width;
		/// <summary>
		/// width uses the AutoOrNull converter and the Auto validator types, while height and
		/// maxHeight use the plain pixel-percentage ones with the extra arguments 0 and 1.
		/// </summary>
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageAutoValidator), new object[]{
		false})]
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageAutoOrNullConverter), new object[]{
		false, 
		0, 
		1, 
		true, 
		false})]
		public IValueOption width {
			get {return this._width;}
			set {
			// The value returned by validate replaces the argument before the comparison, so the
			// field stores the validated result rather than the caller's object.
			value = this.validate(value);
			if (this._width != value) {this._width = value;}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[]{
		true})]
		public string title {
			get {return this._title;}
			set {if (this._title != value) {this._title=value;}}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[]{
		false, 
		0, 
		1, 
		true, 
		false})]
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageValidator), new object[]{
		false, 
		0, 
		1})]
		public IValueOption height {
			get {return this._height;}
			set {
			// height follows the same validate-then-compare order as width.
			value = this.validate(value);
			if (this._height != value) {this._height = value;}
			}
		}
		[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageValidator), new object[]{
		false, 
		0, 
		1})]
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[]{
		false, 
		0, 
		1, 
		true, 
		false})]
		public IValueOption maxHeight {
			get {return this._maxHeight;}
			set {
			// maxHeight follows the same validate-then-compare order as width.
			value = this.validate(value);
			if (this._maxHeight != value) {this._maxHeight = value;}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_PaddingOptionConverter), new object[]{
		false})]
		public IPaddingOption padding {
			get {return this._padding;}
			set {if (this._padding != value) {this._padding=value;}}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[]{
		true, 
		typeof(HAlign), 
		HAlign.Center})]
		public HAlign hAlign {
			get {return this._hAlign;}
			set {if (this._hAlign != value) {this._hAlign=value;}}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[]{
		true, 
		typeof(VAlign), 
		VAlign.Middle})]
		public VAlign vAlign {
			get {return this._vAlign;}
			set {if (this._vAlign != value) {this._vAlign=value;}}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[]{
		false, 
		"_StyleOption"})]
		public IStyleOption style {
			get {return this._style;}
			set {
			if (this._style != value) {
				// Assigning null while a style is held gives a brand-new default _StyleOption, so
				// earlier style settings are dropped instead of the property becoming null.
				if (value == null) {
					value = new _StyleOption();
				}
				this._style = value;
			}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[]{
		false, 
		"_TextStyleOption"})]
		public ITextStyleOption textStyle {
			get {return this._textStyle;}
			set {
			if (this._textStyle != value) {
				// Same null replacement as style, here with a new _TextStyleOption.
				if (value == null) {
					value = new _TextStyleOption();
				}
				this._textStyle = value;
			}
			}
		}
		[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[]{
		false, 
		"_LineStyleOption"})]
		public ILineStyleOption borderStyle {
			get {return this._borderStyle;}
			set {
			if (this._borderStyle != value) {
				// Same null replacement as style, here with a new _LineStyleOption.
				if (value == null) {
					value = new _LineStyleOption();
				}
				this._borderStyle = value;
			}
			}
		}
		/// <summary>
		/// The base gets no JSON, so deserialization runs only below, after the defaults; a
		/// property the JSON omits keeps its default here.
		/// </summary>
		public _HeaderOption(System.Nullable<System.Text.Json.JsonElement> option = default(System.Nullable<System.Text.Json.JsonElement>),bool strictMode = false) : base(default(System.Nullable<System.Text.Json.JsonElement>),strictMode) {
			this._title = null;
			this._height = null;
			this._maxHeight = null;
			this._padding = null;
			this._hAlign = HAlign.Center;
			this._vAlign = VAlign.Middle;
			// Each header gets its own style objects, so changing one header's style does not
			// touch another's.
			this._style = new _StyleOption();
			this._textStyle = new _TextStyleOption();
			this._borderStyle = new _LineStyleOption();
			this._width = null;
			if (option != null) {
				OptionSerializer.deserialize<_HeaderOption>(this, option, null);
			}
		}
	}
}
