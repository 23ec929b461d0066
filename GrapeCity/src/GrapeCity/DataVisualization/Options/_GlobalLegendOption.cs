/*
 * Holds the chart-wide legend settings as nullable option properties, filled from an optional JSON
 * element at construction. Each property's attribute names the converter used to read or write it,
 * and some also name a validator that the setter runs through the validate call. The four style
 * properties never hold null, while other nested options such as hoverStyle, padding and margin
 * stay null until assigned.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options {
    public class _GlobalLegendOption : _Option, IGlobalLegendOption {
        private IValueOption _itemSpace = null;
        /// <summary>
        /// Style fields start as non-strict default instances, so a freshly built legend already
        /// has objects to read and modify.
        /// </summary>
        private ILegendStyleOption _style = new _LegendStyleOption(null, false);
        private ITextStyleOption _textStyle = new _TextStyleOption(null, false);
        private ILineStyleOption _borderStyle = new _LineStyleOption(null, false);
        private ITextStyleOption _titleStyle = new _TextStyleOption(null, false);
        private double? _left = null;
        private double? _top = null;

        /// <summary>
        /// The JSON element is not passed to the base constructor. It is applied here, after
        /// construction, and only when one was supplied, so an instance made without JSON keeps
        /// every default declared in this class.
        /// </summary>
        public _GlobalLegendOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode) {
            if (option != null) OptionSerializer.deserialize(this, option);
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(GrapeCity.DataVisualization.Chart.Orientation))]
        public GrapeCity.DataVisualization.Chart.Orientation? orientation { get; set; } = null;

        [JsonConverter(typeof(_EnumConverter), true, typeof(LegendPosition))]
        public LegendPosition? position { get; set; } = null;

        [JsonConverter(typeof(_EnumConverter), true, typeof(Position))]
        public Position? titlePosition { get; set; } = null;

        [JsonConverter(typeof(_BooleanConverter), true)]
        public bool? wrapping { get; set; } = null;

        [JsonConverter(typeof(_OptionConverter), false, "_LegendStyleOption")]
        public ILegendStyleOption style {
            get { return _style; }
            // A null assignment is swapped for a new default instance, so readers of style never
            // need a null check; the same pattern is used for textStyle, borderStyle and
            // titleStyle.
            set { _style = value ?? new _LegendStyleOption(null, false); }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle {
            get { return _textStyle; }
            set { _textStyle = value ?? new _TextStyleOption(null, false); }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption borderStyle {
            get { return _borderStyle; }
            set { _borderStyle = value ?? new _LineStyleOption(null, false); }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption titleStyle {
            get { return _titleStyle; }
            set { _titleStyle = value ?? new _TextStyleOption(null, false); }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption hoverStyle { get; set; } = null;

        [JsonConverter(typeof(_ValueOptionWithPixelConverter), false)]
        [Validator(typeof(_ValueOptionWithPixelValidator), false)]
        public IValueOption itemSpace {
            get { return _itemSpace; }
            // The value goes through validate, with the pixel-value validator named in the
            // attribute, before it is stored.
            set { _itemSpace = validate<IValueOption>(value); }
        }

        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding { get; set; } = null;

        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption itemPadding { get; set; } = null;

        [JsonConverter(typeof(_MarginOptionConverter), false)]
        public IMarginOption margin { get; set; } = null;

        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption groupPadding { get; set; } = null;

        /// <summary>
        /// labelPosition is the only enum here with a non-null default, Right, which is also passed
        /// to its converter as the default value.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(Position), Position.Right)]
        public Position? labelPosition { get; set; } = Position.Right;

        [JsonConverter(typeof(_EnumConverter), true, typeof(HAlign))]
        public HAlign? groupHAlign { get; set; } = null;

        [JsonConverter(typeof(_EnumConverter), true, typeof(VAlign))]
        public VAlign? groupVAlign { get; set; } = null;

        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_UnitIntervalValidator), true)]
        public double? left {
            get { return _left; }
            // Both left and top are checked with the unit-interval validator before being stored
            // in their fields.
            set { _left = validate<double?>(value); }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_UnitIntervalValidator), true)]
        public double? top {
            get { return _top; }
            set { _top = validate<double?>(value); }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(GrapeCity.DataVisualization.Chart.Orientation))]
        public GrapeCity.DataVisualization.Chart.Orientation? groupOrientation { get; set; } = null;
    }
}
