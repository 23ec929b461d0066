/*
 * Holds the style settings of a chart data point (fill, stroke, opacity, symbol, border radius and
 * pattern) and reports edits through property-change notifications. Values enter in three ways.
 * The constructor copies them from another option without notifying. The public properties notify
 * when they judge a value changed. The underscore get/set methods read and write the fields
 * directly and never notify. Every notification passes through the _onPropertyChanged override,
 * which raises a flag that _isChanged reports, so callers can tell whether a public setter has
 * altered the model. Most numeric setters run the value through validate before comparing;
 * symbolSize does not.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DataPointStyleOptionModel : _NotifyPropertyChangeOptionModel,IDataPointStyleOption, IInternalDataPointStyleOption
    {
        #region fields

        /// <summary>
        /// These backing fields are shared by the notifying properties and the internal get/set
        /// methods. Writes through the internal methods leave both listeners and _Changed
        /// untouched.
        /// </summary>
        private double? _opacity;
        private double? _strokeOpacity;
        private IColorOption _fill;
        private IColorOption _backgroundColor;
        private IColorOption _stroke;
        private IStrokeWidthOption _strokeWidth;
        /// <summary>
        /// Dash patterns and symbol shapes are held as plain strings. Nothing in this class parses
        /// or checks them.
        /// </summary>
        private string _strokeDasharray;
        private string _symbolShape;
        private double? _symbolOpacity;
        private double? _symbolStrokeOpacity;
        private IColorOption _symbolFill;
        private IColorOption _symbolStroke;
        /// <summary>
        /// This is a plain nullable number, whereas _strokeWidth holds an option object. The two
        /// are therefore validated and compared differently.
        /// </summary>
        private double? _symbolStrokeWidth;
        private string _symbolStrokeDasharray;
        private double? _symbolSize;
        private IBorderRadiusOption _borderRadius;
        /// <summary>
        /// Only _onPropertyChanged sets this to true, and nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool _Changed = false;
        /// <summary>
        /// The constructor does not copy this field, so a model built from another option starts
        /// with no pattern.
        /// </summary>
        private IPatternOption _pattern;

        #endregion

        #region option model

        /// <summary>
        /// Copies the style values of the given option into the fields, so no notification is
        /// raised and the model starts unchanged. A null option leaves every value unset.
        /// </summary>
        public _DataPointStyleOptionModel(IDataPointStyleOption option = null)
        {
            // With no source option every field keeps its default of null.
            // _buildEmptyDataPointStyleOption relies on this.
            if (option == null)
            {
                return;
            }
            // Fields are assigned directly rather than through the properties, so
            // _onPropertyChanged never runs and _isChanged is still false right after construction
            // even though values were set.
            this._opacity = option.opacity;
            this._strokeOpacity = option.strokeOpacity;
            // Option objects are copied as references, so the new model shares its color,
            // stroke-width and border-radius objects with the source option.
            this._fill = option.fill;
            this._backgroundColor = option.backgroundColor;
            this._stroke = option.stroke;
            this._strokeWidth = option.strokeWidth;
            this._strokeDasharray = option.strokeDasharray;
            this._symbolShape = option.symbolShape;
            this._symbolOpacity = option.symbolOpacity;
            this._symbolStrokeOpacity = option.symbolStrokeOpacity;
            this._symbolFill = option.symbolFill;
            this._symbolStroke = option.symbolStroke;
            this._symbolStrokeWidth = option.symbolStrokeWidth;
            this._symbolStrokeDasharray = option.symbolStrokeDasharray;
            this._symbolSize = option.symbolSize;
            this._borderRadius = option.borderRadius;
        }

        /// <summary>
        /// Returns a model with every style value null and _isChanged false.
        /// </summary>
        public static _DataPointStyleOptionModel _buildEmptyDataPointStyleOption()
        {

            return new _DataPointStyleOptionModel(null);
        }

        #region interface properties

        /// <summary>
        /// Gets or sets the overall opacity of DataPoint's appearance.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? opacity
        {
            get
            {
                return this._opacity;
            }
            set
            {
                // validate runs before the comparison, so the check and the stored value both use
                // what validate returns rather than the raw input.
                value = validate(value);
                // While the field is unset, any assignment notifies, even null. Once set, the
                // lifted comparison notifies only on a differing value. For example, with a stored
                // 0.5, assigning 0.5 raises nothing, but assigning null raises an event because
                // null != 0.5 is true.
                if (!_opacity.HasValue || _opacity != value)
                {
                    _opacity = value;
                    _onPropertyChanged("opacity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity of DataPoint's stroke (edge), also known as border.
        /// </summary>     
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? strokeOpacity
        {
            get
            {
                return this._strokeOpacity;
            }
            set
            {
                value = validate(value);
                // Follows the same rule as opacity: an unset field makes every assignment notify,
                // and a set field notifies only on a different value.
                if (!_strokeOpacity.HasValue || _strokeOpacity != value)
                {
                    _strokeOpacity = value;
                    _onPropertyChanged("strokeOpacity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the fill (interior color) of DataPoint.
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption fill
        {
            get
            {
                return this._fill;
            }
            set
            {
                // Interface operands compare by reference here. Assigning a separate object that
                // holds the same color still notifies, while assigning the same instance again
                // does not.
                if (_fill != value)
                {
                    _fill = value;
                    _onPropertyChanged("fill");
                }
            }
        }

        /// <summary>
        /// Gets or sets the backgroundColor of DataPoint.
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption backgroundColor
        {
            get
            {
                return this._backgroundColor;
            }
            set
            {
                // Follows the same reference comparison as fill: null to null raises nothing, and
                // null to an object raises an event.
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    _onPropertyChanged("backgroundColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of DataPoint's stroke, also known as border.
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption stroke
        {
            get
            {
                return this._stroke;
            }
            set
            {
                if (_stroke != value)
                {
                    _stroke = value;
                    _onPropertyChanged("stroke");
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of DataPoint's stroke.
        /// </summary>
        [JsonConverter(typeof(_StrokeWidthOptionConverter), false)]
        public IStrokeWidthOption strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
            set
            {
                // The stroke-width option is compared by reference and is not passed through
                // validate, unlike the numeric symbolStrokeWidth.
                if (_strokeWidth != value)
                {
                    _strokeWidth = value;
                    _onPropertyChanged("strokeWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pattern of stroke. The value specifies the lengths of the alternating dashes and gaps that form the stroke.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), false)]
        public string strokeDasharray
        {
            get
            {
                return this._strokeDasharray;
            }
            set
            {
                // Strings compare by value, so an equal but separate string raises no
                // notification, and neither does null assigned over null.
                if (_strokeDasharray != value)
                {
                    _strokeDasharray = value;
                    _onPropertyChanged("strokeDasharray");
                }
            }
        }

        /// <summary>
        /// Gets or sets the shape displayed on the data point.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), false)]
        public string symbolShape
        {
            get
            {
                return this._symbolShape;
            }
            set
            {
                // Uses the same value comparison as strokeDasharray. Any non-equal string,
                // including the empty one versus null, counts as a change.
                if (_symbolShape != value)
                {
                    _symbolShape = value;
                    _onPropertyChanged("symbolShape");
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity of data point symbol's appearance.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolOpacity
        {
            get
            {
                return this._symbolOpacity;
            }
            set
            {
                value = validate(value);
                // Follows the opacity rule: an unset field notifies on every assignment after
                // validation.
                if (!_symbolOpacity.HasValue || _symbolOpacity != value)
                {
                    _symbolOpacity = value;
                    _onPropertyChanged("symbolOpacity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity of data point symbol's stroke.     
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolStrokeOpacity
        {
            get
            {
                return this._symbolStrokeOpacity;
            }
            set
            {
                value = validate(value);
                // This setter has no unset-field check. When both the field and the value are
                // null, the lifted != is false and nothing is raised. A number replacing null, or
                // null replacing a number, does notify.
                if (_symbolStrokeOpacity != value)
                {
                    _symbolStrokeOpacity = value;
                    _onPropertyChanged("symbolStrokeOpacity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the interior color of data point symbol.
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption symbolFill
        {
            get
            {
                return this._symbolFill;
            }
            set
            {
                if (_symbolFill != value)
                {
                    _symbolFill = value;
                    _onPropertyChanged("symbolFill");
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of data point symbol's stroke.
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption symbolStroke
        {
            get
            {
                return this._symbolStroke;
            }
            set
            {
                if (_symbolStroke != value)
                {
                    _symbolStroke = value;
                    _onPropertyChanged("symbolStroke");
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of data point symbol's stroke.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolStrokeWidth
        {
            get
            {
                return this._symbolStrokeWidth;
            }
            set
            {
                value = validate(value);
                // Compares exactly as symbolStrokeOpacity does, but after validate has been
                // applied with this property's own attribute settings.
                if (_symbolStrokeWidth != value)
                {
                    _symbolStrokeWidth = value;
                    _onPropertyChanged("symbolStrokeWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pattern of data point symbol's stroke.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), false)]
        public string symbolStrokeDasharray
        {
            get
            {
                return this._symbolStrokeDasharray;
            }
            set
            {
                if (_symbolStrokeDasharray != value)
                {
                    _symbolStrokeDasharray = value;
                    _onPropertyChanged("symbolStrokeDasharray");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of data point symbol.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolSize
        {
            get
            {
                return this._symbolSize;
            }
            set
            {
                // There is no validate call here, so the value is stored as given. As with
                // opacity, an unset field notifies on any assignment, including null.
                if (!_symbolSize.HasValue || _symbolSize != value)
                {
                    _symbolSize = value;
                    _onPropertyChanged("symbolSize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the border-radius (round corner) of DataPoint.
        /// </summary>
        [JsonConverter(typeof(_BorderRadiusOptionConverter), false)]
        public IBorderRadiusOption borderRadius
        {
            get
            {
                return this._borderRadius;
            }
            set
            {
                // While the field is null, every assignment notifies, including null again. Once
                // it is set, only a different reference notifies.
                if (_borderRadius == null || _borderRadius != value)
                {
                    _borderRadius = value;
                    _onPropertyChanged("borderRadius");
                }
            }
        }

        /// <summary>
        /// The converter also receives the name _PatternOption. Like the other option objects,
        /// pattern is compared by reference in its setter.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_PatternOption")]
        public IPatternOption pattern
        {
            get
            {
                return this._pattern;
            }
            set
            {
                if (_pattern != value)
                {
                    _pattern = value;
                    _onPropertyChanged("pattern");
                }
            }
        }

        #endregion


        #region internal interface

        /// <summary>
        /// The internal accessors work on the same fields as the properties but skip validation,
        /// comparison and notification. Writes made here neither reach listeners nor set _Changed.
        /// </summary>
        public double? _getOpacity()
        {
            return this._opacity;
        }

        /// <summary>
        /// Stores the value exactly as given, so a number the public setter would pass through
        /// validate arrives here unchecked.
        /// </summary>
        public void _setOpacity(double? value)
        {
            this._opacity = value;
        }

        public double? _getStrokeOpacity()
        {
            return this._strokeOpacity;
        }

        public void _setStrokeOpacity(double? value)
        {
            this._strokeOpacity = value;
        }

        public IColorOption _getFill()
        {
            return this._fill;
        }

        /// <summary>
        /// Replaces the reference silently. Anything listening for fill changes will not hear of
        /// this write.
        /// </summary>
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

        /// <summary>
        /// Swaps the stroke-width object without notice, and _isChanged keeps whatever value it
        /// already had.
        /// </summary>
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
        /// Unlike the public symbolStrokeWidth setter, this does not run the value through
        /// validate.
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
        /// Like the public symbolSize setter, this stores the value unvalidated, but it also raises
        /// no notification.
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
        /// Writes the field even when it is null, with none of the null-triggered notification the
        /// public borderRadius setter performs.
        /// </summary>
        public void _setBorderRadius(IBorderRadiusOption value)
        {
            this._borderRadius = value;
        }

        #endregion

        #region processors
        /// <summary>
        /// Every public setter that detects a change ends here. The flag is set before the base
        /// handling runs, so a listener that calls _isChanged during the notification already sees
        /// true.
        /// </summary>
        public override void _onPropertyChanged(string propertyName)
        {
            _Changed = true;
            // Dropping this call would still set the flag but would skip the base class's handling
            // of the change.
            base._onPropertyChanged(propertyName);
        }
        /// <summary>
        /// Reports whether any public setter has recorded a change since construction. The
        /// constructor and the internal setters never affect the result.
        /// </summary>
        public bool _isChanged()
        {
            return _Changed;
        }

        #endregion

        #endregion
    }
}
