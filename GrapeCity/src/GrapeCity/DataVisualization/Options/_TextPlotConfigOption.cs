/*
 * Holds layout settings for a text plot: a point format string, the category text style, and four
 * spacing values. The constructor assigns defaults through the property setters and then, when a
 * JSON element is supplied, hands this same instance to OptionSerializer.deserialize. Each spacing
 * setter passes its input through the inherited validate before comparing and storing it. The
 * category style setter swaps null for a new _TextStyleOption, so that property is non-null once
 * construction ends.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options
{
    public class _TextPlotConfigOption : _Option, ITextPlotConfigOption
    {
        public _TextPlotConfigOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Defaults go through the setters rather than the backing fields, so the same null
            // handling applies here as to any later assignment.
            format = null;
            // The setter turns this null into a new _TextStyleOption, so categoryStyle is never
            // null right after construction.
            categoryStyle = null;
            symbolSpace = 0;
            seriesSpace = 0;
            categorySpace = 0;
            dimensionSpace = 0;
    
            // Defaults are set before deserialize receives this instance, so whatever it assigns
            // is written on top of them.
            if (option != null)
            {
                // The type argument is this class, and the target is the existing object rather
                // than a newly created one.
                OptionSerializer.deserialize<_TextPlotConfigOption>(this, option);
            }
        }
    
        private string _format;
        /// <summary>
        /// format of points
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public string format
        {
            get
            {
                return _format;
            }
            set
            {
                // The only effect of a change is storing the new string; no validation or
                // conversion is applied to format.
                if (_format != value)
                {
                    _format = value;
                }
            }
        }
    
        private ITextStyleOption _categoryStyle;
        /// <summary>
        /// text style of category
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_TextStyleOption")]
        public ITextStyleOption categoryStyle
        {
            get
            {
                return _categoryStyle;
            }
            set
            {
                // An identical non-null instance is ignored, but null never returns here, because
                // it must fall through to be replaced by a default.
                if (_categoryStyle == value && value != null)
                {
                    return;
                }
                if (value is null)
                {
                    // Assigning null therefore resets the category style to a fresh default object
                    // instead of clearing it.
                    value = new _TextStyleOption();
                }
                _categoryStyle = value;
            }
        }
    
        private double _symbolSpace;
        /// <summary>
        /// space in width between text and symbol, not less than 0
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double symbolSpace
        {
            get
            {
                return _symbolSpace;
            }
            set
            {
                // Validation runs before the equality check, so both the comparison and the stored
                // value use the validated result, not the raw input.
                value = this.validate(value);
                if (_symbolSpace == value)
                {
                    return;
                }
                _symbolSpace = value;
            }
        }
    
        private double _seriesSpace;
        /// <summary>
        /// space between series, not less than 0
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double seriesSpace
        {
            get
            {
                return _seriesSpace;
            }
            set
            {
                // As with symbolSpace, the raw input is replaced by its validated form before it
                // is compared with the current value.
                value = this.validate(value);
                if (_seriesSpace == value)
                {
                    return;
                }
                _seriesSpace = value;
            }
        }
    
        private double _categorySpace;
        /// <summary>
        /// space between categories, not less than 0
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double categorySpace
        {
            get
            {
                return _categorySpace;
            }
            set
            {
                // Validated first, so an input that validate changes is compared and stored in its
                // changed form.
                value = this.validate(value);
                if (_categorySpace == value)
                {
                    return;
                }
                _categorySpace = value;
            }
        }
    
        private double _dimensionSpace;
        /// <summary>
        /// space between dimension and the value between it and another dimension, not less than 0
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double dimensionSpace
        {
            get
            {
                return _dimensionSpace;
            }
            set
            {
                // Same validate-then-compare order as the other spacing setters.
                value = this.validate(value);
                if (_dimensionSpace == value)
                {
                    return;
                }
                _dimensionSpace = value;
            }
        }
    }
}
