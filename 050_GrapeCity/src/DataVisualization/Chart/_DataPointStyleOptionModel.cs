/*
 * Holds the style settings for a chart data point: overall opacity, fill, background and stroke,
 * the marker symbol's shape, colors and size, border radius and a fill pattern. Each public
 * property setter may first pass the value through validate, then compares it with the stored
 * value and, on a change, stores it and calls _onPropertyChanged. That override sets the _changed
 * flag before forwarding to the base notifier, so _isChanged reports whether any property setter
 * has stored a change. The _get/_set method pairs read and write the same backing fields directly,
 * with no validation, notification or flag update.
 */
using System;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _DataPointStyleOptionModel : _NotifyPropertyChangeOptionModel, IDataPointStyleOption, IInternalDataPointStyleOption
    {
        /// <summary>
        /// Backing fields for the point's main shape; each is shared by one public property and one
        /// _get/_set pair, and null means the option is unset.
        /// </summary>
        private double? _opacity;
        private double? _strokeOpacity;
        private IColorOption _fill;
        private IColorOption _backgroundColor;
        private IColorOption _stroke;
        private IStrokeWidthOption _strokeWidth;
        private string _strokeDasharray;

        /// <summary>
        /// Backing fields for the marker symbol drawn at the point, following the same pattern as
        /// the shape fields above.
        /// </summary>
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
        /// Set by any setter that reports a change and read by _isChanged; nothing in this class
        /// clears it, so once true it stays true for the object's life.
        /// </summary>
        private bool _changed = false;

        /// <summary>
        /// Unlike the other fields, pattern has no _get/_set pair here, so it is reached only
        /// through its public property.
        /// </summary>
        private IPatternOption _pattern;

        /// <summary>
        /// Returns a new instance built by passing null to a constructor declared elsewhere in this
        /// partial class, giving a model with no options set.
        /// </summary>
        public static _DataPointStyleOptionModel _buildEmptyDataPointStyleOption()
        {
            return new _DataPointStyleOptionModel(null);
        }

        /// <summary>
        /// The validator attribute carries a 0 to 1 range; the same attribute appears on
        /// strokeOpacity, symbolOpacity and symbolStrokeOpacity.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        public double? opacity
        {
            get { return _opacity; }
            set
            {
                // The value is run through validate before the comparison, so the change test and
                // the stored value both use the validated result rather than the raw input.
                value = validate(value);

                // A null current value always counts as a change, so assigning null while the
                // field is already null still raises a notification; for two non-null values,
                // Equals compares the numbers, e.g. 0.5 over 0.5 raises nothing.
                if (!_opacity.HasValue || !_opacity.Equals(value))
                {
                    _opacity = value;

                    _onPropertyChanged("opacity");
                }
            }
        }

        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? strokeOpacity
        {
            get { return _strokeOpacity; }
            set
            {
                value = validate(value);

                if (!_strokeOpacity.HasValue || !_strokeOpacity.Equals(value))
                {
                    _strokeOpacity = value;

                    _onPropertyChanged("strokeOpacity");
                }
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption fill
        {
            get { return _fill; }
            set
            {
                // The color, stroke-width and border-radius setters compare by reference, so
                // assigning a different object that describes the same color still counts as a
                // change and notifies.
                if (!ReferenceEquals(_fill, value))
                {
                    _fill = value;

                    _onPropertyChanged("fill");
                }
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption backgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                if (!ReferenceEquals(_backgroundColor, value))
                {
                    _backgroundColor = value;

                    _onPropertyChanged("backgroundColor");
                }
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption stroke
        {
            get { return _stroke; }
            set
            {
                if (!ReferenceEquals(_stroke, value))
                {
                    _stroke = value;

                    _onPropertyChanged("stroke");
                }
            }
        }

        [JsonConverter(typeof(_StrokeWidthOptionConverter), false)]
        public IStrokeWidthOption strokeWidth
        {
            get { return _strokeWidth; }
            set
            {
                if (!ReferenceEquals(_strokeWidth, value))
                {
                    _strokeWidth = value;

                    _onPropertyChanged("strokeWidth");
                }
            }
        }


        [JsonConverter(typeof(_StringConverter), false)]
        public string strokeDasharray
        {
            get { return _strokeDasharray; }
            set
            {
                // String != compares contents, so assigning an equal string held in a different
                // instance raises no notification.
                if (_strokeDasharray != value)
                {
                    _strokeDasharray = value;

                    _onPropertyChanged("strokeDasharray");
                }
            }
        }


        [JsonConverter(typeof(_StringConverter), false)]
        public string symbolShape
        {
            get { return _symbolShape; }
            set
            {
                if (_symbolShape != value)
                {
                    _symbolShape = value;

                    _onPropertyChanged("symbolShape");
                }
            }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        public double? symbolOpacity
        {
            get { return _symbolOpacity; }
            set
            {
                value = validate(value);

                if (!_symbolOpacity.HasValue || !_symbolOpacity.Equals(value))
                {
                    _symbolOpacity = value;

                    _onPropertyChanged("symbolOpacity");
                }
            }
        }

        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolStrokeOpacity
        {
            get { return _symbolStrokeOpacity; }
            set
            {
                value = validate(value);

                // Only Equals is used here, so unlike opacity, assigning null while the field is
                // already null is not treated as a change and raises nothing.
                if (!_symbolStrokeOpacity.Equals(value))
                {
                    _symbolStrokeOpacity = value;

                    _onPropertyChanged("symbolStrokeOpacity");
                }
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter),true)]
        public IColorOption symbolFill
        {
            get { return _symbolFill; }
            set
            {
                if (!ReferenceEquals(_symbolFill, value))
                {
                    _symbolFill = value;

                    _onPropertyChanged("symbolFill");
                }
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption symbolStroke
        {
            get { return _symbolStroke; }
            set
            {
                if (!ReferenceEquals(_symbolStroke, value))
                {
                    _symbolStroke = value;

                    _onPropertyChanged("symbolStroke");
                }
            }
        }

        /// <summary>
        /// The validator bounds this value below by 0, with null passed where the opacity
        /// validators pass an upper bound of 1.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0, null, true)]
        public double? symbolStrokeWidth
        {
            get { return _symbolStrokeWidth; }
            set
            {
                value = validate(value);

                // Nullable Equals treats two nulls as equal and compares values otherwise, so 2.0
                // over 2.0 or null over null raises no notification.
                if (!_symbolStrokeWidth.Equals(value))
                {
                    _symbolStrokeWidth = value;

                    _onPropertyChanged("symbolStrokeWidth");
                }
            }
        }


        [JsonConverter(typeof(_StringConverter), false)]
        public string symbolStrokeDasharray
        {
            get { return _symbolStrokeDasharray; }
            set
            {
                if (_symbolStrokeDasharray != value)
                {
                    _symbolStrokeDasharray = value;

                    _onPropertyChanged("symbolStrokeDasharray");
                }
            }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        public double? symbolSize
        {
            get { return _symbolSize; }
            set
            {
                // No validate call is made here, so any double is stored; as with opacity, a null
                // current value always counts as a change.
                if (!_symbolSize.HasValue || value != _symbolSize)
                {
                    _symbolSize = value;

                    _onPropertyChanged("symbolSize");
                }
            }
        }

        [JsonConverter(typeof(_BorderRadiusOptionConverter), false)]
        public IBorderRadiusOption borderRadius
        {
            get { return _borderRadius; }
            set
            {
                // A null stored value always counts as a change, so assigning null over null
                // notifies; otherwise the test is reference inequality.
                if ((_borderRadius == null) || !ReferenceEquals(_borderRadius, value))
                {
                    _borderRadius = value;

                    _onPropertyChanged("borderRadius");
                }
            }
        }


        [JsonConverter(typeof(_OptionConverter), false, "_PatternOption")]
        public IPatternOption pattern
        {
            get { return _pattern; }
            set
            {
                // The first clause covers null to non-null, which the reference test also catches,
                // so a notification fires whenever the new reference differs from the stored one.
                if ((_pattern == null && value != null) || !ReferenceEquals(_pattern, value))
                {
                    _pattern = value;
                    _onPropertyChanged("pattern");
                }
            }
        }

        /// <summary>
        /// These accessors give direct field access; the setters skip validate, _onPropertyChanged
        /// and the _changed flag, so a value written through them is neither range-checked nor
        /// reported.
        /// </summary>
        public double? _getOpacity()
        {
            return _opacity;
        }

        /// <summary>
        /// Calling _setOpacity then _getOpacity returns the value just written, and _isChanged
        /// stays false if no property setter has run.
        /// </summary>
        public void _setOpacity(double? value)
        {
            _opacity = value;
        }

        public double? _getStrokeOpacity()
        {
            return _strokeOpacity;
        }

        public void _setStrokeOpacity(double? value)
        {
            _strokeOpacity = value;
        }

        public IColorOption _getFill()
        {
            return _fill;
        }

        public void _setFill(IColorOption value)
        {
            _fill = value;
        }

        public IColorOption _getBackgroundColor()
        {
            return _backgroundColor;
        }

        public void _setBackgroundColor(IColorOption value)
        {
            _backgroundColor = value;
        }

        public IColorOption _getStroke()
        {
            return _stroke;
        }

        public void _setStroke(IColorOption value)
        {
            _stroke = value;
        }

        public IStrokeWidthOption _getStrokeWidth()
        {
            return _strokeWidth;
        }

        public void _setStrokeWidth(IStrokeWidthOption value)
        {
            _strokeWidth = value;
        }

        public string _getStrokeDasharray()
        {
            return _strokeDasharray;
        }

        public void _setStrokeDasharray(string value)
        {
            _strokeDasharray = value;
        }

        public string _getSymbolShape()
        {
            return _symbolShape;
        }

        public void _setSymbolShape(string value)
        {
            _symbolShape = value;
        }

        public double? _getSymbolOpacity()
        {
            return _symbolOpacity;
        }

        public void _setSymbolOpacity(double? value)
        {
            _symbolOpacity = value;
        }

        public double? _getSymbolStrokeOpacity()
        {
            return _symbolStrokeOpacity;
        }

        public void _setSymbolStrokeOpacity(double? value)
        {
            _symbolStrokeOpacity = value;
        }

        public IColorOption _getSymbolFill()
        {
            return _symbolFill;
        }

        public void _setSymbolFill(IColorOption value)
        {
            _symbolFill = value;
        }

        public IColorOption _getSymbolStroke()
        {
            return _symbolStroke;
        }

        public void _setSymbolStroke(IColorOption value)
        {
            _symbolStroke = value;
        }

        public double? _getSymbolStrokeWidth()
        {
            return _symbolStrokeWidth;
        }

        public void _setSymbolStrokeWidth(double? value)
        {
            _symbolStrokeWidth = value;
        }

        public string _getSymbolStrokeDasharray()
        {
            return _symbolStrokeDasharray;
        }

        public void _setSymbolStrokeDasharray(string value)
        {
            _symbolStrokeDasharray = value;
        }

        public double? _getSymbolSize()
        {
            return _symbolSize;
        }

        public void _setSymbolSize(double? value)
        {
            _symbolSize = value;
        }

        public IBorderRadiusOption _getBorderRadius()
        {
            return _borderRadius;
        }

        public void _setBorderRadius(IBorderRadiusOption value)
        {
            _borderRadius = value;
        }

        /// <summary>
        /// Every public property setter reaches here only after its own change test passes, so this
        /// method runs once per accepted change.
        /// </summary>
        public override void _onPropertyChanged(string propertyName)
        {
            // The flag is set before the base call, so code reacting to the base notification
            // already sees _isChanged return true.
            _changed = true;

            base._onPropertyChanged(propertyName);
        }

        /// <summary>
        /// Reports whether any property setter stored a change since construction; writes through
        /// the _set methods are not counted.
        /// </summary>
        public bool _isChanged()
        {
            return _changed;
        }
    }
}
