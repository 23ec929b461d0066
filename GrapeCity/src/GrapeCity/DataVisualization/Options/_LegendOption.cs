/*
 * Holds the settings of a chart legend as a mutable option object. Each property wraps a private
 * field, and its setter skips the assignment when the new value equals the stored one. Several
 * setters also normalize their input: style-like sub-options and items get fresh defaults in place
 * of null, template ignores null, and ranges and merge store a filtered copy instead of the
 * caller's list. Numeric and size values pass through validate before the change check. The
 * constructor gives every field a starting value first and only then deserializes an optional JSON
 * element, so deserialization acts on an instance whose defaults are already in place.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;
    using static GrapeCity.DataVisualization.TypeScript.Functions;
    /// <summary>
    /// Implements three option interfaces over one set of fields and derives from _Option, to which
    /// the constructor passes only strictMode.
    /// </summary>
    public class _LegendOption : _Option, ILegendOption, IOption, ILegendsOption
    {
        /// <summary>
        /// Null means the legend type was never set; the setter keeps null distinct from the enum's
        /// default member.
        /// </summary>
        private System.Nullable<LegendType> _type;

        private System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> _orientation;

        private System.Nullable<LegendPosition> _position;

        private string _title;

        private System.Nullable<Position> _titlePosition;

        private ILegendStyleOption _style;

        private ITextStyleOption _textStyle;

        private ILineStyleOption _borderStyle;

        private ITextStyleOption _titleStyle;

        /// <summary>
        /// The only text style here that starts as null, and its setter accepts null, so it can be
        /// cleared again.
        /// </summary>
        private ITextStyleOption _hoverStyle;

        /// <summary>
        /// Holds the filtered copy built by the ranges setter, or null; it never holds the list the
        /// caller passed.
        /// </summary>
        private System.Collections.Generic.List<ILegendRangeOption> _ranges;

        private ILegendGradientOption _gradient;

        private IPaddingOption _padding;

        private IPaddingOption _itemPadding;

        private IValueOption _width;

        private IValueOption _height;

        private IValueOption _maxWidth;

        private IValueOption _maxHeight;

        /// <summary>
        /// Starts as an empty list, and the items setter turns null into a new empty list, so
        /// neither path leaves it null.
        /// </summary>
        private System.Collections.Generic.List<ILegendItemOption> _items;

        /// <summary>
        /// Unlike the other enum settings this one is not nullable; SortOrder.None is its starting
        /// value.
        /// </summary>
        private SortOrder _sortOrder;

        private string _template;

        private System.Nullable<HAlign> _hAlign;

        private System.Nullable<VAlign> _vAlign;

        private System.Nullable<Position> _labelPosition;

        /// <summary>
        /// Holds the de-duplicated copy built by the merge setter, or null.
        /// </summary>
        private System.Collections.Generic.List<IMergeLegendTypeOption> _merge;

        private System.Nullable<HAlign> _groupHAlign;

        private System.Nullable<VAlign> _groupVAlign;

        private System.Nullable<double> _left;

        private System.Nullable<double> _top;

        private System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> _groupOrientation;

        private IPaddingOption _groupPadding;

        private IMarginOption _margin;

        private IValueOption _itemSpace;

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelConverter), new object[] { false })]
        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelValidator), new object[] { false })]
        public IValueOption itemSpace
        {
            get
            {
                return this._itemSpace;
            }

            set
            {
                // The value goes through validate before the change check, so both the comparison
                // and the stored field use the validated result rather than the raw input.
                value = validate(value);
                // Both operands are interface-typed, so == compares references here; an equal but
                // distinct IValueOption instance is still stored.
                if (this._itemSpace == value)
                    return;
                this._itemSpace = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_MergeLegendTypeOptionArrayConverter), new object[] { true })]
        public System.Collections.Generic.List<IMergeLegendTypeOption> merge
        {
            get
            {
                return this._merge;
            }

            set
            {
                // Only the list obtained from the getter can match here. A list assigned earlier
                // never does, because the setter stored a copy of it, so assigning it again
                // rebuilds the copy.
                if (this._merge == value)
                    return;
                // Null is stored as null, unlike items, which turns null into an empty list.
                if (value == null)
                {
                    this._merge = null;
                    return;
                }

                {
                    // Builds a new list that keeps the first occurrence of each plotName and type
                    // pair, in input order.
                    var item = new System.Collections.Generic.List<IMergeLegendTypeOption>();
                    foreach (IMergeLegendTypeOption option in value)
                    {
                        // Two entries are duplicates only when plotName matches and their types
                        // are both null or both hold the same value. Example: entries (a, null),
                        // (a, T), (a, null), (b, null) become (a, null), (a, T), (b, null),
                        // because only the third repeats an earlier pair.
                        if (ArrayExtension.some(item, (System.Func<IMergeLegendTypeOption, System.Boolean>)(existing => (existing.plotName == option.plotName) && ((existing.type.GetValueOrDefault() == option.type.GetValueOrDefault()) && (existing.type.HasValue == option.type.HasValue)))) == false)
                            ArrayExtension.push(item, option);
                    }

                    this._merge = item;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_MarginOptionConverter), new object[] { false })]
        public IMarginOption margin
        {
            get
            {
                return this._margin;
            }

            set
            {
                if (this._margin == value)
                    return;
                this._margin = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_PaddingOptionConverter), new object[] { false })]
        public IPaddingOption groupPadding
        {
            get
            {
                return this._groupPadding;
            }

            set
            {
                if (this._groupPadding == value)
                    return;
                this._groupPadding = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(GrapeCity.DataVisualization.Chart.Orientation) })]
        public System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> groupOrientation
        {
            get
            {
                return this._groupOrientation;
            }

            set
            {
                // Comparing both GetValueOrDefault and HasValue keeps null distinct from the
                // enum's default member, and every nullable enum setter below repeats this
                // pattern. The first check alone would treat null and the default member as equal,
                // so changing one to the other would be skipped.
                if (this._groupOrientation.GetValueOrDefault() == value.GetValueOrDefault() && this._groupOrientation.HasValue == value.HasValue)
                    return;
                this._groupOrientation = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[] { true })]
        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._UnitIntervalValidator), new object[] { true })]
        public System.Nullable<double> left
        {
            get
            {
                return this._left;
            }

            set
            {
                // The value is validated before the check, as in itemSpace. The lifted == on
                // double? treats two nulls as equal but never two NaNs, so a NaN is reassigned on
                // each set.
                value = validate(value);
                if (this._left == value)
                    return;
                this._left = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._UnitIntervalValidator), new object[] { true })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter), new object[] { true })]
        public System.Nullable<double> top
        {
            get
            {
                return this._top;
            }

            set
            {
                value = validate(value);
                if (this._top == value)
                    return;
                this._top = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(HAlign) })]
        public System.Nullable<HAlign> groupHAlign
        {
            get
            {
                return this._groupHAlign;
            }

            set
            {
                if (this._groupHAlign.GetValueOrDefault() == value.GetValueOrDefault() && this._groupHAlign.HasValue == value.HasValue)
                    return;
                this._groupHAlign = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(VAlign) })]
        public System.Nullable<VAlign> groupVAlign
        {
            get
            {
                return this._groupVAlign;
            }

            set
            {
                if (this._groupVAlign.GetValueOrDefault() == value.GetValueOrDefault() && this._groupVAlign.HasValue == value.HasValue)
                    return;
                this._groupVAlign = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(Position) })]
        public System.Nullable<Position> labelPosition
        {
            get
            {
                return this._labelPosition;
            }

            set
            {
                if (this._labelPosition.GetValueOrDefault() == value.GetValueOrDefault() && this._labelPosition.HasValue == value.HasValue)
                    return;
                this._labelPosition = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(HAlign) })]
        public System.Nullable<HAlign> hAlign
        {
            get
            {
                return this._hAlign;
            }

            set
            {
                if (this._hAlign.GetValueOrDefault() == value.GetValueOrDefault() && this._hAlign.HasValue == value.HasValue)
                    return;
                this._hAlign = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(VAlign) })]
        public System.Nullable<VAlign> vAlign
        {
            get
            {
                return this._vAlign;
            }

            set
            {
                if (this._vAlign.GetValueOrDefault() == value.GetValueOrDefault() && this._vAlign.HasValue == value.HasValue)
                    return;
                this._vAlign = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string template
        {
            get
            {
                return this._template;
            }

            set
            {
                // A null template is ignored and the old value is kept, so once a string is set
                // this setter cannot clear it. The title setter, by contrast, accepts null.
                if (value == null)
                    return;
                // String == compares content, so an equal string held in a different instance is
                // not reassigned.
                if (this._template == value)
                    return;
                this._template = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ArrayOptionConverter), new object[] { false, "_LegendItemOption" })]
        public System.Collections.Generic.List<ILegendItemOption> items
        {
            get
            {
                return this._items;
            }

            set
            {
                // Null is tested before the change check, so assigning null always installs a
                // fresh empty list and drops the previous items.
                if (value == null)
                {
                    this._items = new System.Collections.Generic.List<ILegendItemOption>();
                    return;
                }

                if (this._items == value)
                    return;
                this._items = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(SortOrder), SortOrder.None })]
        public SortOrder sortOrder
        {
            get
            {
                return this._sortOrder;
            }

            set
            {
                if (this._sortOrder == value)
                    return;
                this._sortOrder = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(LegendType) })]
        public System.Nullable<LegendType> type
        {
            get
            {
                return this._type;
            }

            set
            {
                if (this._type.GetValueOrDefault() == value.GetValueOrDefault() && this._type.HasValue == value.HasValue)
                    return;
                this._type = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(GrapeCity.DataVisualization.Chart.Orientation) })]
        public System.Nullable<GrapeCity.DataVisualization.Chart.Orientation> orientation
        {
            get
            {
                return this._orientation;
            }

            set
            {
                if (this._orientation.GetValueOrDefault() == value.GetValueOrDefault() && this._orientation.HasValue == value.HasValue)
                    return;
                this._orientation = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(LegendPosition) })]
        public System.Nullable<LegendPosition> position
        {
            get
            {
                return this._position;
            }

            set
            {
                if (this._position.GetValueOrDefault() == value.GetValueOrDefault() && this._position.HasValue == value.HasValue)
                    return;
                this._position = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string title
        {
            get
            {
                return this._title;
            }

            set
            {
                if (this._title == value)
                    return;
                this._title = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(Position) })]
        public System.Nullable<Position> titlePosition
        {
            get
            {
                return this._titlePosition;
            }

            set
            {
                if (this._titlePosition.GetValueOrDefault() == value.GetValueOrDefault() && this._titlePosition.HasValue == value.HasValue)
                    return;
                this._titlePosition = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_LegendStyleOption" })]
        public ILegendStyleOption style
        {
            get
            {
                return this._style;
            }

            set
            {
                // Null is replaced with a new default _LegendStyleOption, so setting null resets
                // the style rather than clearing it. The new instance then always passes the
                // change check and is stored.
                if (value == null)
                {
                    value = new _LegendStyleOption();
                }

                if (this._style == value)
                    return;
                this._style = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TextStyleOption" })]
        public ITextStyleOption textStyle
        {
            get
            {
                return this._textStyle;
            }

            set
            {
                // Same null-to-default reset as style, using a new _TextStyleOption; titleStyle
                // and borderStyle follow the same pattern.
                if (value == null)
                {
                    value = new _TextStyleOption();
                }

                if (this._textStyle == value)
                    return;
                this._textStyle = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_LineStyleOption" })]
        public ILineStyleOption borderStyle
        {
            get
            {
                return this._borderStyle;
            }

            set
            {
                if (value == null)
                {
                    value = new _LineStyleOption();
                }

                if (this._borderStyle == value)
                    return;
                this._borderStyle = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TextStyleOption" })]
        public ITextStyleOption titleStyle
        {
            get
            {
                return this._titleStyle;
            }

            set
            {
                if (value == null)
                {
                    value = new _TextStyleOption();
                }

                if (this._titleStyle == value)
                    return;
                this._titleStyle = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_TextStyleOption" })]
        public ITextStyleOption hoverStyle
        {
            get
            {
                return this._hoverStyle;
            }

            set
            {
                // This setter has no null replacement, so hoverStyle can return to its null
                // starting value.
                if (this._hoverStyle == value)
                    return;
                this._hoverStyle = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_LegendRangeOptionsOrNullConverter), new object[] { true })]
        public System.Collections.Generic.List<ILegendRangeOption> ranges
        {
            get
            {
                return this._ranges;
            }

            set
            {
                // Reference check only: a list read from the getter matches, but the list
                // originally assigned never does, because a copy was stored.
                if (this._ranges == value)
                    return;
                if (value == null)
                {
                    this._ranges = null;
                    return;
                }

                {
                    // Builds a copy holding a leading run of ranges whose to values are present,
                    // not NaN and strictly increasing. The scan stops at the first null entry or
                    // the first range that breaks that order.
                    var item = new System.Collections.Generic.List<ILegendRangeOption>();
                    // Starting at the lowest finite double lets almost any finite first to
                    // qualify; a to of negative infinity, or of Double.MinValue itself, fails the
                    // strict comparison.
                    double lastTo = System.Double.MinValue;
                    foreach (ILegendRangeOption range in value)
                    {
                        // A null entry ends the scan, and later entries are dropped even when they
                        // are valid.
                        if (range == null)
                            break;
                        // Read once so that every check below uses a single value of to.
                        System.Nullable<double> to = range.to;
                        // A bounded range that rises above the previous one is kept, and its to
                        // becomes the new lower bound for the next entry.
                        if (to.HasValue && isNaN(to.Value) == false && to.Value > lastTo)
                        {
                            ArrayExtension.push(item, range);
                            lastTo = to.Value;
                            continue;
                        }

                        // A range with a missing or NaN to is kept only as the final entry after
                        // at least one bounded range, and the loop stops either way. Example: to
                        // values 10, 20, null, 30 give 10, 20, null; values 10, 5, 30 give only
                        // 10; a first range with no to gives an empty list.
                        if (item.Count > 0 && (to.HasValue == false || isNaN(to.Value)))
                            ArrayExtension.push(item, range);
                        break;
                    }

                    // An input whose first entry fails still yields an empty list rather than
                    // null; only assigning null stores null.
                    this._ranges = item;
                }
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_LegendGradientOptionConverter), new object[] { false })]
        public ILegendGradientOption gradient
        {
            get
            {
                return this._gradient;
            }

            set
            {
                // Null is reset to a new default _LegendGradientOption, as with the style setters.
                if (value == null)
                {
                    value = new _LegendGradientOption();
                }

                // This uses != to guard the assignment instead of an early return, which has the
                // same effect as the other setters.
                if (this._gradient != value)
                    this._gradient = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_PaddingOptionConverter), new object[] { false })]
        public IPaddingOption padding
        {
            get
            {
                return this._padding;
            }

            set
            {
                // Padding accepts null and keeps whatever instance is given; it has no default
                // substitution.
                if (this._padding == value)
                    return;
                this._padding = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_PaddingOptionConverter), new object[] { false })]
        public IPaddingOption itemPadding
        {
            get
            {
                return this._itemPadding;
            }

            set
            {
                if (this._itemPadding == value)
                    return;
                this._itemPadding = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption width
        {
            get
            {
                return this._width;
            }

            set
            {
                // Same validate-then-compare order as itemSpace. The Validator and JsonConverter
                // attributes here, with arguments false, 0, 1, are shared with height, maxWidth
                // and maxHeight.
                value = validate(value);
                if (this._width == value)
                    return;
                this._width = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption height
        {
            get
            {
                return this._height;
            }

            set
            {
                value = validate(value);
                if (this._height == value)
                    return;
                this._height = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption maxWidth
        {
            get
            {
                return this._maxWidth;
            }

            set
            {
                value = validate(value);
                if (this._maxWidth == value)
                    return;
                this._maxWidth = value;
            }
        }

        [GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._ValueOptionWithPixelPercentageValidator), new object[] { false, 0, 1 })]
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), new object[] { false, 0, 1, true, false })]
        public IValueOption maxHeight
        {
            get
            {
                return this._maxHeight;
            }

            set
            {
                value = validate(value);
                if (this._maxHeight == value)
                    return;
                this._maxHeight = value;
            }
        }

        /// <summary>
        /// When option is omitted, the instance keeps only the defaults assigned below.
        /// </summary>
        public _LegendOption(System.Nullable<JsonElement> option = default(System.Nullable<JsonElement>), System.Boolean strictMode = false) : base(default(System.Nullable<JsonElement>), strictMode)
        {
            // A constructor body runs after the base constructor, so the base gets no JSON
            // element; any values it read from one would be overwritten by these assignments.
            // Every field is given an explicit starting value here.
            this._type = null;
            this._orientation = null;
            this._position = null;
            this._title = null;
            this._titlePosition = null;
            // These four style objects and the gradient start as fresh default instances, matching
            // what their setters put in place of null.
            this._style = new _LegendStyleOption();
            this._textStyle = new _TextStyleOption();
            this._borderStyle = new _LineStyleOption();
            this._titleStyle = new _TextStyleOption();
            this._hoverStyle = null;
            this._ranges = null;
            this._gradient = new _LegendGradientOption();
            this._padding = null;
            this._itemPadding = null;
            this._width = null;
            this._height = null;
            this._maxWidth = null;
            this._maxHeight = null;
            // SortOrder.None is the one non-null enum default, matching the extra argument in the
            // sortOrder converter attribute.
            this._sortOrder = SortOrder.None;
            // Starts empty rather than null, consistent with the items setter.
            this._items = new System.Collections.Generic.List<ILegendItemOption>();
            this._template = null;
            this._hAlign = null;
            this._vAlign = null;
            this._labelPosition = null;
            this._merge = null;
            this._groupHAlign = null;
            this._groupVAlign = null;
            this._left = null;
            this._top = null;
            this._groupOrientation = null;
            this._groupPadding = null;
            this._margin = null;
            this._itemSpace = null;
            // Deserialization comes last so that it acts on an instance whose defaults are all in
            // place. No serializer settings are supplied, and strictMode reaches only the base
            // constructor.
            if (option != null)
                OptionSerializer.deserialize(this, option, (GrapeCity.DataVisualization.Chart.JsonSerializerSettings)null);
        }
    }
}
