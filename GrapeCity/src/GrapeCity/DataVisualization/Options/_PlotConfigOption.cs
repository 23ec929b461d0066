/*
 * Holds the plot-level settings of a chart as option properties, each tagged with a JSON converter
 * and sometimes a validator. The constructor gives every property a default first. When a
 * JsonElement is supplied, it then passes the instance to OptionSerializer.deserialize, so parsed
 * values are applied over those defaults. Setters come in three kinds: plain stores, stores that
 * first pass the value through the inherited validate, and stores that replace a null with a fresh
 * default object or empty list. queryInterface lets a caller ask for the IPlotConfigOption view by
 * name.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _PlotConfigOption : _Option, IPlotConfigOption
    {
        /// <summary>
        /// Backing fields for the properties with custom setters; the constructor writes several of
        /// them directly, which skips the setter logic for those defaults.
        /// </summary>
        private bool _swapAxes;
        private bool? _symbols;
        private double? _innerRadius;
        /// <summary>
        /// Starts at 360 from the constructor, the same number given as the default in the sweep
        /// converter attribute.
        /// </summary>
        private double _sweep;
        private double _startAngle;
        private List<IRuleOption> _rules;
        private IDataPointStyleOption _style;
        private ITextStyleOption _textStyle;
        private IDataPointStyleOption _hoverStyle;
        private List<IPlotConfigTextOption> _text;
        private List<IPlotConfigTooltipOption> _tooltip;
        private IHoverAnimationOption _hoverAnimation;
        private List<IOverlayOption> _overlays;
        private ITextPlotConfigOption _textConfig;
        private ISelectionStyleOption _selectedStyle;
        private ISelectionStyleOption _unselectedStyle;
        private ITextStyleOption _selectedTextStyle;
        private ITextStyleOption _unselectedTextStyle;
        /// <summary>
        /// Unlike the other list fields, the constructor leaves this one null, and the palette
        /// setter does not turn null into an empty list.
        /// </summary>
        private List<IPaletteItemOption> _palette;
        private List<ISymbolItemOption> _shapes;
        private List<ISeriesStyleOption> _seriesStyles;
        private IPlotBarOption _bar;
        private List<IConfigPluginOption> _plugins;
        private double? _space;
        
        /// <summary>
        /// The trailing AxisMode.Cartesian argument matches the value the constructor assigns;
        /// clippingMode, showNulls, showNaNs and lineAspect follow the same pattern with their own
        /// defaults.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(AxisMode), AxisMode.Cartesian)]
        public AxisMode axisMode
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so null, which the constructor assigns, stays distinct from an explicit false.
        /// </summary>
        [JsonConverter(typeof(_BooleanConverter), true)]
        public bool? symbols
        {
            get => _symbols;
            set
            {
                if (_symbols != value)
                {
                    _symbols = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool swapAxes
        {
            get => _swapAxes;
            set
            {
                if (_swapAxes != value)
                {
                    _swapAxes = value;
                }
            }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(ClippingMode), ClippingMode.None)]
        public ClippingMode clippingMode { get; set; }

        [JsonConverter(typeof(_EnumConverter), true, typeof(ShowNulls), ShowNulls.Connected)]
        public ShowNulls showNulls
        {
            get;
            set;
        }

        /// <summary>
        /// Reuses the ShowNulls enum and the same Connected default as showNulls, so NaN values are
        /// configured with the same set of choices as nulls.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(ShowNulls), ShowNulls.Connected)]
        public ShowNulls showNaNs { get; set; }

        [JsonConverter(typeof(_EnumConverter), true, typeof(LineAspect), LineAspect.Default)]
        public LineAspect lineAspect { get; set; }

        /// <summary>
        /// Plain auto-property: assigning null stores null here, unlike rules or overlays; the
        /// constructor starts it as an empty list.
        /// </summary>
        [JsonConverter(typeof(_PlotConfigOffsetArrayConverter), false)]
        public List<IValueOption> offset { get; set; }

        /// <summary>
        /// The converter default is null, matching the constructor's _innerRadius = null;
        /// assignments go through validate with _InnerRadiusValidator attached.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, null)]
        [Validator(typeof(_InnerRadiusValidator), false)]
        public double? innerRadius
        {
            get => _innerRadius;
            set
            {
                // The value is replaced by what validate returns before the comparison, so both
                // the change check and the stored value use the validated result; the other
                // validated setters work the same way.
                value = validate(value);
                if (_innerRadius != value)
                {
                    _innerRadius = value;
                }
            }
        }

        /// <summary>
        /// The numbers 0 and 360 are passed to _NumberValidator, and the converter's 360 matches
        /// the constructor default.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, 360)]
        [Validator(typeof(_NumberValidator), true, 0, 360, true)]
        public double sweep
        {
            get => _sweep;
            set
            {
                value = validate(value);
                if (_sweep != value)
                {
                    _sweep = validate(value);
                }
            }
        }

        /// <summary>
        /// No validator is attached, so any double, including a negative one or one above 360, is
        /// stored as given.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, 0)]
        public double startAngle
        {
            get => _startAngle;
            set
            {
                if (_startAngle != value)
                {
                    _startAngle = value;
                }
            }
        }

        [JsonConverter(typeof(_ArrayOptionConverter), false, "_RuleOption")]
        public List<IRuleOption> rules
        {
            get => _rules;
            set
            {
                // The comparison is by reference: assigning the same list instance does nothing,
                // and assigning null replaces the current list with a new empty one, so this
                // setter never stores null. The sub-option and list setters below that use ??
                // follow the same rule.
                if (_rules != value)
                {
                    _rules = value ?? new List<IRuleOption>();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_DataPointStyleOption")]
        public IDataPointStyleOption style
        {
            get => _style;
            set
            {
                if (_style != value)
                {
                    // A null style becomes a new default _DataPointStyleOption; hoverStyle does
                    // the same, while altStyle is a plain property that keeps null.
                    _style = value ?? new _DataPointStyleOption();
                }
            }
        }

        /// <summary>
        /// Plain property, so null is stored as is; the constructor starts it as an empty list.
        /// </summary>
        [JsonConverter(typeof(_TrackerOptionOrNullConverter), true)]
        public List<ITrackerOption> trackers { get; set; }

        /// <summary>
        /// The constructor leaves this null, so an alternate style exists only once one is
        /// assigned.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_DataPointStyleOption", true)]
        public IDataPointStyleOption altStyle { get; set; }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle
        {
            get => _textStyle;
            set
            {
                if (_textStyle != value)
                {
                    _textStyle = value ?? new _TextStyleOption();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_DataPointStyleOption")]
        public IDataPointStyleOption hoverStyle
        {
            get => _hoverStyle;
            set
            {
                if (_hoverStyle != value)
                {
                    _hoverStyle = value ?? new _DataPointStyleOption();
                }
            }
        }

        /// <summary>
        /// The constructor seeds this with one default _PlotConfigTextOption written straight to
        /// _text, so that entry is not passed through validate.
        /// </summary>
        [JsonConverter(typeof(_PlotConfigTextConverter), true)]
        [Validator(typeof(_PlotConfigTextValidator), true)]
        public List<IPlotConfigTextOption> text
        {
            get => _text;
            set
            {
                value = validate(value);
                if (_text != value)
                {
                    _text = value;
                }
            }
        }

        /// <summary>
        /// Like text, it starts with one default _PlotConfigTooltipOption written to the backing
        /// field.
        /// </summary>
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_PlotConfigTooltipOption")]
        [Validator(typeof(_PlotConfigTooltipArrayValidator), true)]
        public List<IPlotConfigTooltipOption> tooltip
        {
            get => _tooltip;
            set
            {
                value = validate(value);
                if (_tooltip != value)
                {
                    _tooltip = value;
                }
            }
        }

        /// <summary>
        /// loadAnimation and updateAnimation are plain properties left null by the constructor.
        /// </summary>
        [JsonConverter(typeof(_LoadingAnimationOptionConverter), true)]
        public IAnimationOption loadAnimation
        {
            get;
            set;
        }

        [JsonConverter(typeof(_AnimationOptionConverter), true)]
        public IAnimationOption updateAnimation
        {
            get;
            set;
        }

        /// <summary>
        /// Validated on assignment; the constructor leaves _hoverAnimation null without calling
        /// validate.
        /// </summary>
        [JsonConverter(typeof(_HoverAnimationOptionConverter), true)]
        [Validator(typeof(_HoverAnimationOptionValidator), true)]
        public IHoverAnimationOption hoverAnimation
        {
            get => _hoverAnimation;
            set
            {
                value = validate(value);
                if (_hoverAnimation != value)
                {
                    _hoverAnimation = value;
                }
            }
        }

        [JsonConverter(typeof(_OverlayOptionsConverter), true)]
        public List<IOverlayOption> overlays
        {
            get => _overlays;
            set
            {
                if (_overlays != value)
                {
                    _overlays = value ?? new List<IOverlayOption>();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextPlotConfigOption")]
        public ITextPlotConfigOption textConfig
        {
            get => _textConfig;
            set
            {
                if (_textConfig != value)
                {
                    _textConfig = value ?? new _TextPlotConfigOption();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_SelectionStyleOption")]
        public ISelectionStyleOption selectedStyle
        {
            get => _selectedStyle;
            set
            {
                if (_selectedStyle != value)
                {
                    _selectedStyle = value ?? new _SelectionStyleOption();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_SelectionStyleOption")]
        public ISelectionStyleOption unselectedStyle
        {
            get => _unselectedStyle;
            set
            {
                if (_unselectedStyle != value)
                {
                    _unselectedStyle = value ?? new _SelectionStyleOption();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption selectedTextStyle
        {
            get => _selectedTextStyle;
            set
            {
                if (_selectedTextStyle != value)
                {
                    _selectedTextStyle = value ?? new _TextStyleOption();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption unselectedTextStyle
        {
            get => _unselectedTextStyle;
            set
            {
                if (_unselectedTextStyle != value)
                {
                    _unselectedTextStyle = value ?? new _TextStyleOption();
                }
            }
        }

        /// <summary>
        /// hAlign and vAlign carry no default argument in the converter and start as null, so they
        /// stay unset until assigned.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(HAlign))]
        public HAlign? hAlign { get; set; }

        [JsonConverter(typeof(_EnumConverter), true, typeof(VAlign))]
        public VAlign? vAlign { get; set; }

        /// <summary>
        /// The extra false argument goes to _PaletteItemOptionsValidator; whatever validate
        /// returns, null included, is stored, since this setter has no null replacement.
        /// </summary>
        [JsonConverter(typeof(_PaletteItemOptionsConverter), true)]
        [Validator(typeof(_PaletteItemOptionsValidator), true, false)]
        public List<IPaletteItemOption> palette
        {
            get => _palette;
            set
            {
                value = validate(value);
                if (_palette != value)
                {
                    _palette = value;
                }
            }
        }

        /// <summary>
        /// Unlike palette, this starts as an empty list rather than null, and it is validated on
        /// every assignment.
        /// </summary>
        [Validator(typeof(_SymbolShapesValidator), true)]
        [JsonConverter(typeof(_SymbolShapesConverter), true)]
        public List<ISymbolItemOption> shapes
        {
            get => _shapes;
            set
            {
                value = validate(value);
                if (_shapes != value)
                {
                    _shapes = value;
                }
            }
        }

        [JsonConverter(typeof(_ArrayOptionConverter), false, "_SeriesStyleOption")]
        public List<ISeriesStyleOption> seriesStyles
        {
            get => _seriesStyles;
            set
            {
                if (_seriesStyles != value)
                {
                    _seriesStyles = value ?? new List<ISeriesStyleOption>();
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_PlotBarOption")]
        public IPlotBarOption bar
        {
            get => _bar;
            set
            {
                if (_bar != value)
                {
                    _bar = value ?? new _PlotBarOption();
                }
            }
        }

        /// <summary>
        /// Starts as null; only an assigned value sets a gradient direction.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(GradientFillDirection))]
        public GradientFillDirection? gradientFillDirection { get; set; }

        [JsonConverter(typeof(_ArrayOptionConverter), false, "_ConfigPluginOption")]
        public List<IConfigPluginOption> plugins
        {
            get => _plugins;
            set
            {
                if (_plugins != value)
                {
                    _plugins = value ?? new List<IConfigPluginOption>();
                }
            }
        }

        /// <summary>
        /// Plain property left null by the constructor, so zoom settings are absent until assigned.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_ZoomConfigOption")]
        public IZoomConfigOption zoom { get; set; }

        /// <summary>
        /// The converter default is null, matching the constructor's _space = null.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, null)]
        public double? space
        {
            get => _space;
            set
            {
                // The value still goes through validate before the change check, as with
                // innerRadius.
                value = validate(value);
                if (_space != value)
                {
                    _space = value;
                }
            }
        }

        /// <summary>
        /// strictMode is forwarded to the base, but option is not: the base receives null, and
        /// deserialization happens here only after all defaults are assigned.
        /// </summary>
        public _PlotConfigOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Every property gets its default before deserialization, so each value read from
            // option is applied over these; moving the deserialize call above this block would let
            // the defaults overwrite parsed values.
            axisMode = AxisMode.Cartesian;
            symbols = null;
            swapAxes = false;
            clippingMode = ClippingMode.None;
            showNulls = ShowNulls.Connected;
            showNaNs = ShowNulls.Connected;
            lineAspect = LineAspect.Default;
            offset = new List<IValueOption>();
            // Each property whose setter calls validate is initialised through its backing field
            // (_innerRadius, _sweep, _text, _tooltip, _hoverAnimation, _palette, _shapes, _space),
            // so these defaults skip validation.
            _innerRadius = null;
            _sweep = 360;
            startAngle = 0;
            // These go through setters whose fields are still null, so the reference check always
            // differs and each default object is stored.
            rules = new List<IRuleOption>();
            style = new _DataPointStyleOption();
            altStyle = null;
            textStyle = new _TextStyleOption();
            hoverStyle = new _DataPointStyleOption();
            // Text and tooltip start with one default entry each rather than an empty list.
            _text = new List<IPlotConfigTextOption>
            {
                new _PlotConfigTextOption()
            };
            _tooltip = new List<IPlotConfigTooltipOption>
            {
                new _PlotConfigTooltipOption()
            };
            loadAnimation = null;
            _hoverAnimation = null;
            updateAnimation = null;
            overlays = new List<IOverlayOption>();
            textConfig = new _TextPlotConfigOption();
            selectedStyle = new _SelectionStyleOption();
            unselectedStyle = new _SelectionStyleOption();
            selectedTextStyle = new _TextStyleOption();
            unselectedTextStyle = new _TextStyleOption();
            hAlign = null;
            vAlign = null;
            _palette = null;
            _shapes = new List<ISymbolItemOption>();
            seriesStyles = new List<ISeriesStyleOption>();
            bar = new _PlotBarOption();
            gradientFillDirection = null;
            plugins = new List<IConfigPluginOption>();
            trackers = new List<ITrackerOption>();
            zoom = null;
            _space = null;
            // Without an option element the instance keeps the defaults above.
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }

        /// <summary>
        /// Compares the name exactly against the string IPlotConfigOption; any other name,
        /// including null or a different case, returns null. It is virtual, so a derived class may
        /// override it to answer other names.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == nameof(IPlotConfigOption))
            {
                return this;
            }

            return null;
        }
    }
}
