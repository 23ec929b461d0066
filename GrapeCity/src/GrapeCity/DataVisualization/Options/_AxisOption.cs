/*
 * Holds the settings of one chart axis as a mutable option object. Each public property wraps a
 * private field, and its setter does one of three things: stores the value, runs it through the
 * inherited validate call first, or swaps a null for a freshly built default object. The
 * constructor writes a starting value into every field except _name. Only when a JSON element is
 * supplied does it then hand the instance to OptionSerializer.deserialize, after all those
 * defaults are in place. The attributes name the converter and, on some properties, the validator
 * type used for that property. Nested option objects and lists are stored by reference, so later
 * edits to an assigned object show through this axis.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Inherits from _Option, which supplies the validate method called by the validated setters
    /// and receives the strictMode flag passed by the constructor.
    /// </summary>
    public class _AxisOption : _Option, IAxisOption
    {
        /// <summary>
        /// Backing fields, one per public property of the same name without the underscore. The
        /// constructor sets every one except _name directly. Style, unit, scale and format fields
        /// start as fresh instances, while max, min, the size fields, title and tooltip start as
        /// null.
        /// </summary>
        private AxisType _type;
        private List<string> _plots;
        private string _title;
        private AxisPosition _position;
        private OverlappingLabels _overlappingLabels;
        /// <summary>
        /// Nullable, so null is a distinct state apart from every AxisPosition value; the
        /// constructor starts it at null.
        /// </summary>
        private AxisPosition? _labels;
        private IValueOption _max;
        private IValueOption _min;
        private IFormatOption _format;
        private IValueScaleOption _scale;
        private bool _axisLine;
        private IStyleOption _style;
        private ITextStyleOption _textStyle;
        private ITextStyleOption _hoverStyle;
        private ILabelStyleOption _labelStyle;
        private ILabelStyleOption _titleStyle;
        private IAxisUnitOption _majorUnit;
        private IAxisUnitOption _minorUnit;
        private DateMode? _dateMode;
        private TickMark _majorTicks;
        private TickMark _minorTicks;
        private double _majorTickSize;
        private double _minorTickSize;
        private ILineStyleOption _majorTickStyle;
        private ILineStyleOption _minorTickStyle;
        private bool _majorGrid;
        private bool _minorGrid;
        private ILineStyleOption _majorGridStyle;
        private ILineStyleOption _minorGridStyle;
        private ILineStyleOption _lineStyle;
        /// <summary>
        /// Null is the starting state; a stored 0 is a different value, not the same as null.
        /// </summary>
        private double? _origin;
        private bool _reversed;
        private List<double?> _labelAngle;
        private double _logBase;
        private HAlign? _labelAlignment;
        private IValueOption _width;
        private IValueOption _height;
        private IValueOption _maxWidth;
        private IValueOption _maxHeight;
        private double? _viewSize;
        private bool _scrollbarVisible;
        private TickMark _groupGrid;
        private ILineStyleOption _groupGridStyle;
        private bool _useActualMax;
        private bool _useActualMin;
        private List<IRuleOption> _rules;
        private IUnitLabelOption _unitLabel;
        private List<IConfigPluginOption> _plugins;
        private double _axisPadding;
        private IPlotConfigTooltipOption _tooltip;
        private List<ITrackerOption> _trackers;
        private string _labelTemplate;
        /// <summary>
        /// Not assigned in the constructor, so it stays null until the name setter or
        /// deserialization writes it.
        /// </summary>
        private string _name;

        /// <summary>
        /// The trailing AxisType.X matches the value the constructor writes into _type; change both
        /// together if the starting type changes.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(AxisType), AxisType.X)]
        public AxisType type
        {
            get { return _type; }
            set
            {
                // For an enum this is a plain equality test, and the guarded assignment has no
                // side effect, so the if only skips rewriting an equal value. The same guard
                // pattern repeats in the setters below, where for interfaces and lists it compares
                // references, not contents.
                if (_type != value)
                {
                    _type = value;
                }
            }
        }

        [JsonConverter(typeof(_NameArrayOptionConverter), true)]
        [Validator(typeof(_NameArrayOptionValidator), false)]
        public List<string> plots
        {
            get { return _plots; }
            set
            {
                // validate runs before the comparison, so the value compared and stored is
                // whatever validate returns, which may differ from the caller's list.
                value = validate<List<string>>(value);
                // List comparison is by reference: assigning a different list holding the same
                // names still replaces the field, and later edits to the assigned list reach this
                // axis.
                if (_plots != value)
                {
                    _plots = value;
                }
            }
        }

        [JsonConverter(typeof(_ToolTipConverter), true)]
        public IPlotConfigTooltipOption tooltip
        {
            get { return _tooltip; }
            set
            {
                // Because the scope rule sits inside this check, reassigning the same instance
                // after clearing its scope does not fill the scope in again.
                if (_tooltip != value)
                {
                    // Only a non-null tooltip with no scope is altered: its scope is set to
                    // "Category" on the caller's own object before storing. A scope already set is
                    // kept, and a null tooltip is stored as null.
                    if (value != null && value.scope == null)
                    {
                        value.scope = "Category";
                    }
                    _tooltip = value;
                }
            }
        }

        /// <summary>
        /// Null is stored as given here, unlike rules and plugins, so trackers can read back null
        /// even though the constructor starts it as an empty list.
        /// </summary>
        [JsonConverter(typeof(_TrackerOptionOrNullConverter), true)]
        public List<ITrackerOption> trackers
        {
            get { return _trackers; }
            set
            {
                if (_trackers != value)
                {
                    _trackers = value;
                }
            }
        }

        // string
        [JsonConverter(typeof(_StringConverter), true)]
        public string title
        {
            get { return _title; }
            set
            {
                // string != compares contents, so assigning an equal string that is a different
                // instance changes nothing; null is stored as is.
                if (_title != value)
                {
                    _title = value;
                }
            }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(AxisPosition), AxisPosition.Near)]
        public AxisPosition position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                }
            }
        }

        /// <summary>
        /// Starts at OverlappingLabels.Auto in the constructor, the same value given to the
        /// converter.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(OverlappingLabels), OverlappingLabels.Auto)]
        public OverlappingLabels overlappingLabels
        {
            get { return _overlappingLabels; }
            set
            {
                if (_overlappingLabels != value)
                {
                    _overlappingLabels = value;
                }
            }
        }

        // AxisPosition type or null
        [JsonConverter(typeof(_LabelsPositionConverter), true, typeof(AxisPosition))]
        public AxisPosition? labels
        {
            get { return _labels; }
            set
            {
                // The lifted != on a nullable enum treats null and any value as unequal, so both
                // clearing to null and setting from null take effect.
                if (_labels != value)
                {
                    _labels = value;
                }
            }
        }

        // _AxisOptionMaxMinValueValidator
        [Validator(typeof(_AxisOptionMaxMinValueValidator), true)]
        [JsonConverter(typeof(_ValueOptionWithNumberDateConverter), false)]
        public IValueOption max
        {
            get { return _max; }
            set
            {
                // Validated with _AxisOptionMaxMinValueValidator before the comparison; min uses
                // the same validator type with an extra false argument, and both start null.
                value = validate<IValueOption>(value);
                // IValueOption is an interface, so this compares references; an equal-looking but
                // distinct object still replaces the field.
                if (_max != value)
                {
                    _max = value;
                }
            }
        }

        [Validator(typeof(_AxisOptionMaxMinValueValidator), true, false)]
        [JsonConverter(typeof(_ValueOptionWithNumberDateConverter), false)]
        public IValueOption min
        {
            get { return _min; }
            set
            {
                // As with max, the stored value is the one validate returns, not necessarily the
                // argument itself.
                value = validate<IValueOption>(value);
                if (_min != value)
                {
                    _min = value;
                }
            }
        }

        [JsonConverter(typeof(_FormatOptionConverter), false)]
        public IFormatOption format
        {
            get { return _format; }
            set
            {
                // Unlike the other nested options, a null format is stored as null rather than
                // replaced, although the constructor starts it as a new _FormatOption.
                if (_format != value)
                {
                    _format = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_ValueScaleOption")]
        public IValueScaleOption scale
        {
            get { return _scale; }
            set
            {
                if (_scale != value)
                {
                    // Setting null does not clear the scale: it stores a brand-new
                    // _ValueScaleOption and drops any settings held by the previous one. This only
                    // happens when the current value is non-null, which the constructor guarantees
                    // at start.
                    if (value == null)
                    {
                        value = new _ValueScaleOption();
                    }
                    _scale = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, true)]
        public bool axisLine
        {
            get { return _axisLine; }
            set
            {
                // Starts true in the constructor, matching the converter's trailing true.
                if (_axisLine != value)
                {
                    _axisLine = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
        public IStyleOption style
        {
            get { return _style; }
            set
            {
                if (_style != value)
                {
                    // Same null-to-new-default rule as scale: assigning null yields a fresh
                    // _StyleOption, so the getter does not hand back null after such an
                    // assignment.
                    if (value == null)
                    {
                        value = new _StyleOption();
                    }
                    _style = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption textStyle
        {
            get { return _textStyle; }
            set
            {
                if (_textStyle != value)
                {
                    if (value == null)
                    {
                        value = new _TextStyleOption();
                    }
                    _textStyle = value;
                }
            }
        }

        /// <summary>
        /// textStyle and hoverStyle start as two separate _TextStyleOption instances, so editing
        /// one leaves the other untouched unless the same object is assigned to both.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption hoverStyle
        {
            get { return _hoverStyle; }
            set
            {
                if (_hoverStyle != value)
                {
                    if (value == null)
                    {
                        value = new _TextStyleOption();
                    }
                    _hoverStyle = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LabelStyleOption")]
        public ILabelStyleOption labelStyle
        {
            get { return _labelStyle; }
            set
            {
                if (_labelStyle != value)
                {
                    // A null label style is replaced by a new _LabelStyleOption; labelStyle and
                    // titleStyle are never set to a shared instance by this class.
                    if (value == null)
                    {
                        value = new _LabelStyleOption();
                    }
                    _labelStyle = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LabelStyleOption")]
        public ILabelStyleOption titleStyle
        {
            get { return _titleStyle; }
            set
            {
                if (_titleStyle != value)
                {
                    if (value == null)
                    {
                        value = new _LabelStyleOption();
                    }
                    _titleStyle = value;
                }
            }
        }

        /// <summary>
        /// Uses _AxisUnitOptionConverter rather than the generic _OptionConverter; a null still
        /// becomes a new _AxisUnitOption.
        /// </summary>
        [JsonConverter(typeof(_AxisUnitOptionConverter), false)]
        public IAxisUnitOption majorUnit
        {
            get { return _majorUnit; }
            set
            {
                if (_majorUnit != value)
                {
                    if (value == null)
                    {
                        value = new _AxisUnitOption();
                    }
                    _majorUnit = value;
                }
            }
        }

        [JsonConverter(typeof(_AxisUnitOptionConverter), false)]
        public IAxisUnitOption minorUnit
        {
            get { return _minorUnit; }
            set
            {
                // minorUnit follows the same reset rule as majorUnit, each with its own fresh
                // object.
                if (_minorUnit != value)
                {
                    if (value == null)
                    {
                        value = new _AxisUnitOption();
                    }
                    _minorUnit = value;
                }
            }
        }


        // DateMode type or null
        [JsonConverter(typeof(_EnumConverter), true, typeof(DateMode))]
        public DateMode? dateMode
        {
            get { return _dateMode; }
            set
            {
                // Null is stored as a valid value and is the constructor's start; unlike the
                // non-nullable enum properties, the converter attribute passes no trailing value.
                if (_dateMode != value)
                {
                    _dateMode = value;
                }
            }
        }

        // TickMark
        [JsonConverter(typeof(_EnumConverter), true, typeof(TickMark), TickMark.Outside)]
        public TickMark majorTicks
        {
            get { return _majorTicks; }
            set
            {
                // Starts at TickMark.Outside in the constructor, the same value passed to the
                // converter, as does groupGrid.
                if (_majorTicks != value)
                {
                    _majorTicks = value;
                }
            }
        }

        /// <summary>
        /// Starts at TickMark.None in the constructor, whereas majorTicks and groupGrid start at
        /// TickMark.Outside.
        /// </summary>
        [JsonConverter(typeof(_EnumConverter), true, typeof(TickMark), TickMark.None)]
        public TickMark minorTicks
        {
            get { return _minorTicks; }
            set
            {
                if (_minorTicks != value)
                {
                    _minorTicks = value;
                }
            }
        }

        // double
        [JsonConverter(typeof(_NumberConverter), true, 4.0)]
        public double majorTickSize
        {
            get { return _majorTickSize; }
            set
            {
                // double != is exact, and NaN never equals itself, so assigning NaN always
                // rewrites the field while assigning 4.0 over 4 does nothing.
                if (_majorTickSize != value)
                {
                    _majorTickSize = value;
                }
            }
        }

        /// <summary>
        /// The converter's 2.0 matches the constructor's 2, just as majorTickSize pairs 4.0 with 4.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 2.0)]
        public double minorTickSize
        {
            get { return _minorTickSize; }
            set
            {
                if (_minorTickSize != value)
                {
                    _minorTickSize = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption majorTickStyle
        {
            get { return _majorTickStyle; }
            set
            {
                // Each tick, grid and axis line style gets its own _LineStyleOption in the
                // constructor, and null here resets to another new one.
                if (_majorTickStyle != value)
                {
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    _majorTickStyle = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption minorTickStyle
        {
            get { return _minorTickStyle; }
            set
            {
                if (_minorTickStyle != value)
                {
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    _minorTickStyle = value;
                }
            }
        }

        /// <summary>
        /// Both grid flags start false in the constructor, matching their converters' trailing
        /// false.
        /// </summary>
        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool majorGrid
        {
            get { return _majorGrid; }
            set
            {
                if (_majorGrid != value)
                {
                    _majorGrid = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool minorGrid
        {
            get { return _minorGrid; }
            set
            {
                if (_minorGrid != value)
                {
                    _minorGrid = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption majorGridStyle
        {
            get { return _majorGridStyle; }
            set
            {
                // Grid style objects follow the same null-to-new-instance rule as the tick styles
                // above.
                if (_majorGridStyle != value)
                {
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    _majorGridStyle = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption minorGridStyle
        {
            get { return _minorGridStyle; }
            set
            {
                if (_minorGridStyle != value)
                {
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    _minorGridStyle = value;
                }
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption lineStyle
        {
            get { return _lineStyle; }
            set
            {
                if (_lineStyle != value)
                {
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    _lineStyle = value;
                }
            }
        }

        /// <summary>
        /// No trailing value on this converter, unlike majorTickSize; null is the starting state
        /// and can be assigned back.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? origin
        {
            get { return _origin; }
            set
            {
                // Comparison of double? treats null and 0 as unequal, so setting 0 over null
                // stores 0.
                if (_origin != value)
                {
                    _origin = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool reversed
        {
            get { return _reversed; }
            set
            {
                if (_reversed != value)
                {
                    _reversed = value;
                }
            }
        }

        // List<double?>
        [Validator(typeof(_LabelAngleValidator), true)]
        [JsonConverter(typeof(_LabelAngleConverter), true)]
        public List<double?> labelAngle
        {
            get { return _labelAngle; }
            set
            {
                // Validated with _LabelAngleValidator before comparing; the list holds nullable
                // entries, and the constructor starts it as an empty list rather than null.
                value = validate<List<double?>>(value);
                if (_labelAngle != value)
                {
                    _labelAngle = value;
                }
            }
        }

        // double
        [Validator(typeof(_LogBaseValidator), true)]
        [JsonConverter(typeof(_NumberConverter), true, 10.0)]
        public double logBase
        {
            get { return _logBase; }
            set
            {
                // The value goes through _LogBaseValidator here, but the constructor's 10 is
                // written straight to the field and so skips validation.
                value = validate<double>(value);
                if (_logBase != value)
                {
                    _logBase = value;
                }
            }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(HAlign))]
        public HAlign? labelAlignment
        {
            get { return _labelAlignment; }
            set
            {
                // Nullable with null as the constructor's start; no trailing value is passed to
                // its converter.
                if (_labelAlignment != value)
                {
                    _labelAlignment = value;
                }
            }
        }

        /// <summary>
        /// width, height, maxWidth and maxHeight share the same validator and converter with
        /// identical arguments, so a change to one usually needs the same change on all four. Each
        /// starts null.
        /// </summary>
        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        public IValueOption width
        {
            get { return _width; }
            set
            {
                // The returned value of validate, not the raw argument, is what gets compared and
                // stored.
                value = validate<IValueOption>(value);
                if (_width != value)
                {
                    _width = value;
                }
            }
        }

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        public IValueOption height
        {
            get { return _height; }
            set
            {
                value = validate<IValueOption>(value);
                if (_height != value)
                {
                    _height = value;
                }
            }
        }

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        public IValueOption maxWidth
        {
            get { return _maxWidth; }
            set
            {
                value = validate<IValueOption>(value);
                if (_maxWidth != value)
                {
                    _maxWidth = value;
                }
            }
        }

        [Validator(typeof(_ValueOptionWithPixelPercentageValidator), false, 0, 1)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, 1, true, false)]
        public IValueOption maxHeight
        {
            get { return _maxHeight; }
            set
            {
                value = validate<IValueOption>(value);
                if (_maxHeight != value)
                {
                    _maxHeight = value;
                }
            }
        }

        // double? type or null
        [Validator(typeof(_ViewSizeValidator), false)]
        [JsonConverter(typeof(_NumberConverter), false)]
        public double? viewSize
        {
            get { return _viewSize; }
            set
            {
                // The value, null included, is passed to validate before the comparison; the
                // constructor starts it at null without validation.
                value = validate<double?>(value);
                if (_viewSize != value)
                {
                    _viewSize = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, true)]
        public bool scrollbarVisible
        {
            get { return _scrollbarVisible; }
            set
            {
                // Starts true in the constructor, matching the converter's trailing true.
                if (_scrollbarVisible != value)
                {
                    _scrollbarVisible = value;
                }
            }
        }

        // TickMark
        [JsonConverter(typeof(_EnumConverter), true, typeof(TickMark), TickMark.Outside)]
        public TickMark groupGrid
        {
            get { return _groupGrid; }
            set
            {
                // Starts at TickMark.Outside, the same as majorTicks.
                if (_groupGrid != value)
                {
                    _groupGrid = value;
                }
            }
        }

        // _LineStyleOption
        [JsonConverter(typeof(_OptionConverter), false, "_LineStyleOption")]
        public ILineStyleOption groupGridStyle
        {
            get { return _groupGridStyle; }
            set
            {
                if (_groupGridStyle != value)
                {
                    // A null group grid style is replaced by a new _LineStyleOption, like the
                    // other line styles.
                    if (value == null)
                    {
                        value = new _LineStyleOption();
                    }
                    _groupGridStyle = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool useActualMax
        {
            get { return _useActualMax; }
            set
            {
                // Both useActual flags start false in the constructor, as their converters'
                // trailing false also shows.
                if (_useActualMax != value)
                {
                    _useActualMax = value;
                }
            }
        }

        [JsonConverter(typeof(_BooleanConverter), true, false)]
        public bool useActualMin
        {
            get { return _useActualMin; }
            set
            {
                if (_useActualMin != value)
                {
                    _useActualMin = value;
                }
            }
        }

        // List<IRuleOption> type or null
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_RuleOption")]
        public List<IRuleOption> rules
        {
            get { return _rules; }
            set
            {
                if (_rules != value)
                {
                    _rules = value;
                    // Here the argument is stored first and then, if it was null, swapped for a
                    // new empty list. The end result matches the other reset rules: assigning null
                    // discards the old list, and rules never reads back null afterward.
                    if (value == null)
                    {
                        _rules = new List<IRuleOption>();
                    }
                }
            }
        }

        // unitLabel
        [JsonConverter(typeof(_OptionConverter), false, "_UnitLabelOption")]
        public IUnitLabelOption unitLabel
        {
            get { return _unitLabel; }
            set
            {
                if (_unitLabel != value)
                {
                    // Null resets to a new _UnitLabelOption, dropping settings on the previous
                    // one.
                    if (value == null)
                    {
                        value = new _UnitLabelOption();
                    }
                    _unitLabel = value;
                }
            }
        }

        // List<IConfigPluginOption> type or null
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_ConfigPluginOption")]
        public List<IConfigPluginOption> plugins
        {
            get { return _plugins; }
            set
            {
                if (_plugins != value)
                {
                    _plugins = value;
                    // Same store-then-replace rule as rules: null leaves a new empty list in place
                    // of the old one.
                    if (value == null)
                    {
                        _plugins = new List<IConfigPluginOption>();
                    }
                }
            }
        }

        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double axisPadding
        {
            get { return _axisPadding; }
            set
            {
                // Starts 0 in the constructor, matching the converter's trailing 0.
                if (_axisPadding != value)
                {
                    _axisPadding = value;
                }
            }
        }

        // string
        [JsonConverter(typeof(_StringConverter), true)]
        public string labelTemplate
        {
            get { return _labelTemplate; }
            set
            {
                // Starts null in the constructor and, unlike name, a null assignment is stored as
                // null.
                if (_labelTemplate != value)
                {
                    _labelTemplate = value;
                }
            }
        }

        // string
        [JsonConverter(typeof(_StringConverter), true)]
        public string name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    // A null becomes an empty string, so once name has been assigned it never
                    // reads back null. Because the constructor does not set _name, a new instance
                    // still reads null until this setter or deserialization writes it.
                    if (value == null)
                    {
                        value = "";
                    }
                    _name = value;
                }
            }
        }

        // load
        public _AxisOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Fields are written directly rather than through the setters, so no validator runs on
            // these defaults and the tooltip scope rule is not applied. base receives null instead
            // of option, so the JSON is applied only at the end, after every default below is in
            // place.
            _type = AxisType.X;
            _plots = new List<string>();
            _title = null;
            _tooltip = null;
            _position = AxisPosition.Near;
            _overlappingLabels = OverlappingLabels.Auto;
            _labels = null;
            _max = null;
            _min = null;
            // Every nested option gets its own new instance, so two axes built here never share
            // style, unit or scale objects.
            _format = new _FormatOption();
            _scale = new _ValueScaleOption();
            _style = new _StyleOption();
            _textStyle = new _TextStyleOption();
            _hoverStyle = new _TextStyleOption();
            _labelStyle = new _LabelStyleOption();
            _titleStyle = new _LabelStyleOption();
            _majorUnit = new _AxisUnitOption();
            _minorUnit = new _AxisUnitOption();
            _dateMode = null;
            _majorTicks = TickMark.Outside;
            _minorTicks = TickMark.None;
            _majorTickSize = 4;
            _minorTickSize = 2;
            _majorTickStyle = new _LineStyleOption();
            _minorTickStyle = new _LineStyleOption();
            _majorGrid = false;
            _minorGrid = false;
            _majorGridStyle = new _LineStyleOption();
            _minorGridStyle = new _LineStyleOption();
            _lineStyle = new _LineStyleOption();
            _origin = null;
            _reversed = false;
            // Starts empty, which differs from the null that labelAngle could hold before
            // construction.
            _labelAngle = new List<double?>();
            _logBase = 10;
            _axisLine = true;
            _labelAlignment = null;
            _height = null;
            _width = null;
            _maxWidth = null;
            _maxHeight = null;
            _viewSize = null;
            _scrollbarVisible = true;
            _groupGrid = TickMark.Outside;
            _groupGridStyle = new _LineStyleOption();
            _useActualMax = false;
            _useActualMin = false;
            _rules = new List<IRuleOption>();
            _unitLabel = new _UnitLabelOption();
            _plugins = new List<IConfigPluginOption>();
            _axisPadding = 0;
            _trackers = new List<ITrackerOption>();
            _labelTemplate = null;
            // if option is not null, deserialize from object
            if (option != null)
            {
                // Runs after all defaults are set, so whatever deserialize assigns from the JSON
                // replaces them rather than being overwritten by them.
                OptionSerializer.deserialize<_AxisOption>(this, option);
            }
        }
    } //end class
} //end namespace
